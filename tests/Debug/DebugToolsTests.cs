/*
 * Drives the debug overlay in the lobby and in a level through the LevelTest helpers, pressing its
 * buttons by their drawn text and checking the game state each press changes. The first test
 * covers the menu overlay's panel buttons, the console it opens, unlocking every level and loading
 * one. The second covers the level overlay's panel set and the cheats for honey, waves and the end
 * of the battle.
 */
using System.Linq;
using Game.Tests.Level;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle;
using LORNEREX.Runtime.Gameplay.Saves;
using LORNEREX.Runtime.Infrastructure.AssetManagement;
using LORNEREX.Runtime.UI.Windows;
using LORNEREX.Runtime.UI.Windows.MainMenu;
using UnityEngine;
using Xunit;

namespace Game.Tests.DebugTools
{
    public class DebugToolsTests : LevelTest
    {
        [Fact]
        public void The_menu_overlay_lists_its_panels_and_levels_unlocks_every_level_and_loads_one()
        {
            var log = new System.Collections.Generic.List<string>();
            // Every message logged while the lobby boots is collected under a lock, so the
            // console's opening line can be searched for afterwards.
            System.Action<LogType, string> logged = (_, message) => { lock (log) log.Add(message); };
            UnityEngine.Debug.Logged += logged;
            BootToLobby();
            // Gives the overlay up to the limit of 5 to draw its Panels button before the log
            // handler is removed.
            WaitUntil(() => GUILayout.DrawnButtons.Contains("Panels"), 5);
            UnityEngine.Debug.Logged -= logged;
            Assert.Contains(log, message => message.Contains("[LunarConsole] Debug console opened"));
            Assert.NotNull(LunarConsolePlugin.LunarConsole.instance);
            foreach (var name in new[] { "Panels", "Levels", "Rating", "Achievement", "SaveData", "Server", "Notification", "Tutorial" })
            {
                Assert.Contains(name, GUILayout.DrawnButtons);
            }

            var saves = Object.FindObjectOfType<Zenject.SceneContext>().Container.Resolve<SavesService>();
            Press("Levels");
            Press("Unlock all levels");
            // Unlock all levels must set every entry of UnlockedLevels, checked on the live save
            // rather than on disk.
            Assert.All(saves.PlayerInfo.UnlockedLevels, Assert.True);

            Press("Load");
            WaitForBattle();
            // Load is expected to start level 0, which the wave controller reports once the battle
            // is up.
            Assert.Equal(0, Scene.Resolve<IWaveController>().Level);
        }

        [Fact]
        public void The_level_overlay_lists_its_panels_and_the_cheats_change_honey_and_waves_and_end_the_battle()
        {
            StartLevel();
            CloseTutorials();
            foreach (var name in new[] { "Cheats", "GraphEditor", "Rating", "WaveStats", "Tutorial" })
            {
                Assert.Contains(name, GUILayout.DrawnButtons);
            }
            // Levels belongs to the menu overlay only, so a level must not draw it.
            Assert.DoesNotContain("Levels", GUILayout.DrawnButtons);

            Press("Cheats");
            uint honey = Honey;
            Press("+100");
            Assert.Equal(honey + 100, Honey);
            Press("-1000");
            // Honey is a uint; the test expects the -1000 press to leave the balance at honey +
            // 100 rather than subtract from it.
            Assert.Equal(honey + 100, Honey);

            int wave = Scene.Resolve<IWaveController>().Wave;
            Press("Next wave");
            Assert.Equal(wave + 1, Scene.Resolve<IWaveController>().Wave);

            // In a wave, a loss pressed while a win waits out its delay replaces it.
            bool lost = false;
            // The handler records a loss, which the result window alone can't tell apart from a
            // win.
            Battle.GameLose += () => lost = true;
            StartWave();
            CloseTutorials();
            Press("Win");
            Press("Lose");
            // Tutorials are closed on each step of the wait while the battle ends; the result
            // window must become current within the limit of 10.
            Assert.True(RunUntil(() => { CloseTutorials(); return Windows.IsCurrent<GameResultWindow>(); }, 10));
            Assert.True(lost);
        }
    }
}
