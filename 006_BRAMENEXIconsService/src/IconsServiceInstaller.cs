/*
 * Binds IIconsProvider to one shared IconsProvider, built from all bound IconsList assets.
 */
using Zenject;

namespace BRAMENEX.IconsService
{
    public sealed class IconsServiceInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.Bind<IIconsProvider>().To<IconsProvider>().AsSingle();
        }
    }
}
