using UnityEngine;
using Zenject;

namespace BRAMENEX.WindowsService
{
    /// <summary>
    /// Zenject installer for the service: it puts one UiParentProvider on a new GameObject and
    /// binds a single instance of each service, also as IInitializable and IDisposable, so the
    /// container calls Initialize and Dispose.
    /// </summary>
    public sealed class WindowsServiceInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.Bind<UiParentProvider>().FromNewComponentOnNewGameObject()
                .AsSingle();
            Container.Bind<IPanelsService, IInitializable, System.IDisposable>().To<PanelsService>()
                .AsSingle();
            Container.Bind<IWindowsService, IInitializable, System.IDisposable>().To<WindowsService>()
                .AsSingle();
        }
    }
}
