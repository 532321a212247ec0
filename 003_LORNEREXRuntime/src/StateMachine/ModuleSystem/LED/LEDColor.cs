using UnityEngine;

namespace LORNEREX.Runtime.StateMachine.ModuleSystem.LED
{
    /// <summary>
    /// What the LED commands set and the LED module reports: colour, brightness in percent and
    /// whether the lamp is on.
    /// </summary>
    public class LEDColor
    {
        public const float MaxBrightness = 100;

        public Color Color = Color.white;
        public float Brightness = MaxBrightness;
        public bool IsOn;

        public void ShowOn(Led led)
        {
            if (IsOn)
                led.Show(Color, Brightness / MaxBrightness);
            else
                led.Hide();
        }
    }
}
