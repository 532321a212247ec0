/*
 * Checks that the level HUD's debug panel adds 100 honey and that its -100 button brings the
 * balance back to where it started.
 */
using Game.Tests.Level;
using LORNEREX.Runtime.UI.HUD;
using Xunit;

namespace Game.Tests.DebugTools
{
    public class GameplayHUDDebugPanelTests : LevelTest
    {
        [Fact]
        public void The_level_HUD_debug_panel_adds_and_spends_honey()
        {
            StartLevel();
            CloseTutorials();
            var panel = Control<GameplayHUDDebugPanel>();
            uint honey = Honey;
            Click(panel, "+100");
            Assert.Equal(honey + 100, Honey);
            Click(panel, "-100");
            Assert.Equal(honey, Honey);
        }
    }
}
