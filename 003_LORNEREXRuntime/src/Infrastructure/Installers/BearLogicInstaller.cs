/*
 * Binds BearFactory and BearController as single instances, each under all of its interfaces, in
 * the Zenject container.
 */
using LORNEREX.Runtime.Gameplay.Services;
using Zenject;

namespace LORNEREX.Runtime.Infrastructure.Installers
{
    public class BearLogicInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesTo<BearFactory>().AsSingle();
            Container.BindInterfacesTo<BearController>().AsSingle();
        }
    }
}
