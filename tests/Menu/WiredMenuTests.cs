/*
 * Drives the main menu the way a player would, through the MenuTest helpers. Each test starts at
 * the lobby, clicks named child controls of the lobby and its windows, and then checks one of
 * three things: which window is current, which bear the profile records, or which documentation
 * pages are active.
 */
using System.Linq;
using LORNEREX.Runtime.Meta;
using LORNEREX.Runtime.UI.Onboarding;
using LORNEREX.Runtime.UI.Windows;
using LORNEREX.Runtime.UI.Windows.MainMenu;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests.Menu
{
    /// <summary>The menu's controls and pages set up in the windows' data, used as a player uses them.</summary>
    public class WiredMenuTests : MenuTest
    {
        /// <summary>
        /// xUnit builds a new instance for every fact, so this runs before each test. Every test
        /// therefore starts at the lobby with the welcome screen already closed.
        /// </summary>
        public WiredMenuTests()
        {
            Boot();
            CloseWelcome();
        }

        [Fact]
        public void The_EGE_window_goes_back_to_the_lobby()
        {
            Click(Lobby, "_egeButton");
            Assert.True(Windows.IsCurrent<EGEWindow>());

            Click(Windows.Get<EGEWindow>(), "BackButton");
            Assert.True(Windows.IsCurrent<GameLobbyWindow>());
        }

        [Fact]
        public void One_tap_on_another_bear_picks_it_and_leaves_only_it_selected()
        {
            var bears = Lobby.GetComponentsInChildren<ButtonBearSelect>();
            // The test takes the first bear whose toggle is off, so the tap really changes the
            // selection. First throws if every bear is already on.
            var other = bears.First(b => !b.Toggle.isOn);

            // The tap goes through the toggle's own pointer-click handling, as a real tap does,
            // rather than setting isOn directly.
            other.Toggle.OnPointerClick(new PointerEventData(EventSystem.current));

            Assert.Equal(other.Type, Scene.Resolve<IBearService>().ProfileBear);
            Assert.Equal(new[] { other }, bears.Where(b => b.Toggle.isOn));
        }

        [Fact]
        public void Documentation_shows_the_home_page_then_one_volume_at_a_time()
        {
            Click(Lobby, "_documentationButton");
            var documentation = Windows.Get<DocumentationWindow>();
            // Shown returns, in this fixed order, the pages whose own activeSelf is true. The
            // expected arrays below follow the same order.
            string[] Shown() => new[] { "_homePage", "_infoPage", "_interfaceVolume", "_dronesVolume", "_enemiesVolume", "_basicsVolume",
                "_improvementVolume", "_advancedLevelsVolume" }.Where(page => Child<Transform>(documentation, page).gameObject.activeSelf).ToArray();
            Assert.Equal(new[] { "_homePage" }, Shown());

            // Two volume buttons are clicked in a row. Only the last volume stays shown, alongside
            // the info page.
            Click(documentation, "_dronesButton");
            Click(documentation, "_enemiesButton");
            Assert.Equal(new[] { "_infoPage", "_enemiesVolume" }, Shown());
        }
    }
}
