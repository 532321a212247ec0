/*
 * States of a battlefield grid cell, with None as the default value 0.
 */
namespace LORNEREX.Runtime.Gameplay.Logic.Battlefield.Grid
{
    public enum GridCellState
    {
        None,
        NonWalkable,
        Walkable,
        EnemySpawn,
        EnemyPortal,
        PlayerSpawn
    }
}
