/*
 * Read-only view of the device identity that the provider loads or creates.
 */
namespace BRAMENEX.DeviceInfoService
{
    public interface IDeviceInfoProvider
    {
        DeviceInfo Info { get; }
    }
}
