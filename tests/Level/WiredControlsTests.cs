using LORNEREX.Runtime;
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.UI.HUD;
using LORNEREX.Runtime.UI.Windows;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.Level
{
    /// <summary>The level HUD's controls whose calls are written in the prefab's data, pressed as a player presses them.</summary>
    public class WiredControlsTests : LevelTest
    {
        [Fact]
        public void The_menu_button_pauses_the_battle_and_its_menu_continues_or_exits_to_the_main_menu()
        {
            StartLevel();
            CloseTutorials();

            Click(Hud, "MenuButton");
            Assert.True(Windows.IsCurrent<MenuWindow>());
            Assert.True(Battle.IsPause);
            Click(Windows.Get<MenuWindow>(), "_continueButton");
            Assert.False(Battle.IsPause);

            Click(Hud, "MenuButton");
            Click(Windows.Get<MenuWindow>(), "_exitButton");
            Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", 10));
        }
    
        [Fact]
        public void A_unit_bought_in_the_sandbox_stands_on_its_cell_for_its_price()
        {
            StartSandbox();
            Control<UnitMagazineSwitch>().Switch();
            DragFrom(Control<EnemyUnitBuyPanel>().GetComponentsInChildren<BuyEnemyUnitButton>(true)[0], new Vector2Int(7, 13));
            Control<UnitMagazineSwitch>().Switch();
            uint honey = Honey;
            BuyUnit(new Vector2Int(7, 2));
            Assert.NotNull(UnitAt(new Vector2Int(7, 2)));
            Assert.Equal(honey - Control<BuyUnitButton>().UnitConfig.Price, Honey);
        }
    }
}
