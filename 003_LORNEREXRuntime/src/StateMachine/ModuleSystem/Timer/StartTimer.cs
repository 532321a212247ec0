/*
 * Command named "Start" that parses its float parameter and restarts the shared TimeVariable with
 * it as the duration, in the same units as deltaTime, finishing at once.
 */
namespace LORNEREX.Runtime.StateMachine.ModuleSystem.Timer
{
    public class StartTimer : ICommand
    {
        public string Name { get; }
        public EParameterType ParameterType => EParameterType.Float;
        public bool IsDone { get; private set; }

        private readonly TimeVariable _timeVariable;

        public StartTimer(TimeVariable timeVariable)
        {
            Name = "Start";
            _timeVariable = timeVariable;
        }
        
        public void OnUpdate(float deltaTime)
        {
        }

        public void OnStart(string time)
        {
            // IsDone is set before parsing, so a bad number throws out of OnStart with the command
            // already marked done.
            IsDone = true;

            // Either decimal separator, as typed in the editor; the game runs under the "ru" culture.
            var t = ParseParametersHelper.ParseFloatParameter(time);
            _timeVariable.Start(t);
        }
    }
}
