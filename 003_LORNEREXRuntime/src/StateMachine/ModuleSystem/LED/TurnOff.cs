namespace LORNEREX.Runtime.StateMachine.ModuleSystem.LED
{
    /// <summary>
    /// Switches the lamp off; colour and brightness are kept for the next TurnOn.
    /// </summary>
    public class TurnOff : ICommand
    {
        private readonly Led _led;
        private readonly LEDColor _ledColor;

        public string Name { get; }
        public EParameterType ParameterType => EParameterType.None;
        public bool IsDone => true;

        public TurnOff(Led led, string name, LEDColor ledColor)
        {
            _led = led;
            Name = name;
            _ledColor = ledColor;
        }

        public void OnUpdate(float deltaTime)
        {
        }

        public void OnStart(string directionParameter)
        {
            _ledColor.IsOn = false;
            _ledColor.ShowOn(_led);
        }
    }
}
