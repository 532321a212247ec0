/*
 * Wraps UnitLoading.Activate as a parameterless command that does all its work inside its start
 * call.
 */
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.StateMachine.ModuleSystem.ConstNames;

namespace LORNEREX.Runtime.StateMachine.ModuleSystem.Loading
{
    /// <summary>
    /// Switches the charging aura on and finishes at once.
    /// </summary>
    public class Activate : ICommand
    {
        private readonly UnitLoading _loading;

        public string Name => CommandNames.Charger.Activate;
        public EParameterType ParameterType => EParameterType.None;
        /// <summary>
        /// IsDone is true from construction, even before OnStart runs, and OnUpdate does nothing.
        /// </summary>
        public bool IsDone => true;

        public Activate(UnitLoading loading)
        {
            _loading = loading;
        }

        public void OnUpdate(float deltaTime)
        {
        }

        public void OnStart(string directionParameter)
        {
            // No target or ally checks are made here. LoadingModule reads those figures
            // separately.
            _loading.Activate();
        }
    }
}
