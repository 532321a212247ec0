/*
 * Sets up the project-wide dependency container at startup. It first runs a saves migration and
 * fixes frame rate, screen sleep and thread culture, then registers state machine states,
 * bootstrap and loading screen prefabs, core services, state-graph convertors and meta services.
 * Every binding is a singleton. The NonLazy ones are built as soon as the container is, and the
 * rest are built when first resolved. Inspector fields supply the prefabs and settings assets
 * handed to constructors.
 */
using LunarConsolePlugin;
using LORNEREX.Runtime.Core.CodeBase.Runtime.Traditions;
using LORNEREX.Runtime.Core.CodeBase.Runtime.Tools;
using LORNEREX.Runtime.Data.Experience;
using LORNEREX.Runtime.Data.GameSpeed;
using LORNEREX.Runtime.GameResults;
using LORNEREX.Runtime.Infrastructure.DataService;
using LORNEREX.Runtime.Infrastructure.Services;
using LORNEREX.Runtime.Infrastructure.Services.EventBusService;
using CR.DataService;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Player;
using LORNEREX.Runtime.Gameplay.Saves;
using LORNEREX.Runtime.Gameplay.Services;
using LORNEREX.Runtime.Gameplay.Services.Achievements;
using LORNEREX.Runtime.Gameplay.Services.BattleSpeed;
using LORNEREX.Runtime.Meta;
using LORNEREX.Runtime.Statistics;
using LORNEREX.Runtime.StateMachine.FsmConvertor;
using LORNEREX.Runtime.TranslatorService;
using LORNEREX.Runtime.UI.Screens;
using System;
using System.Globalization;
using System.Threading;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.Infrastructure.Installers
{
    using Debug = UnityEngine.Debug;

    public class BootstrapInstaller : MonoInstaller
    {
        /// <summary>
        /// Given to the GameBootstrapper instance right after its prefab is instantiated in
        /// BindMonoServices.
        /// </summary>
        [SerializeField]
        private BootstrapType _bootstrapType;
        [SerializeField]
        private EncryptionSettings _encryptionSettings;
        /// <summary>
        /// Handed to ContextProvider's constructor through WithArguments.
        /// </summary>
        [SerializeField]
        private ContextsConfig _contextsConfig;

        [Header("Links")]
        [SerializeField]
        private GameBootstrapper _gameBootstrapperPrefab;

        [SerializeField]
        private LoadingScreen _loadingScreen;

        [SerializeField]
        private GameSpeedSettings _gameSpeedSettings;

        [SerializeField]
        private BearExperienceSettings _experienceSettings;

        /// <summary>
        /// Console prefab, instantiated only in debug builds.
        /// </summary>
        [SerializeField]
        private LunarConsole _lunarConsole;

        public override void InstallBindings()
        {
            // Debug.isDebugBuild is true in the editor and in development builds, so release
            // players never get the console.
            if(Debug.isDebugBuild)
                Instantiate(_lunarConsole);
            
            // Runs before any binding, and bound services are only constructed after
            // InstallBindings returns, so migrated saves and global settings are already in place
            // when they start.
            PrepareApplicationSettings();
            BindGameStateMachine();

            BindMonoServices();
            BindBaseServices();
            BindConvertors();
            BindMeta();
        }

        private static void PrepareApplicationSettings()
        {
            // A static call rather than a container lookup, so it works before anything is bound.
            ApiaryDefenceSavesMigrator.Migrate();

            Application.targetFrameRate = 60;
            // Keeps the device screen from dimming or locking while the game runs.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            // Formats numbers and dates on the current thread by Russian culture rules whatever
            // the device locale is. Other threads keep their own culture.
            Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo("ru");
        }

        private void BindMonoServices()
        {
            // NonLazy forces the prefab to be instantiated when the container is built. The
            // callback then passes the serialized bootstrap type to the new bootstrapper.
            Container
                .Bind<GameBootstrapper>()
                .FromComponentInNewPrefab(_gameBootstrapperPrefab)
                .AsSingle()
                .OnInstantiated<GameBootstrapper>((_, bootstrapper) =>
                {
                    bootstrapper.SetBootstrapType(_bootstrapType);
                })
                .NonLazy();

            // Lazy, so the loading screen prefab is instantiated only when something first asks
            // for ILoadingScreen.
            Container
                .Bind<ILoadingScreen>()
                .FromComponentInNewPrefab(_loadingScreen)
                .AsSingle();
        }

        private void BindBaseServices()
        {
            Container
                .Bind<IStaticDataService>()
                .To<StaticDataService>()
                .AsSingle();
            
            Container.Bind<PlayerInfo>().AsSingle();
            
            Container
                .Bind<IDataMigrator>()
                .To<SavesDataMigrator>()
                .AsSingle();
            
            Container
                .Bind<EncryptionSettings>()
                .FromInstance(_encryptionSettings)
                .AsSingle();
            
            // Also registered as IDisposable, so the container disposes this same singleton when
            // the context is destroyed.
            Container
                .Bind(typeof(IBackendSavePreparingToSendService), typeof(IDisposable))
                .To<BackendSavePreparingToSendService>()
                .AsSingle();
            
            Container
                .Bind<IGlobalEventBus>()
                .To<GlobalEventBus>()
                .AsSingle();
            
            // Both contract types are in one bind statement with AsSingle, so they resolve to one
            // object. Zenject calls its Initialize once after injection.
            Container
                .Bind(typeof(SavesService), typeof(IInitializable))
                .To<SavesService>()
                .AsSingle();
            
            Container
                .Bind<ICacheService>()
                .To<CacheService>()
                .AsSingle();
            
            // Same pattern as SavesService: the one Translator serves ITranslator lookups and is
            // initialized by the container.
            Container
                .Bind(typeof(ITranslator), typeof(IInitializable))
                .To<Translator>()
                .AsSingle();
            
            Container
                .Bind<IDataComparer>()
                .To<DataComparer>()
                .AsSingle();
            
            // WithArguments supplies the settings asset as a constructor argument without binding
            // it in the container for anyone else.
            Container
                .Bind<IGameSpeedService>()
                .To<GameSpeedService>()
                .AsSingle()
                .WithArguments(_gameSpeedSettings);
            
            // BindInterfacesTo registers every interface ContextProvider implements, all mapped to
            // one instance.
            Container
                .BindInterfacesTo<ContextProvider>()
                .AsSingle()
                .WithArguments(_contextsConfig);
            
            Container.BindInterfacesTo<TraditionsProvider>().AsSingle();
            Container.BindInterfacesTo<ToolsProvider>().AsSingle();
        }

        private void BindConvertors()
        {
            // One XmlNames object is shared by the four XML-related convertors below.
            var xmlNames = new XmlNames();

            Container
                .Bind<IGraphContentProcessor>()
                .To<GraphContentTranslator>()
                .AsSingle()
                .WithArguments(xmlNames);
            
            Container
                .Bind<IGraphMetaDataInjector>()
                .To<GraphMetadataInjector>()
                .AsSingle()
                .WithArguments(xmlNames);
            
            Container
                .Bind<IHsmDataToXmlConvertor>()
                .To<HsmDataToXmlConvertor>()
                .AsSingle()
                .WithArguments(xmlNames);
            
            Container
                .Bind<IXmlToHsmDataConvertor>()
                .To<XmlToHsmDataConvertor>()
                .AsSingle()
                .WithArguments(xmlNames);

            // These two convertors take no XmlNames argument.
            Container
                .Bind<IStateToHsmDataConvertor>()
                .To<StateToHsmDataConvertor>()
                .AsSingle();
            
            Container
                .Bind<IHsmDataToStateConvertor>()
                .To<HsmDataToStateConvertor>()
                .AsSingle();
        }

        private void BindGameStateMachine()
        {
            // All three states are NonLazy, so they exist as soon as the container is built
            // instead of when first requested.
            Container
                .Bind<BootstrapState>()
                .AsSingle()
                .NonLazy();
            
            Container
                .Bind<ApplicationInitializationState>()
                .AsSingle()
                .NonLazy();
            
            Container.
                Bind<LoadSceneState>()
                .AsSingle()
                .NonLazy();
        }
        
        private void BindMeta()
        {
            Container
                .BindInterfacesTo<BearService>()
                .AsSingle();
            
            // The experience settings asset reaches the calculator only through this constructor
            // argument.
            Container
                .Bind<ExperienceCalculator>()
                .AsSingle()
                .WithArguments(_experienceSettings);
            
            Container.Bind<AchievementRewardService>().AsSingle();
            Container.BindInterfacesTo<AchievementService>().AsSingle();
            
            Container
                .BindInterfacesTo<Statistics.Statistics>()
                .AsSingle();
            
            Container
                .BindInterfacesTo<AppVersionProvider>()
                .AsSingle();

            // Creates a fresh GameObject carrying the component. NonLazy makes it exist from
            // startup.
            Container
                .Bind<AppQuitTracker>()
                .FromNewComponentOnNewGameObject()
                .AsSingle()
                .NonLazy();
            
            Container
                .Bind<AppLifetimeTracker>()
                .FromNewComponentOnNewGameObject()
                .AsSingle()
                .NonLazy();

        }
    }
}
