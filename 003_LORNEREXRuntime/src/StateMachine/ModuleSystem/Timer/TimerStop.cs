/*
 * Command named "Stop" that pauses the shared timer without clearing Time, so Timer.Value keeps
 * its reading and no Elapsed is raised until a Reset or Start.
 */
namespace LORNEREX.Runtime.StateMachine.ModuleSystem.Timer
{
    public class TimerStop : ICommand
    {
        public string Name { get; }
        public EParameterType ParameterType => EParameterType.None;
        public bool IsDone { get; private set; }

        private readonly TimeVariable _timeVariable;

        public TimerStop(TimeVariable timeVariable)
        {
            Name = "Stop";
            _timeVariable = timeVariable;
        }

        public void OnUpdate(float deltaTime)
        {
        }

        public void OnStart(string parameters)
        {
            IsDone = true;
            _timeVariable.Stop();
        }
    }
}
