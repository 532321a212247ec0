/*
 * Command that asks the overdrive ability to start at the moment the command starts. Whether it
 * really starts is left to TryProgramActivate, and the command takes no parameter and reports done
 * at once.
 */
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits.Abilities;
using LORNEREX.Runtime.StateMachine.ModuleSystem.ConstNames;

namespace LORNEREX.Runtime.StateMachine.ModuleSystem.Maximize
{
    /// <summary>
    /// Starts the overdrive if it is available and finishes at once.
    /// </summary>
    public class ActiveMaximizeAbility : ICommand
    {
        private readonly MaximizeUnitAbility _ability;

        public string Name => CommandNames.Overdrive.Start;
        public EParameterType ParameterType => EParameterType.None;
        public bool IsDone => true;

        public ActiveMaximizeAbility(MaximizeUnitAbility ability)
        {
            _ability = ability;
        }

        public void OnUpdate(float deltaTime)
        {
        }

        public void OnStart(string directionParameter)
        {
            // The command counts as done whether or not the overdrive began.
            _ability.TryProgramActivate();
        }
    }
}
