// Stand-in for Zenject: installers (InstallerBase, MonoInstaller, ScriptableObjectInstaller). Not the real library.
using System;
using UnityEngine;

namespace Zenject
{
    /// <summary>
    /// Anything a context can install. Stand-in: an interface (the real library has a class of this
    /// name plus IInstaller) so MonoInstallers and ScriptableObjectInstallers can both be listed in
    /// ProjectContext.Create(...) and SceneContext.Installers.
    /// </summary>
    public interface InstallerBase
    {
        void InstallBindings();
    }

    /// <summary>An installer living on a GameObject; its Container is injected by the context before InstallBindings.</summary>
    public class MonoInstaller : MonoBehaviour, InstallerBase
    {
        [Inject] private DiContainer _container;

        protected DiContainer Container => _container;

        public virtual void InstallBindings() =>
            throw new NotImplementedException($"{GetType().Name} does not override InstallBindings.");
    }

    /// <summary>An installer asset; its Container is injected by the context before InstallBindings.</summary>
    public class ScriptableObjectInstaller : ScriptableObject, InstallerBase
    {
        [Inject] private DiContainer _container;

        protected DiContainer Container => _container;

        public virtual void InstallBindings() =>
            throw new NotImplementedException($"{GetType().Name} does not override InstallBindings.");
    }
}
