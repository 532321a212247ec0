/*
 * Binds ISceneLoader to one shared SceneLoader; Zenject must resolve its ICoroutineRunner
 * argument.
 */
using Zenject;

namespace BRAMENEX.SceneLoaderService
{
public sealed class SceneLoaderServiceInstaller : MonoInstaller
{
    public override void InstallBindings()
    {
        Container.Bind<ISceneLoader>().To<SceneLoader>().AsSingle();
    }
}
}
