/*
 * Heals a living unit up to MaxHP and returns the amount actually restored. With Current 90, MaxHP
 * 100 and heal 25 it returns 10; a unit at zero gets nothing.
 */
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits
{
    public class PlayerUnitHealth : CharacterHealth
    {
        public float Heal(float heal)
        {
            if (Current == 0)
                return 0;
            
            var prev = Current;
            Current = Mathf.Clamp(Current + heal, 0, MaxHP);
            return Current - prev;
        }
    }
}
