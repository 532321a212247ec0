/*
 * Enemy roles, with None as the default value 0.
 */
namespace LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies
{
    public enum EnemyType
    {
        None,
        Attacker,
        Defender,
        Universal,
        Boss
    }
}
