using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.StateMachine.ModuleSystem.ConstNames;

namespace LORNEREX.Runtime.StateMachine.ModuleSystem.Feet
{
    /// <summary>
    /// Halts the unit. As the module's stop command it also drops the running move and the queue.
    /// </summary>
    public class FeetStop : IStopModuleCommand
    {
        private readonly PlayerMovement _movement;

        public string Name => CommandNames.Navigation.Stop;
        public EParameterType ParameterType => EParameterType.None;
        public bool IsDone => true;

        public FeetStop(PlayerMovement movement)
        {
            _movement = movement;
        }

        public void OnUpdate(float deltaTime)
        {
        }

        public void OnStart(string directionParameter)
        {
            _movement.Stop();
        }
    }
}
