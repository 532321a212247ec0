/*
 * Holds the asset name for the build configuration.
 */
namespace LORNEREX.Runtime.Infrastructure.AssetManagement
{
    public class AssetBuildConfigName
    {
        public string BuildConfig => "BuildConfig";
    }
}
