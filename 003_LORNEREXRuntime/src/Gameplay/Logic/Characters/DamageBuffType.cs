/*
 * Flags enum in which None is 0 and ReserveCapacity is 2.
 */
using System;

namespace LORNEREX.Runtime.Gameplay.Logic.Characters
{
    [Flags]
    public enum DamageBuffType
    {
        None = 0b00,
        ReserveCapacity = 0b10
    }
}
