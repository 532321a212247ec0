using System.Linq;
using BRAMENEX.DebugSystem;
using BRAMENEX.WindowsService;
using CR.DataService;
using Game.Tests.Level;
using LORNEREX.Runtime;
using LORNEREX.Runtime.BehaviourEditor;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Player;
using LORNEREX.Runtime.Gameplay.Saves;
using LORNEREX.Runtime.Gameplay.Services;
using LORNEREX.Runtime.Infrastructure.AssetManagement;
using LORNEREX.Runtime.Infrastructure.BackendServer;
using LORNEREX.Runtime.Infrastructure.BackendServer.Interfaces;
using LORNEREX.Runtime.Statistics;
using Newtonsoft.Json.Linq;
using RuntimeNodeEditor;
using UnityEngine;
using Zenject;
using Xunit;

namespace Game.Tests.DebugTools
{
    /// <summary>The overlay panels' actions, pressed as a tester presses them, and what they change in the game.</summary>
    public class DebugPanelsTests : LevelTest
    {
        private static DiContainer Context => Object.FindObjectOfType<SceneContext>().Container;

        private static IDebugPanel Panel(string name) => Context.ResolveAll<IDebugPanel>().Single(p => p.Name == name);

        /// <summary>Clicks the panel's button (or toggle) with this text in a GUI pass of the panel.</summary>
        private static void Press(IDebugPanel panel, string label)
        {
            GUILayout.QueueClick(label);
            panel.Draw();
        }

        /// <summary>Draws the panel once more and gives what it drew.</summary>
        private static System.Collections.Generic.List<(string Kind, string Text)> Drawn(IDebugPanel panel)
        {
            GUILayout.Drawn.Clear();
            panel.Draw();
            return GUILayout.Drawn.ToList();
        }

        /// <summary>What the saves on disk hold under the key, read by a fresh data service.</summary>
        private static T Written<T>(string key)
        {
            var fresh = new DataService(Context.Resolve<IDataEncoder>(), Context.Resolve<IEncryptionService>(), null);
            Assert.True(fresh.TryGet(key, out T value));
            return value;
        }

        [Fact]
        public void Menu_panels_save_send_activity_mark_the_notification_and_unlock_achievements()
        {
            BootToLobby();
            var saves = Context.Resolve<SavesService>();

            // SaveData: Save writes the player's save, Forget last level writes -1, the resets drop the run or everything.
            var saveData = Panel("SaveData");
            Assert.False(Written<PlayerInfo>(SaveKeys.PlayerSaveNameKey).UnlockedLevels[1]);
            saves.PlayerInfo.UnlockedLevels[1] = true;
            saves.PlayerInfo.LastLevelNumber = 1;
            Press(saveData, "Save");
            PlayerInfo written = Written<PlayerInfo>(SaveKeys.PlayerSaveNameKey);
            Assert.True(written.UnlockedLevels[1]);
            Assert.Equal(1, written.LastLevelNumber);
            Press(saveData, "Forget last level");
            Assert.Equal(-1, saves.PlayerInfo.LastLevelNumber);
            Assert.Equal(-1, Written<PlayerInfo>(SaveKeys.PlayerSaveNameKey).LastLevelNumber);
            PlayerInfo before = saves.PlayerInfo;
            Press(saveData, "Reset run");
            Assert.NotSame(before, saves.PlayerInfo);
            Assert.True(Written<PlayerInfo>(SaveKeys.PlayerSaveNameKey).UnlockedLevels[1]);
            Press(saveData, "Reset progress");
            Assert.False(saves.PlayerInfo.UnlockedLevels[1]);
            Assert.False(Written<PlayerInfo>(SaveKeys.PlayerSaveNameKey).UnlockedLevels[1]);
            Press(saveData, "Save JSON " + FlagHelper.GetFlag(false));
            Assert.Contains(Drawn(saveData), d => d.Kind == "TextArea" && d.Text.Contains("\"UnlockedLevels\""));

            // Server: stored activity is sent to the backend, or deleted and never sent.
            var server = Panel("Server");
            var requests = Context.Resolve<IBackendRequestsWrapper>();
            string token = Context.Resolve<IBackendAuthorizationController>().UserData.Token;
            requests.StoreActivityData("debug.deleted");
            Press(server, "Delete stored activity");
            requests.StoreActivityData("debug.sent");
            Press(server, "Send stored activity");
            Assert.True(WaitUntil(() => Drawn(server).Contains(("TextArea", "Send stored activity: Sent"))));
            var sent = JArray.Parse(SentActivities(token)).Select(a => (string)a["context_id"]).ToList();
            Assert.Contains("debug.sent", sent);
            Assert.DoesNotContain("debug.deleted", sent);

            // Achievement: a click unlocks the achievement and saves it, a second click locks it again.
            var achievements = Context.Resolve<IAchievementService>();
            var achievementPanel = Panel("Achievement");
            var id = achievements.AllAchievements.Keys.First(a => !achievements.IsUnlocked(a));
            Press(achievementPanel, id.ToString());
            Assert.True(achievements.IsUnlocked(id));
            Assert.True(Written<AchievementsData>(SaveKeys.AchievementsDataNameKey).AchievementsInfo[id].IsUnlocked);
            Press(achievementPanel, id.ToString());
            Assert.False(achievements.IsUnlocked(id));
            Assert.False(Written<AchievementsData>(SaveKeys.AchievementsDataNameKey).AchievementsInfo[id].IsUnlocked);

            // Rating: the level list opens and picks the level the score actions are for.
            var rating = Panel("Rating");
            Press(rating, "Select");
            string second = Drawn(rating).Single(d => d.Kind == "Button" && d.Text.StartsWith("#1 ")).Text;
            Press(rating, second);
            Assert.Contains(("Label", "Level: 1"), Drawn(rating));

            // Notification: the pending flag is set and cleared in the save, and the pop-up opens on demand.
            var notification = Panel("Notification");
            Press(notification, "Request on next menu");
            Assert.True(Written<AchievementsData>(SaveKeys.AchievementsDataNameKey).ShouldShowEngagementNotification);
            Press(notification, "Mark as shown");
            Assert.False(achievements.ShouldShowEngagementNotification);
            Assert.False(Written<AchievementsData>(SaveKeys.AchievementsDataNameKey).ShouldShowEngagementNotification);
            Press(notification, "Show engagement notification");
            Frames(2);
            Assert.True(Context.Resolve<IPanelsService>().IsCurrent<PanelEngagementPopUp>());
        }

        [Fact]
        public void Level_panels_show_the_played_waves_stats_and_switch_the_editors_screens_and_drawer()
        {
            StartLevel();
            CloseTutorials();

            // WaveStats: the history view waits for a wave, then lists the played one.
            var waveStats = Panel("WaveStats");
            Press(waveStats, "Show last wave stats");
            Assert.Contains(("Label", "No history entries. Waiting for wave completions"), Drawn(waveStats));
            Assert.True(PlayWave());
            Assert.Single(Scene.Resolve<IWaveStatistics>().History);
            Assert.Contains(("Label", "Wave: 0/0"), Drawn(waveStats));
            Press(waveStats, "Unit stats");
            Assert.Contains(("Label", "program"), Drawn(waveStats));

            // GraphEditor: the toggle switches the connection screens, the buttons pick the line drawer.
            var graphEditor = Panel("GraphEditor");
            var screens = Scene.Resolve<IDebugConnectionScreenBuilder>();
            Assert.True(screens.IsScreensEnabled);
            Press(graphEditor, "Connection screens");
            Assert.False(screens.IsScreensEnabled);
            Press(graphEditor, "Connection screens");
            Assert.True(screens.IsScreensEnabled);
            try
            {
                Press(graphEditor, Drawers.Straight.ToString());
                Assert.Equal(Drawers.Straight, EditorDrawerSettings.CurrentDrawer);
            }
            finally
            {
                EditorDrawerSettings.CurrentDrawer = Drawers.Bezier;
            }
        }
    }
}
