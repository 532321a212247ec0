/*
 * Stores the parsed brightness in the shared LEDColor, which LEDModule also reads, and then
 * repaints the lamp from that state.
 */
using UnityEngine;

namespace LORNEREX.Runtime.StateMachine.ModuleSystem.LED
{
    /// <summary>
    /// Sets the brightness in percent, clamped to 0..100; a lit lamp changes at once.
    /// </summary>
    public class SetIntensity : ICommand
    {
        private readonly Led _led;
        private readonly LEDColor _ledColor;

        public string Name { get; }
        public EParameterType ParameterType => EParameterType.Int;
        public bool IsDone => true;

        public SetIntensity(Led led, string name, LEDColor ledColor)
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
            float brightness = ParseParametersHelper.ParseFloatParameter(directionParameter);
            // Example: 150 becomes 100 and -20 becomes 0. ShowOn then divides by 100, so 50
            // reaches Led as 0.5.
            _ledColor.Brightness = Mathf.Clamp(brightness, 0, LEDColor.MaxBrightness);
            // On an unlit lamp ShowOn just hides it again, so the new brightness appears only once
            // the lamp is switched on.
            _ledColor.ShowOn(_led);
        }
    }
}
