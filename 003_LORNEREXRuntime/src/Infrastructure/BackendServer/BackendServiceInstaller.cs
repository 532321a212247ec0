/*
 * Registers the backend services with the Zenject container. It binds the inspector-assigned
 * BackendServerSettings and its nested BackendUrlSettings as instances, so either one can be
 * injected on its own. The three backend controllers are bound as single instances under every
 * interface they implement.
 */
using LORNEREX.Runtime.Infrastructure.BackendServer.Models;
using Zenject;

namespace LORNEREX.Runtime.Infrastructure.BackendServer
{
    public sealed class BackendServiceInstaller : MonoInstaller
    {
        /// <summary>
        /// This must be assigned in the inspector; if it is null, reading UrlSettings below throws
        /// during installation.
        /// </summary>
        [UnityEngine.SerializeField] private BackendServerSettings _settings;
        
        public override void InstallBindings()
        {
            Container.BindInstance(_settings);
            Container.BindInstance(_settings.UrlSettings);
            
            // BindInterfacesTo also registers IInitializable where a class implements it, so
            // Zenject calls TalentAuthorizationController.Initialize after binding.
            Container.BindInterfacesTo<BackendAuthorizationController>().AsSingle();
            Container.BindInterfacesTo<BackendRequestsWrapper>().AsSingle();
            Container.BindInterfacesTo<TalentAuthorizationController>().AsSingle();
        }
    }
}
