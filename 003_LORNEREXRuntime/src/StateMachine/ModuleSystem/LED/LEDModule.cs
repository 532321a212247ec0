/*
 * Exposes read-only views of the LEDColor object that the LED commands change. A read returns
 * whatever the last command left there.
 */
using LORNEREX.Runtime.StateMachine.ModuleSystem.ConstNames;

namespace LORNEREX.Runtime.StateMachine.ModuleSystem.LED
{
    /// <summary>
    /// Reports the lamp's brightness and whether it is on.
    /// </summary>
    public class LEDModule : Module, IVariableStorage
    {
        private readonly LEDColor _ledColor;

        public LEDModule(ICommand[] commands, LEDColor ledColor) : base(ModuleNames.LED, commands)
        {
            _ledColor = ledColor;
        }

        public bool TryGetValue(string key, out float value)
        {
            value = float.NaN;

            switch (key)
            {
                case VariableNames.LED.Brightness:
                    // Reported in percent, 0 to 100 as SetIntensity clamps it, not the 0 to 1
                    // value handed to Led.
                    value = _ledColor.Brightness;
                    return true;

                case VariableNames.LED.IsOn:
                    // The on state maps to 1 and off to 0, so it reads as a number like every
                    // other variable.
                    value = _ledColor.IsOn ? 1 : 0;
                    return true;
            }

            return false;
        }
    }
}
