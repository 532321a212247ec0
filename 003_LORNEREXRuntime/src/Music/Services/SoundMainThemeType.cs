/*
 * Main theme choices; values 1 to 3 match MainMenu, Level and Editor in SoundsID.
 */
namespace LORNEREX.Runtime.Music.Services
{
    public enum SoundMainThemeType
    {
        None = 0,
        MainMenu = 1,
        Level = 2,
        Editor = 3
    }
}
