/*
 * Explicit values 1, 3 and 2, so declaration order is not value order. No member equals 0, the
 * default of the type.
 */
namespace LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies.Attack
{
    public enum BulletType
    {
        StaplerBlue = 1,
        StaplerRed = 3,
        EnemyWasp = 2
    }
}
