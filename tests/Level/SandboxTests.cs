/*
 * Drives the sandbox level: StartSandbox unlocks every level and enters it from the lobby, the HUD
 * is switched to the enemy shop, and enemies are dragged onto the grid. Each assertion then reads
 * the live state: the first sub-wave of the wave controller, the placement service and the
 * settings panel. The properties resolve from Scene on every access, so they follow the container
 * that WaitForBattle stored.
 */
using System.Linq;
using Host;
using LORNEREX.Runtime;
using LORNEREX.Runtime.Gameplay.Factories;
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle;
using LORNEREX.Runtime.Gameplay.Logic.WaveSystem;
using LORNEREX.Runtime.Infrastructure.AssetManagement;
using LORNEREX.Runtime.UI.HUD;
using LORNEREX.Runtime.UI.Windows.MainMenu;
using TMPro;
using UnityEngine;
using Xunit;

namespace Game.Tests.Level
{
    /// <summary>The sandbox level (its own scene and HUD): the player places the wave's enemies and tunes it.</summary>
    public class SandboxTests : LevelTest
    {
        /// <summary>
        /// The cell where both tests place enemies and where the spawned enemy is expected to
        /// stand; a drop at (7, 2) is refused instead.
        /// </summary>
        private static readonly Vector2Int SpawnCell = new Vector2Int(7, 13);

        /// <summary>
        /// Only the first sub-wave is read, since every placement in these tests lands in it.
        /// </summary>
        private SubWaveInfo SubWave => Scene.Resolve<IWaveController>().WaveInfo.SubWaveList[0];
        private EnemyUnitPlacement Placement => Scene.Resolve<EnemyUnitPlacement>();
        /// <summary>
        /// Control searches inactive children too, so the panel is found while it is still hidden.
        /// </summary>
        private PolygonEnemySettingsPanel Settings => Control<PolygonEnemySettingsPanel>();

        [Fact]
        public void Enemies_placed_on_the_sandbox_grid_make_the_wave_the_panel_tunes()
        {
            StartSandbox();
            Assert.Equal(GameHost.PolygonScene, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            // The settings panel stays hidden until the HUD is switched to the enemy shop.
            Assert.False(Settings.gameObject.activeSelf);

            Control<UnitMagazineSwitch>().Switch();
            Assert.True(Settings.gameObject.activeSelf);
            // Button 1 of the enemy shop places a WaspDefault, and the panel shows its HP as "4".
            PlaceEnemy(1, SpawnCell);

            var placed = Assert.Single(SubWave.CharactersList);
            Assert.Equal((EnemyName.WaspDefault, 7, 13), (placed.Character, placed.PositionX, placed.PositionY));
            var texts = Settings.GetComponentsInChildren<TMP_Text>(true);
            Assert.Equal("4", texts.Single(t => t.name == "_unitHPText").text);

            // Worked number: a spawn delay of 4.9 is stored as 4 whole seconds and shown as
            // "4/30".
            Settings.ToggleSubwaveInfinity(true);
            Settings.SetSubwaveSpawnDelay(4.9f);
            Assert.True(SubWave.IsInfinite);
            Assert.Equal(4, SubWave.TimeToNextSubWave);
            Assert.Equal("4/30", texts.Single(t => t.name == "_spawnDelayText").text);

            StartWave();
            // The wave must spawn exactly one enemy within 5 game seconds (300 frames), and it
            // must stand on the cell it was placed on.
            Assert.True(RunUntil(() => Characters.Registry.AllEnemies.Count == 1, 5));
            Assert.Equal(SpawnCell, Grid.GetGridPos(Characters.Registry.AllEnemies[0].transform.position));

            // The click is sent to the button with no event data, and every enemy must be gone
            // within 2 game seconds.
            Control<KillAllByPlayerButton>().GetComponent<UnityEngine.UI.Button>().OnPointerClick(null);
            Assert.True(RunUntil(() => Characters.Registry.AllEnemies.Count == 0, 2));
        }

        [Fact]
        public void A_preview_dropped_off_the_spawn_zone_is_dropped_or_goes_back_and_a_deleted_one_leaves_the_wave()
        {
            StartSandbox();
            Control<UnitMagazineSwitch>().Switch();

            // A drop on (7, 2) adds nothing to the wave and leaves no unit selected.
            PlaceEnemy(0, new Vector2Int(7, 2));
            Assert.Empty(SubWave.CharactersList);
            Assert.Null(Placement.LastSelectedUnit);

            PlaceEnemy(0, SpawnCell);
            // The placed preview is picked up again and held for two frames before the drop, so it
            // is dragged rather than tapped.
            Input.SetMousePosition(Camera.main.WorldToScreenPoint(Grid.GetWorldPos(SpawnCell)));
            Input.PressMouseButton(0);
            Frames(2);
            Release(new Vector2Int(7, 2));
            // The refused drop returns the enemy to its first cell, and the wave keeps a single
            // entry.
            var back = Assert.Single(SubWave.CharactersList);
            Assert.Equal((7, 13), (back.PositionX, back.PositionY));

            // Deleting empties the wave at once, but the grid cell is cleared only after one more
            // frame.
            Settings.DeleteEnemy();
            Assert.Empty(SubWave.CharactersList);
            Frames(1);
            Assert.Null(Grid.GetObject(SpawnCell));
        }
    }
}
