using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Zenject;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Base of the tests: a fresh engine, project context, PlayerPrefs and persistent data folder
    /// for every test; helpers to run a scene context from installers and drive frames.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        protected static readonly string DataRoot =
            Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);

        static GameTest()
        {
            Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA", DataRoot);
        }

        protected GameTest()
        {
            ResetWorld();
            if (Directory.Exists(DataRoot))
            {
                Directory.Delete(DataRoot, true);
            }
            Directory.CreateDirectory(DataRoot);
            PlayerPrefs.DeleteAll();
            GUILayout.ResetStandIn();
            BRAMENEX.LogService.Logger.Configuration = null;
        }

        public virtual void Dispose() => ResetWorld();

        protected static void ResetWorld()
        {
            ProjectContext.Reset();
            EngineLoop.Reset();
        }

        protected static T Installer<T>() where T : MonoInstaller =>
            new GameObject(typeof(T).Name).AddComponent<T>();

        /// <summary>
        /// A scene context with these installers, run as Unity runs it when its scene loads.
        /// </summary>
        protected static DiContainer RunScene(params InstallerBase[] installers)
        {
            var context = new GameObject("SceneContext").AddComponent<SceneContext>();
            context.Installers = installers.ToList();
            context.Run();
            return context.Container;
        }

        protected static void Frames(int count) => EngineLoop.RunFrames(count);

        /// <summary>Marks every tutorial step finished, as for a player who has been through the tutorial.</summary>
        protected static void FinishTutorial(DiContainer scene)
        {
            var tutorial = scene.Resolve<LORNEREX.Runtime.TutorialSystem.ITutorialController>();
            foreach (LORNEREX.Runtime.TutorialSystem.ETutorialStep step in Enum.GetValues(typeof(LORNEREX.Runtime.TutorialSystem.ETutorialStep)))
            {
                tutorial.FinishStep(step);
            }
        }
    }
}
