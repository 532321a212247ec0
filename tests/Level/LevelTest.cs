using System;
using System.Linq;
using Host;
using LORNEREX.Runtime.Gameplay.Factories;
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle;
using LORNEREX.Runtime.Gameplay.Saves;
using LORNEREX.Runtime.Infrastructure.AssetManagement;
using LORNEREX.Runtime.UI.HUD;
using LORNEREX.Runtime.UI.Windows.MainMenu;
using LORNEREX.Runtime.UI.Services;
using UnityEngine;
using UnityEngine.EventSystems;
using BRAMENEX.WindowsService;
using Zenject;

namespace Game.Tests.Level
{
    /// <summary>
    /// A level started as the program starts it (the start's own level scene, booted through the game's
    /// states into the game loop), with the HUD's controls driven as a player drives them.
    /// </summary>
    public abstract class LevelTest : GameTest
    {
        /// <summary>
        /// The game's async void handlers (match results are sent from one) run as on Unity's main thread: not
        /// awaited by the test framework, and an exception they end with is logged. Set on the test's own thread.
        /// </summary>
        private static void UseMainThreadContext() => System.Threading.SynchronizationContext.SetSynchronizationContext(new LoggingContext());

        private sealed class LoggingContext : System.Threading.SynchronizationContext
        {
            public override void Post(System.Threading.SendOrPostCallback callback, object state)
            {
                try { callback(state); }
                catch (Exception exception) { Debug.LogException(exception); }
            }
        }

        protected DiContainer Scene { get; private set; }
        protected IBattle Battle => Scene.Resolve<IBattle>();
        protected SavesService Saves => Scene.Resolve<SavesService>();
        protected GameplayHUD Hud => Scene.Resolve<IUIFactory>().Registry.GameplayHUD;
        protected LevelGrid Grid => Scene.Resolve<LevelGrid>();
        protected ICharacterFactory Characters => Scene.Resolve<ICharacterFactory>();
        protected uint Honey => Saves.GameInfo.Honey.Amount;

        /// <summary>Boots the start scene (the level) and runs frames until the battle is set up.</summary>
        protected void StartLevel()
        {
            BackendStandIn.EnsureStarted();
            GameHost.Start(AssetName.Scene.StartLevel);
            WaitForBattle();
        }

        /// <summary>Boots to the main menu, picks the bear in the lobby and presses the lobby's button of the level.</summary>
        protected void StartFromLobby(BearID bear, int level)
        {
            var lobby = BootToLobby();
            Frames(2); // as a player sees the lobby: its welcome tutorial opens a frame after it (else on a panel the level load destroyed)
            lobby.GetComponentsInChildren<ButtonBearSelect>(true).Single(b => b.Type == bear).Toggle.isOn = true;
            lobby.GetComponentsInChildren<LevelButton>(true)[level].Button.onClick.Invoke();
            WaitForBattle();
        }

        /// <summary>Boots to the main menu and runs frames until the app is initialised and the lobby is open.</summary>
        protected static GameLobbyWindow BootToLobby()
        {
            BackendStandIn.EnsureStarted();
            GameHost.Start(AssetName.Scene.MainMenu);
            GameLobbyWindow lobby = null;
            WaitUntil(() => (lobby = UnityEngine.Object.FindObjectOfType<GameLobbyWindow>()) != null
                            && UnityEngine.Object.FindObjectOfType<SceneContext>().Container.Resolve<IWindowsService>().IsCurrent<GameLobbyWindow>());
            return lobby;
        }

        /// <summary>Unlocks every level from the menu's debug overlay and presses the lobby's sandbox button.</summary>
        protected void StartSandbox()
        {
            var lobby = BootToLobby();
            Press("Levels");
            Press("Unlock all levels");
            lobby.GetComponentsInChildren<LevelButton>(true).Single(b => b.name == "Polygon").Button.onClick.Invoke();
            WaitForBattle();
            CloseTutorials();
        }

        /// <summary>Presses the HUD's enemy button, drags the preview over the cell and releases it there.</summary>
        protected void PlaceEnemy(int button, Vector2Int cell)
        {
            DragFrom(Control<EnemyUnitBuyPanel>().GetComponentsInChildren<BuyEnemyUnitButton>(true)[button], cell);
        }

        /// <summary>Runs frames until a level scene's battle has been set up (after a boot or a scene load).</summary>
        protected void WaitForBattle()
        {
            UseMainThreadContext();
            bool ready = false;
            IBattle battle = null;
            EngineLoop.RunUntil(() =>
            {
                var context = UnityEngine.Object.FindObjectsOfType<SceneContext>().LastOrDefault(c => c.IsRunning);
                var current = context != null && context.Container.HasBinding<IBattle>() ? context.Container.Resolve<IBattle>() : null;
                if (current != null && current != battle)
                {
                    battle = current;
                    Scene = context.Container;
                    battle.BattleSetupCompleted += () => ready = true;
                }
                return ready;
            }, 3000);
            if (!ready) throw new InvalidOperationException("The level's battle was not set up.");
            Frames(5);
        }

        protected T Control<T>() where T : Component => Hud.GetComponentsInChildren<T>(true).First();

        /// <summary>Presses the buy button, drags the unit over the cell and releases it there.</summary>
        protected void BuyUnit(Vector2Int cell) => DragFrom(Control<BuyUnitButton>(), cell);

        /// <summary>Presses the HUD button, drags what it picked up over the cell and releases it there.</summary>
        protected void DragFrom(Component button, Vector2Int cell)
        {
            ExecuteEvents.Execute(button.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerDownHandler);
            Input.PressMouseButton(0);
            Release(cell);
        }

        protected void Release(Vector2Int cell)
        {
            Input.SetMousePosition(Camera.main.WorldToScreenPoint(Grid.GetWorldPos(cell)));
            Frames(2);
            Input.ReleaseMouseButton(0);
            Frames(2);
        }

        protected PlayerUnit UnitAt(Vector2Int cell) => Grid.GetUnit<PlayerUnit>(cell);

        /// <summary>Presses and releases on the cell, as a player selects a unit (picking it up and putting it back).</summary>
        protected void Tap(Vector2Int cell)
        {
            Input.SetMousePosition(Camera.main.WorldToScreenPoint(Grid.GetWorldPos(cell)));
            Input.PressMouseButton(0);
            Release(cell);
        }

        protected void StartWave()
        {
            Control<StartWaveToggle>().GetComponentInChildren<UnityEngine.UI.Toggle>(true).isOn = true;
            Frames(2);
        }

        /// <summary>Closes the tutorial panels the level opens, as the player taps through them.</summary>
        protected void CloseTutorials()
        {
            var panels = Scene.Resolve<BRAMENEX.WindowsService.IPanelsService>();
            for (int i = 0; i < 20 && panels.IsCurrent<LORNEREX.Runtime.TutorialSystem.TutorialPanel>(); i++)
            {
                var panel = UnityEngine.Object.FindObjectsOfType<LORNEREX.Runtime.TutorialSystem.TutorialPanel>().First();
                panel.GetComponentsInChildren<UnityEngine.UI.Button>(true).First(b => b.name == "_actionButton").onClick.Invoke();
                Frames(2);
            }
        }

        /// <summary>Runs frames (60 a game second) until the condition holds; false when it never did.</summary>
        protected static bool RunUntil(Func<bool> condition, float seconds = 60) => EngineLoop.RunUntil(condition, (int)(seconds * 60));

        /// <summary>Runs frames until the condition holds, in real time: backend calls answer on other threads.</summary>
        protected static bool WaitUntil(Func<bool> condition, double seconds = 15)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!condition())
            {
                if (clock.Elapsed.TotalSeconds > seconds) return false;
                EngineLoop.RunFrame();
                System.Threading.Thread.Sleep(1);
            }
            return true;
        }

        /// <summary>Plays the current wave to its end (tutorials tapped through), true when the battle left defence.</summary>
        protected bool PlayWave()
        {
            StartWave();
            CloseTutorials();
            bool ended = RunUntil(() => { CloseTutorials(); return !Battle.IsDefence; }, 120);
            Frames(5);
            return ended;
        }

        /// <summary>Presses a debug overlay button (a panel's tab or one of its actions) in the next GUI pass.</summary>
        protected static void Press(string label)
        {
            GUILayout.QueueClick(label);
            Frames(1);
            Frames(1);
        }

        /// <summary>The activities the backend stand-in was sent by the user with this token, as JSON.</summary>
        protected static string SentActivities(string token)
        {
            using var client = new System.Net.Http.HttpClient();
            var request = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Get, $"http://127.0.0.1:{BackendStandIn.Port}/activities");
            request.Headers.TryAddWithoutValidation("Authorization", "Bearer " + token);
            return client.Send(request).Content.ReadAsStringAsync().Result;
        }

        protected static void Click(Component root, string button) =>
            root.GetComponentsInChildren<UnityEngine.UI.Button>(true).First(b => b.name == button).onClick.Invoke();

        protected IWindowsService Windows => Scene.Resolve<IWindowsService>();
    }
}
