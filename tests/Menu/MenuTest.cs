using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using BRAMENEX.WindowsService;
using Host;
using LORNEREX.Runtime.Infrastructure.AssetManagement;
using LORNEREX.Runtime.TutorialSystem;
using LORNEREX.Runtime.UI.Windows.MainMenu;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Xunit;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

namespace Game.Tests.Menu
{
    /// <summary>
    /// Boots the game as Host/Program.cs does (backend stand-in, GameHost.Start with the main menu) and
    /// reaches the windows and services of the menu scene; records the game's log.
    /// </summary>
    public abstract class MenuTest : GameTest
    {
        protected readonly List<string> Log = new List<string>();

        protected MenuTest() => Debug.Logged += OnLogged;

        public override void Dispose()
        {
            Debug.Logged -= OnLogged;
            base.Dispose();
        }

        private void OnLogged(LogType type, string message)
        {
            lock (Log)
            {
                Log.Add($"{type}: {message}");
            }
        }

        protected DiContainer Scene => Object.FindObjectOfType<SceneContext>().Container;
        protected IWindowsService Windows => Scene.Resolve<IWindowsService>();
        protected IPanelsService Panels => Scene.Resolve<IPanelsService>();
        protected GameLobbyWindow Lobby => Windows.Get<GameLobbyWindow>();

        protected void Boot()
        {
            BackendStandIn.EnsureStarted();
            GameHost.Start(AssetName.Scene.MainMenu);
            WaitUntil(() => Object.FindObjectOfType<SceneContext>() != null && Windows.IsCurrent<GameLobbyWindow>());
        }

        /// <summary>
        /// The welcome tutorial of a first launch, closed with its button (a press skips the typing, the next closes).
        /// </summary>
        protected void CloseWelcome()
        {
            WaitUntil(() => Panels.IsCurrent<TutorialPanel>());
            Click(Panels.Get<TutorialPanel>(), "_actionButton");
            Click(Panels.Get<TutorialPanel>(), "_actionButton");
            Frames(2);
        }

        /// <summary>
        /// Runs frames until the condition holds; backend calls answer on other threads in real time.
        /// </summary>
        protected static void WaitUntil(Func<bool> condition, double seconds = 15)
        {
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out");
                EngineLoop.RunFrame();
                Thread.Sleep(1);
            }
        }

        protected string[] States() => Log.ToArray().Where(line => line.Contains("Игра перешла в"))
            .Select(line => line.Substring(line.LastIndexOf(' ') + 1)).ToArray();

        protected static T Child<T>(Component root, string name) where T : Component =>
            root.GetComponentsInChildren<T>(true).First(c => c.name == name);

        protected static void Click(Component root, string button) => Child<Button>(root, button).onClick.Invoke();
    }
}
