/*
 * Checks each enemy kind's behaviour in play: the default ant, wasp and bombardier placed in the
 * sandbox, and the Devastator, Hunter and Ram met in later waves of the second level.
 * SandboxAgainst sets up one unit and one enemy and starts the wave, returning the only enemy;
 * Level2Wave starts the second level from the lobby, skips waves with the overlay's cheat and buys
 * a unit. The tests then step frames with RunUntil and judge each AI by positions, the unit's
 * damage taken, the pooled bullets and the wave statistics.
 */
using System.Linq;
using LORNEREX.Runtime.Gameplay.Factories;
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle;
using LORNEREX.Runtime.Statistics;
using LORNEREX.Runtime.UI.HUD;
using UnityEngine;
using Xunit;

namespace Game.Tests.Level
{
    /// <summary>
    /// The enemy kinds' AIs, met where a player meets them: the default ones placed in the sandbox, the Devastator,
    /// Hunter and Ram waves of the second level (reached with the level overlay's wave cheat).
    /// </summary>
    public class EnemyKindsTests : LevelTest
    {
        private static readonly Vector2Int UnitCell = new Vector2Int(7, 2);
        private static readonly Vector2Int SpawnCell = new Vector2Int(7, 13);

        /// <summary>
        /// Single throws unless exactly one player unit exists, which every setup here keeps.
        /// </summary>
        private PlayerUnit Unit => Characters.Registry.AllPlayerUnit.Single();
        /// <summary>
        /// Returns null until an enemy of that name has spawned, so RunUntil can poll it.
        /// </summary>
        private Enemy EnemyOf(EnemyName name) => Characters.Registry.AllEnemies.SingleOrDefault(e => e.EnemyNameNum == name);

        /// <summary>The sandbox with a unit on the lane of an enemy placed from the buy panel's button.</summary>
        private Enemy SandboxAgainst(int button)
        {
            StartSandbox();
            FinishTutorial(Scene);
            BuyUnit(UnitCell);
            // The panel is switched before placing, so the button index given picks an enemy: 1
            // wasp, 2 ant, 3 bombardier in the tests below.
            Control<UnitMagazineSwitch>().Switch();
            PlaceEnemy(button, SpawnCell);
            StartWave();
            // Waits up to 5 for the placed enemy to be registered before returning it.
            Assert.True(RunUntil(() => Characters.Registry.AllEnemies.Count == 1, 5));
            return Characters.Registry.AllEnemies[0];
        }

        /// <summary>The second level at the given wave, with a unit on the cell.</summary>
        private void Level2Wave(int wave, Vector2Int cell)
        {
            // Level index 1 is the second level; the tutorial is finished so it does not block the
            // cheats.
            StartFromLobby(BearID.Constructor, 1);
            FinishTutorial(Scene);
            CloseTutorials();
            Press("Cheats");
            // Each Next wave press skips one wave; the tests use 2 for the Devastators and 4 for
            // the Ram.
            for (int i = 0; i < wave; i++) Press("Next wave");
            BuyUnit(cell);
        }

        private float Distance(Component a, Component b) => Vector3.Distance(a.transform.position, b.transform.position);

        [Fact]
        public void A_ranged_ant_stops_at_its_attack_distance_and_fires_spreads_of_pooled_bullets_into_the_unit()
        {
            Enemy ant = SandboxAgainst(2);
            Assert.Equal(EnemyName.AntDefault, ant.EnemyNameNum);

            Assert.True(RunUntil(() => Unit.Health.DamageTaken > 0, 20));
            // The ant stops about 3 from the unit before its first hit lands.
            Assert.Equal(3f, Distance(ant, Unit), 1);
            // Three bullets in the pool show one spread was fired.
            Assert.Equal(3, GameObject.Find("EnemyBullets").transform.childCount);
            // The damage the unit took is the damage received recorded in the wave statistics.
            Assert.Equal(Unit.Health.DamageTaken, Scene.Resolve<IWaveStatistics>().Data.PlayerStats[PlayerStats.DamageReceived]);
        }

        [Fact]
        public void A_wasp_shoots_a_pooled_bullet_when_its_attack_clip_reaches_the_shot()
        {
            Enemy wasp = SandboxAgainst(1);
            Assert.Equal(EnemyName.WaspDefault, wasp.EnemyNameNum);

            Assert.True(RunUntil(() => Unit.Health.DamageTaken > 0, 20));
            Assert.True(GameObject.Find("EnemyBullets").transform.childCount > 0);
        }

        [Fact]
        public void A_bombardier_bombs_the_unit_once_from_range_then_closes_in_to_melee()
        {
            Enemy bombardier = SandboxAgainst(3);
            Assert.Equal(EnemyName.BombardierDefault, bombardier.EnemyNameNum);

            Assert.True(RunUntil(() => Unit.Health.DamageTaken > 0, 20));
            // The first hit lands from more than 2.5 away and does exactly 2 damage, the bomb.
            Assert.True(Distance(bombardier, Unit) > 2.5f, "the bomb falls from range");
            Assert.Equal(2, Unit.Health.DamageTaken);

            // The next hit comes at melee range, about 1 from the unit.
            Assert.True(RunUntil(() => Unit.Health.DamageTaken > 2, 10));
            Assert.Equal(1f, Distance(bombardier, Unit), 1);
        }

        [Fact]
        public void Devastators_pass_by_a_unit_beside_their_lanes_that_the_next_waves_hunters_go_for()
        {
            Level2Wave(2, new Vector2Int(3, 3));
            StartWave();
            Assert.True(RunUntil(() => EnemyOf(EnemyName.BeetleDevastator) != null, 5));
            Enemy devastator = EnemyOf(EnemyName.BeetleDevastator);
            // The Devastator passes the unit, placed beside its lane at cell (3, 3), while staying
            // at x 5.5 and dealing no damage.
            Assert.True(RunUntil(() => devastator.transform.position.z < Unit.transform.position.z, 10));
            Assert.Equal(5.5f, devastator.transform.position.x, 1);
            Assert.Equal(0, Unit.Health.DamageTaken);
            // The cheat ends the wave at once so the next one, the Hunters', can start.
            Press("Complete wave");
            Assert.True(RunUntil(() => !Battle.IsDefence, 5));

            StartWave();
            Assert.True(RunUntil(() => EnemyOf(EnemyName.BeetleHunter) != null, 5));
            Enemy hunter = EnemyOf(EnemyName.BeetleHunter);
            // The Hunter moving below x 5 shows it left its lane for the unit.
            Assert.True(RunUntil(() => hunter.transform.position.x < 5, 10), "the beetle hunter leaves its lane");
            Assert.True(RunUntil(() => Unit.Health.DamageTaken > 0, 10));
        }

        [Fact]
        public void A_ram_strikes_the_unit_in_its_lane_without_stopping_on_its_way_to_the_base()
        {
            var cell = new Vector2Int(5, 3);
            Level2Wave(4, cell);
            StartWave();
            Assert.True(RunUntil(() => EnemyOf(EnemyName.BeetleRam) != null, 5));
            Enemy ram = EnemyOf(EnemyName.BeetleRam);

            Assert.True(RunUntil(() => Unit.Health.DamageTaken > 0, 20));
            // The ram's z at the first hit is recorded, then it must pass the unit within 2, so
            // the strike came before passing without a stop.
            float struckAt = ram.transform.position.z;
            Assert.True(RunUntil(() => ram.transform.position.z < Unit.transform.position.z, 2));
            Assert.True(struckAt > Unit.transform.position.z);
        }
    }
}
