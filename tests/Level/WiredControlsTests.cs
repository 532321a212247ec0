/*
 * Checks that the level HUD's controls do what they are wired to do. Each control is pressed the
 * way a player presses it: through its button's onClick, through a pointer click, or by changing a
 * toggle's or slider's value. Each test boots a fresh level, either the start scene through
 * StartLevel or the sandbox through StartSandbox. It closes the opening tutorials first, because
 * otherwise a tutorial panel stays the current one. The effects are then read from the battle, the
 * windows service, the character registry and the wave data.
 */
using LORNEREX.Runtime;
using LORNEREX.Runtime.Gameplay.Factories;
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.UI.HUD;
using LORNEREX.Runtime.UI.Windows;
using System.Linq;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.Level
{
    /// <summary>The level HUD's controls whose calls are written in the prefab's data, pressed as a player presses them.</summary>
    public class WiredControlsTests : LevelTest
    {
        /// <summary>
        /// Checks that the menu pauses the battle, that continue resumes it, and that exit leaves
        /// the level.
        /// </summary>
        [Fact]
        public void The_menu_button_pauses_the_battle_and_its_menu_continues_or_exits_to_the_main_menu()
        {
            StartLevel();
            CloseTutorials();

            // Click picks the button by its object name, including inactive ones, and invokes
            // onClick directly.
            Click(Hud, "MenuButton");
            Assert.True(Windows.IsCurrent<MenuWindow>());
            Assert.True(Battle.IsPause);
            Click(Windows.Get<MenuWindow>(), "_continueButton");
            Assert.False(Battle.IsPause);

            Click(Hud, "MenuButton");
            Click(Windows.Get<MenuWindow>(), "_exitButton");
            // Exiting must make MainMenu the active scene within 10 game seconds, which is 600
            // frames.
            Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", 10));
        }
    
        [Fact]
        public void The_remove_units_button_clears_the_players_units()
        {
            StartLevel();
            CloseTutorials();
            BuyUnit(new Vector2Int(7, 2));
            Assert.NotNull(UnitAt(new Vector2Int(7, 2)));

            // The registry is read two frames after the click, once the removal has taken effect.
            Click(Hud, "RemoveUnitsButton");
            Frames(2);
            Assert.Empty(Characters.Registry.AllPlayerUnit);
        }

        [Fact]
        public void The_ability_button_fires_the_selected_units_ability_in_defence()
        {
            StartLevel();
            CloseTutorials();
            BuyUnit(new Vector2Int(7, 2));
            // The wave is started before the ability is checked, because the ability button is
            // meant to work during defence.
            StartWave();
            CloseTutorials();
            // The tap picks the unit up and puts it back on its own cell, which makes it the
            // selected unit.
            Tap(new Vector2Int(7, 2));
            var unit = UnitAt(new Vector2Int(7, 2));
            Assert.True(unit.Ability.IsAvailable);

            Control<UseUnitAbilityButton>().GetComponent<Button>().OnPointerClick(null);
            // The ability is already spent right after the click, with no frame run in between.
            Assert.False(unit.Ability.IsAvailable);
        }

        /// <summary>
        /// Drives the sandbox switch, enemy shop and settings panel entirely through their UI
        /// components rather than their methods.
        /// </summary>
        [Fact]
        public void The_sandbox_switch_shows_the_enemy_shop_whose_settings_tune_and_delete_a_placed_enemy()
        {
            StartSandbox();
            var shop = Control<EnemyUnitBuyPanel>();
            var settings = Control<PolygonEnemySettingsPanel>();
            Assert.False(shop.gameObject.activeSelf);

            // The switch is pressed through its named button, unlike SandboxTests, which calls
            // Switch directly.
            Click(Control<UnitMagazineSwitch>(), "SwitchButton");
            Assert.True(shop.gameObject.activeSelf && settings.gameObject.activeSelf);
            Assert.False(Control<UnitBuyPanel>().gameObject.activeSelf);
            // Without the inactive flag, only the buttons the shop currently shows are checked for
            // a non-empty label.
            Assert.All(shop.GetComponentsInChildren<BuyEnemyUnitButton>(), b => Assert.NotEmpty(b.GetComponentInChildren<TMP_Text>().text));
            DragFrom(shop.GetComponentsInChildren<BuyEnemyUnitButton>()[0], new Vector2Int(7, 13));

            var subWave = Scene.Resolve<IWaveController>().WaveInfo.SubWaveList[0];
            settings.GetComponentInChildren<TumblerToggle>().isOn = true;
            // The slider is set to a whole value of 7, so the sub-wave's delay reads back as
            // exactly 7.
            settings.GetComponentsInChildren<Slider>().Single(s => s.name == "_spawnDelaySlider").value = 7;
            Assert.Equal((true, 7), (subWave.IsInfinite, subWave.TimeToNextSubWave));

            Click(settings, "DeleteButton");
            Assert.Empty(subWave.CharactersList);

            var toggles = shop.GetComponentsInChildren<Toggle>();
            // Turning on the HunterEnemies filter leaves it as the only active toggle and puts a
            // BeetleHunter on the first buy button.
            toggles.Single(t => t.name == "HunterEnemies").isOn = true;
            Assert.Equal(new[] { "HunterEnemies" }, toggles.Where(t => t.isOn).Select(t => t.name));
            Assert.Equal(EnemyName.BeetleHunter, shop.GetComponentsInChildren<BuyEnemyUnitButton>()[0].UnitConfig.Name);
        }

        [Fact]
        public void A_unit_bought_in_the_sandbox_stands_on_its_cell_for_its_price()
        {
            StartSandbox();
            // The honey is read before the purchase, so the check is that exactly the unit's price
            // is taken.
            uint honey = Honey;
            BuyUnit(new Vector2Int(7, 2));
            Assert.NotNull(UnitAt(new Vector2Int(7, 2)));
            Assert.Equal(honey - Control<BuyUnitButton>().UnitConfig.Price, Honey);
        }
    }
}
