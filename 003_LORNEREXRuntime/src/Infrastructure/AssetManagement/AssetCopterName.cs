/*
 * Holds the asset name for the default copter.
 */
namespace LORNEREX.Runtime.Infrastructure.AssetManagement
{
    public class AssetCopterName
    {
        public string Default => "Copter_Default";
    }
}
