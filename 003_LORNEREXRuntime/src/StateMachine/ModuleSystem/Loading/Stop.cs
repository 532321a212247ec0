/*
 * Command that switches the charging aura off through UnitLoading as soon as it starts. It takes
 * no parameter, and IsDone is always true, so OnUpdate has no work to do.
 */
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.StateMachine.ModuleSystem.ConstNames;

namespace LORNEREX.Runtime.StateMachine.ModuleSystem.Loading
{
    /// <summary>
    /// Switches the charging aura off, removing its buffs, and finishes at once.
    /// </summary>
    public class Stop : ICommand
    {
        private readonly UnitLoading _loading;

        public string Name => CommandNames.Charger.Stop;
        public EParameterType ParameterType => EParameterType.None;
        public bool IsDone => true;

        public Stop(UnitLoading loading)
        {
            _loading = loading;
        }

        public void OnUpdate(float deltaTime)
        {
        }

        public void OnStart(string directionParameter)
        {
            // Deactivate runs once per start, and the direction parameter is ignored.
            _loading.Deactivate();
        }
    }
}
