/*
 * Binds one shared DeviceInfoProvider as both IDeviceInfoProvider and IInitializable, so Zenject
 * calls its Initialize at startup.
 */
using Zenject;

namespace BRAMENEX.DeviceInfoService
{
    public sealed class DeviceInfoServiceInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.Bind(typeof(IDeviceInfoProvider), typeof(IInitializable))
                .To<DeviceInfoProvider>()
                .AsSingle();
        }
    }
}
