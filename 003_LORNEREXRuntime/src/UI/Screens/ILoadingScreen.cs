namespace LORNEREX.Runtime.UI.Screens
{
    /// <summary>
    /// The overlay shown while scenes load and the game initialises; the project context binds
    /// LoadingScreen to it.
    /// </summary>
    public interface ILoadingScreen : IScreen
    {
    }
}
