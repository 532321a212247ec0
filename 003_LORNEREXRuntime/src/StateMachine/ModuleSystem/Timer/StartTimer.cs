namespace LORNEREX.Runtime.StateMachine.ModuleSystem.Timer
{
    /// <summary>
    /// Starts the countdown with a float parameter and finishes at once.
    /// </summary>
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
            IsDone = true;

            // float.Parse uses the current culture and throws on text that is not a number.
            var t = float.Parse(time);
            _timeVariable.Start(t);
        }
    }
}
