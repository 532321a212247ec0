/*
 * Binds ICoroutineRunner to a single CoroutineRunner component, created on a new GameObject and
 * shared by everything this container injects.
 */
using Zenject;

namespace BRAMENEX.CoroutineRunnerService {
    public sealed class CoroutineRunnerServiceInstaller : MonoInstaller {
        public override void InstallBindings()  => Container.Bind<ICoroutineRunner>().To<CoroutineRunner>().FromNewComponentOnNewGameObject().AsSingle();
    }
}
