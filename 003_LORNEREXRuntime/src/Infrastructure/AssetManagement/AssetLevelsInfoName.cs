/*
 * Holds the asset name for the levels info data.
 */
namespace LORNEREX.Runtime.Infrastructure.AssetManagement
{
    public class AssetLevelsInfoName
    {
        public string LevelsInfo => "LevelsInfo";
    }
}
