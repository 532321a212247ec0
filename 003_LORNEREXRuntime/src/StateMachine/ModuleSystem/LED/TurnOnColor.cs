/*
 * Writes the parsed colour into the LEDColor it shares with the other LED commands, marks it lit
 * and lets LEDColor drive the Led, so TurnOff later keeps this colour.
 */
namespace LORNEREX.Runtime.StateMachine.ModuleSystem.LED
{
    /// <summary>
    /// Lights the lamp in the chosen colour ("red", "green" or "blue") at the current brightness.
    /// </summary>
    public class TurnOnColor : ICommand
    {
        private readonly Led _led;
        private readonly LEDColor _ledColor;

        public string Name { get; }
        public EParameterType ParameterType => EParameterType.Color;
        public bool IsDone => true;

        public TurnOnColor(Led led, string name, LEDColor ledColor)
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
            _ledColor.Color = ParseParametersHelper.ParseColorHelper(directionParameter);
            // Must come before ShowOn, which otherwise calls Hide on a lamp that was off;
            // brightness stays as stored, 100 percent by default.
            _ledColor.IsOn = true;
            _ledColor.ShowOn(_led);
        }
    }
}
