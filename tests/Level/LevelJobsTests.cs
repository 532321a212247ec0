/*
 * Plays a level's basic jobs from the start, each test setting up its own level through the
 * LevelTest helpers. The tests cover a new game from the lobby, buying, upgrading and selling a
 * unit, a wave's enemies and reward, game speed and pause, the bear's abilities, winning with a
 * replay, and losing with the exit back to the main menu. State is read from the scene's container
 * (the base, the wave controller and reward, statistics, achievements) and from the HUD and
 * windows, with honey checked before and after each step.
 */
using System.Linq;
using LORNEREX.Runtime.BehaviourEditor;
using LORNEREX.Runtime.Core.CodeBase.Runtime.UI.Windows;
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.RatingSystem;
using LORNEREX.Runtime.Gameplay.Services;
using LORNEREX.Runtime.Infrastructure.AssetManagement;
using LORNEREX.Runtime.Infrastructure.BackendServer.Interfaces;
using LORNEREX.Runtime.Statistics;
using LORNEREX.Runtime.StateMachine.Factory;
using LORNEREX.Runtime.UI.HUD;
using LORNEREX.Runtime.UI.Windows;
using LORNEREX.Runtime.UI.Windows.MainMenu;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Zenject;

namespace Game.Tests.Level
{
    /// <summary>
    /// The level's jobs, each from the start: placement, defence, speed and pause, the bear, winning and losing.
    /// </summary>
    public class LevelJobsTests : LevelTest
    {
        private static readonly Vector2Int Cell = new Vector2Int(7, 2);

        [Fact]
        public void The_lobby_level_button_runs_that_level_from_a_new_game()
        {
            // A new game from the lobby's first level button starts level 0 of the start scene
            // with 120 honey and a base health of 10.
            StartFromLobby(BearID.Constructor, 0);

            Assert.Equal(AssetName.Scene.StartLevel, SceneManager.GetActiveScene().name);
            Assert.Equal(0, Battle.LevelNumber);
            Assert.Equal(120u, Honey);
            Assert.Equal(10, Scene.Resolve<PlayerBase>().BaseHealth);
        }

        [Fact]
        public void A_unit_is_bought_selected_upgraded_and_sold_for_honey()
        {
            StartLevel();
            CloseTutorials();
            uint start = Honey;

            BuyUnit(Cell);
            PlayerUnit unit = UnitAt(Cell);
            Assert.Equal(1u, unit.Config.Level);
            // Buying takes the level-1 price from the honey.
            Assert.Equal(start - unit.Config.Price, Honey);

            Tap(Cell);
            Assert.Same(unit, Scene.Resolve<IUnitSelectionController>().SelectedUnit);
            var panel = Hud.GetComponentInChildren<SelectionUnitPanel>(true);
            Click(panel, "_upgradeButton");
            Frames(2);
            // After the upgrade the cell holds a new level-2 unit, so it is fetched again rather
            // than read through the old reference.
            PlayerUnit upgraded = UnitAt(Cell);
            Assert.Equal(2u, upgraded.Config.Level);
            Assert.Equal(start - unit.Config.Price - unit.Config.UpgradePrice, Honey);

            Click(panel, "_sellButton");
            Frames(2);
            Assert.Null(UnitAt(Cell));
            // Selling refunds the level-2 unit's price: with 120 honey, a price of 50, an upgrade
            // of 30 and a level-2 price of 40, 120 − 50 − 30 + 40 = 80.
            Assert.Equal(start - unit.Config.Price - unit.Config.UpgradePrice + upgraded.Config.Price, Honey);
        }

        [Fact]
        public void A_wave_spawns_enemies_that_walk_to_the_base_and_die_to_the_units_and_pays_its_reward()
        {
            StartLevel();
            CloseTutorials();
            BuyUnit(Cell);
            PlayerUnit unit = UnitAt(Cell);
            uint honey = Honey;

            StartWave();
            CloseTutorials();
            Assert.True(Battle.IsDefence);
            Assert.True(unit.Robot.IsLaunched);
            // The wave's reward is read while the wave runs so the honey afterwards can be
            // compared with honey + reward.
            uint reward = Scene.Resolve<IWaveRewardService>().Honey;
            Assert.True(RunUntil(() => Characters.Registry.AllEnemies.Count == 1, 5));
            var enemy = Characters.Registry.AllEnemies[0];
            float spawnZ = enemy.transform.position.z;
            Assert.True(RunUntil(() => enemy.Health.Current < enemy.Health.MaxHP, 20));
            // The enemy must have walked more than 5 toward the base before the unit's first hit.
            Assert.True(enemy.transform.position.z < spawnZ - 5);

            // When the wave ends the enemy is dead, the base is untouched, the reward is paid, the
            // wave count is 1 and Defender1 is unlocked.
            Assert.True(RunUntil(() => !Battle.IsDefence, 20));
            Assert.True(enemy.Death.IsDead);
            Assert.Empty(Characters.Registry.AllEnemies);
            Assert.Equal(10, Scene.Resolve<PlayerBase>().BaseHealth);
            Assert.Equal(honey + reward, Honey);
            Assert.Equal(1, Scene.Resolve<IWaveController>().Wave);
            Assert.True(Scene.Resolve<IAchievementService>().IsUnlocked(AchievementId.Defender1));
        }

        [Fact]
        public void Game_speed_and_pause_change_the_time_scale()
        {
            StartLevel();
            CloseTutorials();
            StartWave();
            CloseTutorials();

            // One press on the speed button doubles the time scale.
            Click(Control<GameSpeedButton>(), "_gameSpeedButton");
            Assert.Equal(2f, Time.timeScale);
            var toggle = Control<StartWaveToggle>().GetComponentInChildren<Toggle>(true);
            // Turning the toggle off pauses at time scale 0, and turning it on restores the chosen
            // speed of 2.
            toggle.isOn = false;
            Assert.True(Battle.IsPause);
            Assert.Equal(0f, Time.timeScale);
            toggle.isOn = true;
            Assert.Equal(2f, Time.timeScale);

            // The HUD's menu button calls GameplayHUD.OpenMenu (wired in the prefab only).
            Hud.OpenMenu();
            Assert.True(Windows.IsCurrent<MenuWindow>());
            // The menu pauses too, and its continue button brings back speed 2.
            Assert.Equal(0f, Time.timeScale);
            Click(Windows.Get<MenuWindow>(), "_continueButton");
            Assert.Equal(2f, Time.timeScale);
        }

        [Fact]
        public void The_chosen_bears_passive_tool_and_active_ability_act_in_the_level()
        {
            StartFromLobby(BearID.Programmer, 0);
            CloseTutorials();
            var bear = Scene.Resolve<IBearController>().CurrentBear;
            // The Programmer's Cashback raises the reward multiplier above 1, and its tool adds
            // tradition modules.
            Assert.True(Scene.Resolve<IWaveRewardService>().HoneyMultiplier > 1, "the Cashback passive raises the wave reward");
            Assert.NotEmpty(Scene.Resolve<ModuleFactory>().TraditionModules);

            StartWave();
            CloseTutorials();
            // The ability is used once the enemy can move, so staying still afterwards proves the
            // stun.
            Assert.True(RunUntil(() => Characters.Registry.AllEnemies.Count == 1 && Characters.Registry.AllEnemies[0].EnemyMovement.CanMove, 5));
            var enemy = Characters.Registry.AllEnemies[0];
            Frames(30);
            var button = Control<UseBearAbilityButton>();
            Assert.Contains(bear.ActiveAbilities.Values, ability => !ability.IsLocked);
            button.GetComponent<Button>().onClick.Invoke();
            Vector3 stunnedAt = enemy.transform.position;
            Frames(120);

            // After 120 frames the stunned enemy is still where it was when the ability was used.
            Assert.Equal(stunnedAt, enemy.transform.position);
            // Using the ability locks all active abilities and disables the button.
            Assert.All(bear.ActiveAbilities.Values, ability => Assert.True(ability.IsLocked));
            Assert.False(button.GetComponent<Button>().interactable);
        }

        [Fact]
        public void Completing_every_wave_wins_and_the_result_windows_replay_restarts_the_last_wave()
        {
            StartLevel();
            CloseTutorials();
            BuyUnit(Cell);
            bool won = false;
            Battle.GameWin += () => won = true;

            // The level has two waves; winning both opens the result window with a score above 0.
            Assert.True(PlayWave());
            Assert.True(PlayWave());
            Assert.True(RunUntil(() => { CloseTutorials(); return Windows.IsCurrent<GameResultWindow>(); }, 10));
            Assert.True(won);
            Assert.True(Scene.Resolve<IRatingCalculator>().GetCurrentScore() > 0);

            // The replay button restarts the last wave: the window closes, play is unpaused, the
            // wave counter goes back to 1 and the bought unit stays.
            Click(Windows.Get<GameResultWindow>(), "_buttonPreviousWave2");
            Frames(5);
            Assert.False(Windows.IsCurrent<GameResultWindow>());
            Assert.False(Battle.IsPause);
            Assert.Equal(1, Scene.Resolve<IWaveController>().Wave);
            Assert.NotNull(UnitAt(Cell));
            Assert.True(PlayWave());
        }

        [Fact]
        public void A_destroyed_base_loses_and_exit_returns_to_the_main_menu_after_the_results_are_sent()
        {
            StartLevel();
            CloseTutorials();
            bool lost = false;
            Battle.GameLose += () => lost = true;

            // With no unit bought the second wave destroys the base and the level is lost.
            Assert.True(PlayWave());
            StartWave();
            Assert.True(RunUntil(() => { CloseTutorials(); return Windows.IsCurrent<GameResultWindow>(); }, 60));
            Assert.True(lost);
            Assert.True(Scene.Resolve<PlayerBase>().IsBaseDestroyed);
            var history = Scene.Resolve<IWaveStatistics>().History;
            // The statistics history holds waves 0 and 1, and the backend must receive an activity
            // with "wave":1 before exiting.
            Assert.Equal(new[] { 0, 1 }, history.Select(data => data.WaveIndex).ToArray());
            var auth = ProjectContext.Instance.Container.Resolve<IBackendAuthorizationController>();
            Assert.True(WaitUntil(() => SentActivities(auth.UserData.Token).Contains("\"wave\":1")), "the match results reach the backend");

            // Exiting goes through the statistics window to the lobby in the main menu scene.
            Click(Windows.Get<GameResultWindow>(), "_buttonExit");
            Assert.True(WaitUntil(() => Windows.IsCurrent<GameStatisticResultWindow>()));
            Click(Windows.Get<GameStatisticResultWindow>(), "_continueButton");
            Assert.True(RunUntil(() => Object.FindObjectOfType<GameLobbyWindow>() != null, 20));
            Assert.Equal(AssetName.Scene.MainMenu, SceneManager.GetActiveScene().name);
        }
    }
}
