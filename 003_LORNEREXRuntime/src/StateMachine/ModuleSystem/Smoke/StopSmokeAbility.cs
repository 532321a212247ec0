/*
 * Command named "Stop" that calls Stop on the smoke ability; it is a plain ICommand, not an
 * IStopModuleCommand, so Module queues it behind a running command instead of clearing the queue.
 */
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits.Abilities;

namespace LORNEREX.Runtime.StateMachine.ModuleSystem.Smoke
{
    public class StopSmokeAbility: ICommand
    {
        private readonly SmokeUnitAbility _ability;
        public string Name => "Stop";
        public EParameterType ParameterType => EParameterType.None;
        public bool IsDone { get; } = true;

        public StopSmokeAbility(SmokeUnitAbility ability)
        {
            _ability = ability;
        }

        public void OnUpdate(float deltaTime)
        {
        }

        public void OnStart(string parameter)
        {
            _ability.Stop();
        }
    }
}
