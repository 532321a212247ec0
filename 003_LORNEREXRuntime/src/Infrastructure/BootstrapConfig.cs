namespace LORNEREX.Runtime.Infrastructure
{
    /// <summary>
    /// A struct, so it is copied on assignment; StartScene is null when unset.
    /// </summary>
    public struct BootstrapConfig
    {
        public BootstrapType Type;
        /// <summary>
        /// Сцена игрового процесса, с которого начинается игра.
        /// Обычно это MainMenu, но если перед игрой требуется загрузить очередную сцену игры 
        /// (например, для пребанка или дебаг сцены), то надо задать её.
        /// </summary>
        public string StartScene;
    }
}
