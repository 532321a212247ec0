/*
 * An editor-created ScriptableObject asset whose InstallBindings registers four inspector-assigned
 * objects in the Zenject container as single instances. Any class that injects ApplicationData,
 * DebugSettings, TraditionsDatabase or ToolsDatabase then receives exactly these objects from the
 * asset.
 */
using LORNEREX.Runtime.Core.CodeBase.Runtime.Traditions;
using LORNEREX.Runtime.Core.CodeBase.Runtime.Tools;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.Data
{
    [CreateAssetMenu(
        menuName = "Renvelia/Dev/Settings/ApplicationSettingsInstaller",
        fileName = nameof(ApplicationSettingsInstaller))]
    public sealed class ApplicationSettingsInstaller : ScriptableObjectInstaller
    {
        [SerializeField] private ApplicationData _applicationData;
        [SerializeField] private DebugSettings _debugSettings;
        [SerializeField] private TraditionsDatabase _traditionsDatabase;
        [SerializeField] private ToolsDatabase _toolsDatabase;

        public override void InstallBindings()
        {
            Container
                .Bind<ApplicationData>()
                .FromInstance(_applicationData)
                .AsSingle();

            Container
                .Bind<DebugSettings>()
                .FromInstance(_debugSettings)
                .AsSingle();
            
            // BindInstance binds under the field's declared type, which has the same effect as the
            // Bind<T>().FromInstance form used above.
            Container
                .BindInstance(_traditionsDatabase)
                .AsSingle();
            
            Container
                .BindInstance(_toolsDatabase)
                .AsSingle();
        }
    }
}
