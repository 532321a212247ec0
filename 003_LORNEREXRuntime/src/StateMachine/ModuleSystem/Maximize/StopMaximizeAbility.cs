/*
 * Command that ends the overdrive through the ability's Stop as soon as the command starts. It
 * takes no parameter and is done immediately, so OnUpdate stays empty.
 */
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits.Abilities;
using LORNEREX.Runtime.StateMachine.ModuleSystem.ConstNames;

namespace LORNEREX.Runtime.StateMachine.ModuleSystem.Maximize
{
    /// <summary>
    /// Ends a running overdrive early, which starts its reload, and finishes at once.
    /// </summary>
    public class StopMaximizeAbility : ICommand
    {
        private readonly MaximizeUnitAbility _ability;

        public string Name => CommandNames.Overdrive.Stop;
        public EParameterType ParameterType => EParameterType.None;
        public bool IsDone => true;

        public StopMaximizeAbility(MaximizeUnitAbility ability)
        {
            _ability = ability;
        }

        public void OnUpdate(float deltaTime)
        {
        }

        public void OnStart(string directionParameter)
        {
            // Stop is called on every start, and the direction parameter is ignored.
            _ability.Stop();
        }
    }
}
