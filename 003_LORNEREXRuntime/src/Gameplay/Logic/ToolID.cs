/*
 * Tool ids: None = 0, then Copter and LED.
 */
namespace LORNEREX.Runtime.Gameplay.Logic
{
    public enum ToolID
    {
        None,
        Copter,
        LED
    }
}
