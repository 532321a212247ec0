/*
 * The side a character fights on, with None as the default value 0.
 */
namespace LORNEREX.Runtime.Gameplay.Logic.Characters.Configs
{
    public enum BattleSide
    {
        None,
        Player,
        Enemy
    }
}
