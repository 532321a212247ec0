/*
 * Marker stop command: its OnStart is empty because Module clears the running attack and the queue
 * on any IStopModuleCommand.
 */
namespace LORNEREX.Runtime.StateMachine.ModuleSystem.Weapon
{
    public class StopAreaAttack : IStopModuleCommand
    {
        public string Name => "Stop";
        public EParameterType ParameterType { get; }
        public bool IsDone => true;

        public void OnUpdate(float deltaTime)
        {
        }

        public void OnStart(string directionParameter)
        {
        }
    }
}
