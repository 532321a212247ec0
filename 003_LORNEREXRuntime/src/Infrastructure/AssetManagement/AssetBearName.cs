/*
 * Holds the asset name for the beekeeper bear.
 */
namespace LORNEREX.Runtime.Infrastructure.AssetManagement
{
    public class AssetBearName
    {
        public string Beekeeper => "Bear_Beekeeper";
    }
}
