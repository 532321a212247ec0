/*
 * Enemy movement kinds, toward the base or toward a position, with None as value 0.
 */
namespace LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies
{
    public enum EnemyMovementType
    {
        None,
        ToBase,
        ToPosition
    }
}
