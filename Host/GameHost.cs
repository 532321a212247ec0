using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BRAMENEX.AssetManagementService;
using BRAMENEX.CoroutineRunnerService;
using BRAMENEX.DateTimeService;
using BRAMENEX.DebugSystem;
using BRAMENEX.DeviceInfoService;
using BRAMENEX.GameStateMachineService;
using BRAMENEX.IconsService;
using BRAMENEX.LogService;
using BRAMENEX.SceneLoaderService;
using BRAMENEX.TimerService;
using BRAMENEX.WindowsService;
using CR.DataService;
using LORNEREX.Runtime.BehaviourEditor;
using LORNEREX.Runtime.Data;
using LORNEREX.Runtime.Infrastructure.AssetManagement;
using LORNEREX.Runtime.Infrastructure.BackendServer;
using LORNEREX.Runtime.Infrastructure.Installers;
using LORNEREX.Runtime.TutorialSystem;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Zenject;

namespace Host
{
    /// <summary>
    /// Unity's part of starting the game: the project context from the game's installers, the scenes the
    /// game loads by name, and the [RuntimeInitializeOnLoadMethod] calls. Installers' serialized fields come
    /// from Resources/Installers/&lt;Installer&gt;.json; what no data sets is a blank placeholder.
    /// </summary>
    public static class GameHost
    {
        private static readonly Type[] ProjectInstallers =
        {
            typeof(LogServiceInstaller), typeof(CoroutineRunnerServiceInstaller), typeof(GameStateMachineInstaller),
            typeof(SceneLoaderServiceInstaller), typeof(TimerServiceInstaller), typeof(DateTimeServiceInstaller),
            typeof(AssetManagerInstaller), typeof(DataServiceInstaller), typeof(DeviceInfoServiceInstaller),
            typeof(IconsServiceInstaller), typeof(IconsInstaller), typeof(ApplicationSettingsInstaller),
            typeof(BackendServiceInstaller), typeof(AnalyticInstaller), typeof(SoundInstaller),
            typeof(SoundsInstaller), typeof(BootstrapInstaller)
        };

        private static readonly Type[] MainMenuInstallers =
        {
            typeof(WindowsServiceInstaller), typeof(DebugSystemInstaller), typeof(MainMenuInstaller),
            typeof(MenuDatabaseInstaller), typeof(TutorialServiceInstaller)
        };

        // The level's own asset provider instantiates through the scene container (HUD buttons, bear tools need its bindings).
        private static readonly Type[] LevelInstallers =
        {
            typeof(AssetManagerInstaller), typeof(WindowsServiceInstaller), typeof(DebugSystemInstaller), typeof(LevelInstaller),
            typeof(LevelDatabaseInstaller), typeof(UnitInstaller), typeof(BearLogicInstaller),
            typeof(EditorInstaller), typeof(TutorialServiceInstaller)
        };

        /// <summary>The sandbox level's scene (its LevelSettings' MainSceneName): the level scene with the enemy placement HUD.</summary>
        public const string PolygonScene = "Polygon";

        /// <summary>
        /// Registers the scenes, calls the runtime-initialize methods, builds the project context and
        /// loads the first scene, as Unity does when the player starts.
        /// </summary>
        public static void Start(string startScene)
        {
            PutExplorerOnPath();
            RegisterScenes();
            CallRuntimeInitializeMethods();
            ProjectContext.Create(ProjectInstallers.Select(Installer));
            SceneManager.LoadScene(startScene);
        }

        /// <summary>
        /// Windows Explorer's stand-in (stubs/WindowsExplorer, copied beside the start), which the game starts by name
        /// to show a shared scheme, is found on the PATH as on Windows.
        /// </summary>
        private static void PutExplorerOnPath()
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "WindowsExplorer");
            string path = Environment.GetEnvironmentVariable("PATH") ?? string.Empty;
            if (!path.Split(Path.PathSeparator).Contains(folder))
            {
                Environment.SetEnvironmentVariable("PATH", folder + Path.PathSeparator + path);
            }
        }

        private static void RegisterScenes()
        {
            SceneManager.RegisterSceneBuilder(AssetName.Scene.MainMenu, () => RunSceneContext(MainMenuInstallers));
            SceneManager.RegisterSceneBuilder(AssetName.Scene.StartLevel, () => BuildLevelScene(LevelInstallers));
            SceneManager.RegisterSceneBuilder(PolygonScene, () => BuildLevelScene(LevelInstallers.Append(typeof(EnemyHUDInstaller))));
            foreach (var visuals in LevelVisualsScenes())
            {
                SceneManager.RegisterSceneBuilder(visuals, () => { });
            }
        }

        /// <summary>
        /// A level's visuals scene holds art only: it loads empty.
        /// </summary>
        private static IEnumerable<string> LevelVisualsScenes() =>
            Resources.LoadAll<LORNEREX.Runtime.Gameplay.Logic.WaveSystem.LevelsInfo>(AssetDirectory.Level.Root)
                .SelectMany(info => info.WaveGroupList).Select(level => level.VisualsSceneName)
                .Where(name => !string.IsNullOrEmpty(name)).Distinct();

        /// <summary>
        /// The level scene: its camera looking down on the battlefield (the grid's 15x15 cells from the origin), and
        /// the installers, whose scene objects (grid, base, spawners, battlefield collider) come from their data.
        /// </summary>
        private static void BuildLevelScene(IEnumerable<Type> installers)
        {
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.transform.SetPositionAndRotation(new Vector3(7.5f, 20f, 7.5f), Quaternion.Euler(90f, 0f, 0f));
            camera.AddComponent<Camera>();
            RunSceneContext(installers);
        }

        private static void RunSceneContext(IEnumerable<Type> installers)
        {
            var context = new GameObject("SceneContext").AddComponent<SceneContext>();
            context.Installers = installers.Select(Installer).ToList();
            context.Run();
        }

        /// <summary>
        /// An installer as the scene holds it: a MonoInstaller on its own object, a ScriptableObjectInstaller
        /// as an asset, its fields set from its data file before it wakes.
        /// </summary>
        public static InstallerBase Installer(Type type)
        {
            string data = Path.Combine(Resources.RootDirectory, "Installers", type.Name + ".json");
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                var asset = ScriptableObject.CreateInstance(type);
                if (File.Exists(data))
                {
                    Data.Populate(asset, File.ReadAllText(data));
                }
                Placeholders.Fill(asset);
                return (InstallerBase)asset;
            }

            var holder = new GameObject(type.Name);
            holder.SetActive(false);
            var installer = holder.AddComponent(type);
            if (File.Exists(data))
            {
                Data.Populate(installer, File.ReadAllText(data));
            }
            holder.SetActive(true);
            return (InstallerBase)installer;
        }

        private static void CallRuntimeInitializeMethods()
        {
            var methods = typeof(BootstrapInstaller).Assembly.GetTypes()
                .SelectMany(type => type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .Where(method => method.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute)));
            foreach (var method in methods)
            {
                method.Invoke(null, null);
            }
        }
    }
}
