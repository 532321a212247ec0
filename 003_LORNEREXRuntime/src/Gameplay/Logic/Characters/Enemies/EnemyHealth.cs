/*
 * Enemy-specific health type that adds nothing to CharacterHealth; Enemy casts Health to it.
 */
namespace LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies
{
    public class EnemyHealth : CharacterHealth { }
}
