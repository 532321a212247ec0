/*
 * Plays a level through its real scene and HUD to check the level's rules: spending honey,
 * upgrades, infinite waves after the last one, the previous-wave replay and a base lost mid-wave.
 * Each test starts a level and closes tutorials. It then acts through helpers such as BuyUnit,
 * Tap, Click and Press, advances time with Frames, PlayWave and RunUntil, and reads state back
 * from the wave controller, the character registry, Honey and the HUD.
 */
using System.IO;
using System.Reflection;
using CleverCrow.Fluid.BTs.Trees;
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle;
using LORNEREX.Runtime.StateMachine.Data;
using LORNEREX.Runtime.StateMachine.FsmConvertor;
using LORNEREX.Runtime.UI.HUD;
using LORNEREX.Runtime.UI.Windows;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Level
{
    /// <summary>
    /// The rules the level's jobs rest on: honey, upgrades, infinite waves, the previous-wave replay, losing mid-wave.
    /// </summary>
    public class LevelRulesTests : LevelTest
    {
        /// <summary>
        /// The grid cell several tests place their first unit on.
        /// </summary>
        private static readonly Vector2Int Cell = new Vector2Int(7, 2);

        /// <summary>
        /// Resolved from the current Scene on each access.
        /// </summary>
        private IWaveController Waves => Scene.Resolve<IWaveController>();

        [Fact]
        public void Honey_never_goes_below_zero_a_unit_or_upgrade_it_cannot_pay_is_refused()
        {
            StartLevel();
            CloseTutorials();
            int x = 2;
            // Buys units along row 2 from column 2 for as long as Honey covers the BuyUnitButton
            // price, so the honey left is below one unit's price.
            while (Honey >= Control<BuyUnitButton>().UnitConfig.Price)
                BuyUnit(new Vector2Int(x++, 2));
            uint left = Honey;

            // One more purchase must place nothing. Upgrading the unit at (2,2) must leave it at
            // level 1 with Honey unchanged, because the remainder is below its UpgradePrice.
            BuyUnit(new Vector2Int(x, 2));
            Assert.Null(UnitAt(new Vector2Int(x, 2)));
            Tap(new Vector2Int(2, 2));
            Click(Hud.GetComponentInChildren<SelectionUnitPanel>(true), "_upgradeButton");
            Frames(2);

            Assert.Equal(1u, UnitAt(new Vector2Int(2, 2)).Config.Level);
            Assert.Equal(left, Honey);
            Assert.True(left < UnitAt(new Vector2Int(2, 2)).Config.UpgradePrice);
        }

        [Fact]
        public void An_upgraded_unit_keeps_the_players_own_behaviour()
        {
            StartLevel();
            CloseTutorials();
            BuyUnit(Cell);
            string graphml = File.ReadAllText(Path.Combine(Resources.RootDirectory, "Data/Levels/Behaviours/Autoborder.graphml"));
            HsmData own = Scene.Resolve<IXmlToHsmDataConvertor>().Convert(graphml);
            // Gives the unit a behaviour converted from a graphml file, marked non-default with
            // its save path. The level-2 unit must carry the same HsmData instance, flag and path.
            UnitAt(Cell).Robot.SetHsm(own, false, "own.graphml");

            Tap(Cell);
            Click(Hud.GetComponentInChildren<SelectionUnitPanel>(true), "_upgradeButton");
            Frames(2);

            PlayerUnit upgraded = UnitAt(Cell);
            Assert.Equal(2u, upgraded.Config.Level);
            Assert.Same(own, upgraded.Robot.Hsm);
            Assert.False(upgraded.Robot.HsmIsDefault);
            Assert.Equal("own.graphml", upgraded.Robot.SavePath);
        }

        [Fact]
        public void After_the_last_wave_an_infinite_wave_repeats_stronger_and_never_wins()
        {
            StartFromLobby(BearID.Constructor, 1);
            CloseTutorials();
            BuyUnit(Cell);
            Press("Cheats");
            // Skips waves with the cheat panel so that the last regular wave and the first
            // infinite one are played next. The GameWin handler must never fire.
            for (int i = Waves.Wave; i < Waves.TotalWaves - 2; i++) Press("Next wave");
            bool won = false;
            Battle.GameWin += () => won = true;

            Assert.True(PlayWave());
            Assert.True(Waves.IsInfinite);
            Assert.True(PlayWave());
            Assert.Equal((Waves.TotalWaves - 1, 1), (Waves.Wave, Waves.InfiniteWave));

            // The second infinite round spawns one enemy with MaxHP 9. Once defence ends,
            // InfiniteWave reads 2 while Wave stays at TotalWaves - 1.
            StartWave();
            Assert.True(RunUntil(() => Characters.Registry.AllEnemies.Count == 1, 5));
            Assert.Equal(9f, Characters.Registry.AllEnemies[0].Health.MaxHP);
            Assert.True(RunUntil(() => { CloseTutorials(); return !Battle.IsDefence; }, 60));
            Assert.Equal((Waves.TotalWaves - 1, 2), (Waves.Wave, Waves.InfiniteWave));
            Assert.False(won);
        }

        [Fact]
        public void The_previous_wave_button_restores_the_save_from_before_the_wave()
        {
            StartLevel();
            CloseTutorials();
            BuyUnit(Cell);
            // Honey is recorded after buying and before the wave. The replay must restore this
            // amount and the unit bought then, drop the unit bought after the wave, and set Wave
            // back to 0.
            uint honeyBeforeWave = Honey;
            Assert.True(PlayWave());
            var other = new Vector2Int(5, 1);
            BuyUnit(other);

            var previousWave = Hud.GetComponentsInChildren<Button>(true);
            Button button = System.Array.Find(previousWave, b => b.name == "_previousWaveButton");
            Assert.True(button.interactable);
            button.onClick.Invoke();
            Frames(5);

            Assert.Equal(0, Waves.Wave);
            Assert.Equal(honeyBeforeWave, Honey);
            Assert.NotNull(UnitAt(Cell));
            Assert.Null(UnitAt(other));
        }

        [Fact]
        public void An_enemy_that_walks_into_the_base_stops_deciding_once_it_is_dead()
        {
            StartLevel();
            CloseTutorials();
            StartWave();
            Assert.True(RunUntil(() => { CloseTutorials(); return Characters.Registry.AllEnemies.Count > 0; }, 10));
            var enemy = Characters.Registry.AllEnemies[0];
            // Reads the AI's Tree field by reflection, public or not, to count behaviour-tree
            // ticks.
            var tree = (BehaviorTree)enemy.AI.GetType().GetField("Tree", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(enemy.AI);
            Assert.True(RunUntil(() => { CloseTutorials(); return enemy.Death.IsDead; }, 60));

            // Over a further second of frames, the dead enemy must still exist and its tree's
            // TickCount must not grow.
            int decisions = tree.TickCount;
            RunUntil(() => false, 1);
            Assert.True(enemy != null, "the dead enemy is still on its way into the base");
            Assert.Equal(decisions, tree.TickCount);
        }

        [Fact]
        public void A_base_destroyed_mid_wave_clears_the_wave_unpaid_and_its_replay_starts_the_wave_again()
        {
            StartLevel();
            CloseTutorials();
            Assert.True(PlayWave());
            var playerBase = Scene.Resolve<PlayerBase>();
            int healthBeforeWave = playerBase.BaseHealth;
            uint honey = Honey;

            // When the base falls, the enemy dealing the blow is still listed; any other is one the wave had left.
            int listed = 0;
            // Earlier damage events leave listed unchanged, so it ends with the count at the
            // moment of destruction.
            playerBase.OnBaseDamaged += () => listed = playerBase.IsBaseDestroyed ? Characters.Registry.AllEnemies.Count : listed;

            StartWave();
            Assert.True(RunUntil(() => { CloseTutorials(); return playerBase.IsBaseDestroyed; }, 60));
            Assert.True(listed > 1, "enemies of the wave were still on their way");
            // The lost wave clears every enemy, pays no honey and leaves Wave at 1.
            Assert.True(RunUntil(() => { CloseTutorials(); return Windows.IsCurrent<GameResultWindow>(); }, 10));
            Assert.Empty(Characters.Registry.AllEnemies);
            Assert.Equal(honey, Honey);
            Assert.Equal(1, Waves.Wave);

            // Replaying from the result window restores the base health from before the wave and
            // returns to the build phase on wave 1.
            Click(Windows.Get<GameResultWindow>(), "_buttonPreviousWave");
            Frames(5);
            Assert.Equal(healthBeforeWave, playerBase.BaseHealth);
            Assert.False(Battle.IsDefence);
            Assert.Equal(1, Waves.Wave);
        }
    }
}
