namespace LORNEREX.Runtime.Infrastructure.AssetManagement
{
    /// <summary>
    /// Names of scenes, configs and resources; each property creates a new holder of name strings,
    /// like AssetDirectory.
    /// </summary>
    public static class AssetName
    {
        public static AssetSceneName Scene => new();
        public static AssetConfigName Config => new();
        public static AssetLevelsInfoName LevelsInfo => new();
        public static AssetBuildConfigName BuildConfig => new();
        public static AssetCopterName Copter => new();
        public static AssetBearName Bear => new();
        public static AssetPlayerSupportName PlayerSupport => new();
    }

    public class AssetSceneName
    {
        public string MainMenu => "MainMenu";
        public string StartLevel => "StartLevel";
    }

    /// <summary>
    /// File names under AssetDirectory.Config.Root.
    /// </summary>
    public class AssetConfigName
    {
        public string Bootstrap => "BootstrapConfig.json";
    }

    public class AssetPlayerSupportName
    {
        public string PlayerSupport => "PlayerSupportSettings";
    }
}
