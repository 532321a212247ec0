/*
 * EnemyLevelGridHUD shows grid tiles for enemy spawn cells, enemy portal cells and player spawn
 * cells, and hides all others.
 */
using LORNEREX.Runtime.Gameplay.Logic.Battlefield.Grid;

namespace LORNEREX.Runtime.Gameplay.Logic
{
    public class EnemyLevelGridHUD : LevelGridHUD
    {
        protected override void Start()
        {
            base.Start();
        }

        protected override bool IsPlaceableGrid(int x, int y)
        {
            var cellState = _levelGrid.Grid[x, y];
            return cellState == GridCellState.EnemySpawn
                   || cellState == GridCellState.EnemyPortal
                   || cellState == GridCellState.PlayerSpawn;
        }
    }
}
