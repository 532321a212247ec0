/*
 * Zenject installer that makes sure Logger has a configuration and loads namespace and class
 * filters from streaming-asset files. It binds nothing into the container.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace BRAMENEX.LogService
{
    public sealed class LogServiceInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            // An existing configuration is kept, so filters loaded here are added to any already
            // present.
            if (Logger.Configuration == null)
            {
                Logger.Configuration = new LoggerConfiguration();
            }
            
            Logger.Configuration
                .AddNamespaceFilters()
                .AddLevelFilters()
                .AddClassFilters();
        }
    }
}
