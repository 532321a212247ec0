/*
 * Checks that each player unit type bought from the level's HUD does its job once the first wave
 * starts. Each test calls Buy, which boots a new level, taps through its tutorials and drags the
 * unit of the given type onto the shared Cell. FirstEnemy then starts the wave and waits for its
 * first enemy. The assertions poll the running game through RunUntil, which counts 60 frames to a
 * game second, so a bound of 20 allows 1200 frames.
 */
using System.Linq;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle;
using LORNEREX.Runtime.Sounds;
using LORNEREX.Runtime.UI.HUD;
using UnityEngine;
using Xunit;

namespace Game.Tests.Level
{
    /// <summary>
    /// The unit types of the buy panel, each bought from the level's HUD and doing its job in the first wave, and the
    /// effects heard as the wave is fought.
    /// </summary>
    public class UnitTypesTests : LevelTest
    {
        /// <summary>
        /// The one grid cell every test places its unit on and reads it back from.
        /// </summary>
        private static readonly Vector2Int Cell = new Vector2Int(7, 2);

        /// <summary>
        /// Each call boots a level of its own, so a test buys once. Single throws unless exactly
        /// one buy button carries the type, and the unit is read back from the grid at Cell after
        /// the drag's release frames.
        /// </summary>
        private PlayerUnit Buy(PlayerUnitType type)
        {
            StartLevel();
            CloseTutorials();
            DragFrom(Hud.GetComponentsInChildren<BuyUnitButton>(true).Single(b => b.UnitConfig.PlayerUnitType == type), Cell);
            return UnitAt(Cell);
        }

        /// <summary>
        /// The count must be exactly one within 5 game seconds (300 frames), so the poll has to see
        /// the registry while it holds that single enemy.
        /// </summary>
        private LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies.Enemy FirstEnemy()
        {
            StartWave();
            CloseTutorials();
            Assert.True(RunUntil(() => Characters.Registry.AllEnemies.Count == 1, 5));
            return Characters.Registry.AllEnemies[0];
        }

        [Fact]
        public void A_stapler_shoots_on_its_attack_animation_event_and_its_bullet_hurts_the_enemy()
        {
            Buy(PlayerUnitType.Stapler);
            var enemy = FirstEnemy();

            // Damage is judged by Current falling below MaxHP within 20 game seconds.
            Assert.True(RunUntil(() => enemy.Health.Current < enemy.Health.MaxHP, 20));
        }

        [Fact]
        public void A_smoker_throws_its_grenade_at_the_enemy_and_the_blast_hurts_it()
        {
            Buy(PlayerUnitType.Smoker);
            var enemy = FirstEnemy();

            Assert.True(RunUntil(() => enemy.Health.Current < enemy.Health.MaxHP, 20));
        }

        [Fact]
        public void A_destroyed_generator_explodes_after_its_delay_and_the_blast_kills_the_enemy_beside_it()
        {
            PlayerUnit generator = Buy(PlayerUnitType.Generator);
            var enemy = FirstEnemy();
            // The generator is destroyed only once the enemy is within 2.4 units of it, so the
            // blast can reach the enemy.
            Assert.True(RunUntil(() => Vector3.Distance(enemy.transform.position, generator.transform.position) < 2.4f, 20));

            // Ten times MaxHP destroys it at once; a destroyed Unity object compares equal to
            // null, which the next poll waits for over up to 3 game seconds.
            generator.Health.ApplyDamage(generator.Health.MaxHP * 10);
            Assert.True(RunUntil(() => generator == null, 3));

            Assert.True(enemy.Death.IsDead);
        }

        [Fact]
        public void The_generators_scheme_starts_its_timer_and_charges_the_allies_when_the_timer_elapses()
        {
            PlayerUnit generator = Buy(PlayerUnitType.Generator);
            // The start time is read before the wave starts, so the final check measures from
            // before the timer could begin.
            var charger = generator.GetComponentInChildren<UnitLoading>();
            float started = Time.time;
            StartWave();
            CloseTutorials();
            Assert.Contains("Timer", generator.Robot.Modules.Keys);
            Assert.Equal(0, charger.AllyCount);

            // Allies must be charged within 10 game seconds, and at least 1 game second must have
            // passed since the start.
            Assert.True(RunUntil(() => charger.AllyCount > 0, 10));
            Assert.True(Time.time - started >= 1f);
        }

        [Fact]
        public void The_generators_base_sensor_reads_the_bases_health_and_its_percentage()
        {
            PlayerUnit generator = Buy(PlayerUnitType.Generator);
            var playerBase = Scene.Resolve<PlayerBase>();
            // Damaging the base first lets the sensor's readings be checked against a changed
            // health. For example, 17 of 20 gives Floor(100 * 17 / 20) = 85.
            playerBase.DealDamageToBase(3);

            Assert.True(generator.Robot.TryGetLocalVariable("BaseCom.Integrity", out float health));
            Assert.Equal(playerBase.BaseHealth, health);
            Assert.True(generator.Robot.TryGetLocalVariable("BaseCom.IntegrityPercentage", out float percentage));
            Assert.Equal(Mathf.Floor(100f * playerBase.BaseHealth / playerBase.MaxHealth), percentage);
        }

        [Fact]
        public void The_units_shot_and_the_enemys_death_are_heard()
        {
            Buy(PlayerUnitType.Autoborder);
            // The search includes inactive objects, so an effect still counts as heard after its
            // object is disabled.
            bool Heard(SoundsID id) => Object.FindObjectsOfType<BaseSfx>(true).Any(sfx => sfx.Id == id);
            var enemy = FirstEnemy();

            // The attack sound must appear within 20 game seconds, then the death sound within
            // another 20.
            Assert.True(RunUntil(() => Heard(SoundsID.BortnikAttack), 20));
            Assert.True(RunUntil(() => Heard(SoundsID.EnemyDead), 20));
            Assert.True(enemy.Death.IsDead);
        }
    }
}
