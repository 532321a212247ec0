/*
 * Gathers asset folder paths in one place. Each static property of AssetDirectory returns a new,
 * stateless object whose members are path strings, so nothing is shared between accesses. Every
 * path ends in a slash, so a caller can append a name from the Asset*Name classes directly. For
 * example, Bear.Root plus Beekeeper gives "Prefabs/Bears/Bear_Beekeeper". All paths are relative
 * except Config, which is rooted at the platform's streaming assets folder.
 */
namespace LORNEREX.Runtime.Infrastructure.AssetManagement
{
    public static class AssetDirectory
    {
        /// <summary>
        /// Each access allocates a fresh instance, so caching the result or calling again gives the
        /// same strings.
        /// </summary>
        public static AssetUIDirectory UI => new();
        public static StaticDataDirectory StaticData => new();
        public static ConfigDirectory Config => new();
        public static BearDirectory Bear => new();
        public static CopterDirectory Copter => new();
        public static LevelDirectory Level => new();
        public static BuildConfigDirectory BuildConfig => new();
        public static PlayerSupportSettingsDirectory PlayerSupportSettings => new();
    }
    
    public class AssetUIDirectory
    {
        public string UI => $"Prefabs/UI/";
        public string HUD => $"Prefabs/UI/HUD/";
        public string Elements = $"Prefabs/UI/Elements/";
    }

    public class AssetUIStaticDataDirectory
    {
        public string UI => $"StaticData/UI/";
    }
    
    public class BearDirectory
    {
        public string Root => $"Prefabs/Bears/";
    }
    
    public class BuildConfigDirectory
    {
        public string Root => $"StaticData/BuildData/";
    }
    
    public class ConfigDirectory
    {
        /// <summary>
        /// This is the only absolute path here: it is built from Application.streamingAssetsPath
        /// when the property is read, not when the type loads.
        /// </summary>
        public string Root => $"{UnityEngine.Application.streamingAssetsPath}/Configs/";
    }
    
    public class CopterDirectory
    {
        public string Root => $"Prefabs/Copters/";
    }
    
    public class LevelDirectory
    {
        public string Root => $"Data/Levels/";
    }

    public class PlayerSupportSettingsDirectory
    {
        public string Root => $"StaticData/Support/";
    }
    
    public class StaticDataDirectory
    {
        /// <summary>
        /// The other members are built from Root, so changing it moves all of them. For example,
        /// PlayerUnits becomes "StaticData/Characters/PlayerUnit/".
        /// </summary>
        public string Root => "StaticData/";
        public string Bears => $"{Root}Bears/";
        public string Achievements => $"{Root}Achievements/";
        public string Abilities => $"{Root}Abilities/";
        public string PlayerUnits => $"{Root}Characters/PlayerUnit/";
    }
}
