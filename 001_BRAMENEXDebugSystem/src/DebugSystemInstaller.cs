/*
 * Binds the debug overlay in Zenject only when Debug.isDebugBuild is true; otherwise nothing is
 * registered.
 */
using System;
using UnityEngine;
using Zenject;

namespace BRAMENEX.DebugSystem
{
    public sealed class DebugSystemInstaller : MonoInstaller
    {
        public static bool IsAvailable()
        {
            return Debug.isDebugBuild;
        }
        
        public override void InstallBindings()
        {
            if (!IsAvailable())
            {
                return;
            }
            // Bound as IDebugPanel so it lands in the panel list injected into the controller.
            Container.Bind<IDebugPanel, IInitializable>().To<PanelsDebugPanel>().AsSingle();
            // NonLazy creates the controller even if nothing requests it.
            Container.Bind<IDebugPanelsController, IInitializable, ITickable, IDisposable>().To<DebugPanelsController>().AsSingle().NonLazy();
        }
    }
}
