/*
 * Registers AssetProvider with Zenject as the single shared IAssetProvider implementation for
 * injection.
 */
using Zenject;

namespace BRAMENEX.AssetManagementService
{
    public sealed class AssetManagerInstaller : MonoInstaller
    {
        public override void InstallBindings() =>
            Container.Bind<IAssetProvider>().To<AssetProvider>().AsSingle();
    }
}
