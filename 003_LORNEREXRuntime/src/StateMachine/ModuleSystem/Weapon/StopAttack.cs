/*
 * Stop command for the single-target weapon; it does nothing itself, since Module cancels the
 * running command and queue for IStopModuleCommand.
 */
namespace LORNEREX.Runtime.StateMachine.ModuleSystem.Weapon
{
    public class StopAttack: IStopModuleCommand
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
