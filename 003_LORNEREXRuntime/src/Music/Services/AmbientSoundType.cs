/*
 * Ambient sound categories by time of day, with None as 0.
 */
namespace LORNEREX.Runtime.Music.Services
{
    public enum AmbientSoundType
    {
        None = 0,
        AfternoonLevel = 1,
        EveningLevel = 2,
        NightLevel = 3
    }
}
