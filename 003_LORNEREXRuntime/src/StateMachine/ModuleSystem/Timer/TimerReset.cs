/*
 * Command named "Reset" that sets the shared timer's Time back to zero and resumes it toward the
 * duration last given by Start, finishing at once.
 */
namespace LORNEREX.Runtime.StateMachine.ModuleSystem.Timer
{
    public class TimerReset : ICommand
    {
        public string Name { get; }
        public EParameterType ParameterType => EParameterType.None;
        public bool IsDone { get; private set; }

        private readonly TimeVariable _timeVariable;

        public TimerReset(TimeVariable timeVariable)
        {
            Name = "Reset";
            _timeVariable = timeVariable;
        }

        public void OnUpdate(float deltaTime)
        {
        }

        public void OnStart(string parameters)
        {
            IsDone = true;
            _timeVariable.Reset();
        }
    }
}
