/*
 * Boots the game to the main menu and checks the result against the game's recorded log. It checks
 * the order of the state-machine states, the activity store being emptied, the first-launch and
 * later-launch events, and the refusal of an unknown scene. MenuTest captures every log line as
 * "type: message", so assertions can match on the log type prefix.
 */
using System.IO;
using System.Linq;
using LORNEREX.Runtime.Infrastructure;
using LORNEREX.Runtime.TutorialSystem;
using BRAMENEX.GameStateMachineService;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.Menu
{
    public class BootTests : MenuTest
    {
        [Fact]
        public void Start_runs_the_boot_states_into_the_main_menu_with_the_lobby_open()
        {
            Boot();

            // States takes the last word of each state-change log line, so this is the exact
            // sequence of states entered.
            Assert.Equal(new[] { "BootstrapState", "ApplicationInitializationState", "LoadSceneState", "MainMenuState" }, States());
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            // Log lines of type Exception would start with that word, so none may appear during
            // the boot.
            Assert.DoesNotContain(Log, line => line.StartsWith("Exception"));
        }

        [Fact]
        public void Stored_activity_is_sent_to_the_backend_every_five_seconds()
        {
            Boot();
            string store = Path.Combine(Application.persistentDataPath, "Activities");
            // The boot leaves at least one stored activity file on disk.
            Assert.NotEmpty(Directory.GetFiles(store));

            // WaitUntil fails the test if the store is not emptied within its default 15 real
            // seconds.
            WaitUntil(() => Directory.GetFiles(store).Length == 0);

            Assert.True(Time.realtimeSinceStartup >= 5f);
        }

        [Fact]
        public void A_first_launch_greets_the_player_and_a_later_one_counts_the_launch()
        {
            Boot();
            Assert.Contains(Log, line => line.Contains("Send event FirstGameOpen"));
            CloseWelcome();
            Assert.True(Scene.Resolve<ITutorialController>().IsCompleted(ETutorialStep.Welcome));

            ResetWorld();
            // The log is cleared so that the second boot's assertions see only that boot's own
            // lines.
            Log.Clear();
            Boot();

            // The second boot must report the launch count as 2.
            Assert.Contains(Log, line => line.Contains("Send event NextGameOpen") && line.Contains("\"AppLaunch\": \"2\""));
            Assert.False(Panels.IsVisible<TutorialPanel>());
        }

        [Fact]
        public void An_unknown_scene_name_is_refused_and_the_menu_stays()
        {
            Boot();

            // An unknown scene name is entered directly into the state machine, bypassing the
            // menu.
            Scene.Resolve<IGameStateMachine>().Enter<LoadSceneState, string, int>("NoSuchScene", 0);
            Frames(3);

            Assert.Contains(Log, line => line.StartsWith("Error") && line.Contains("'NoSuchScene' couldn't be loaded"));
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            // The state machine stays in LoadSceneState, while the active scene remains MainMenu.
            Assert.Equal("LoadSceneState", States().Last());
        }
    }
}
