/*
 * Flags 1, 2 and 4 that can be combined, so Wave | Level is 3. No member has the value 0.
 */
using System;

namespace LORNEREX.Runtime.Gameplay.Logic
{
    [Flags]
    public enum ActivationType
    {
        Wave = 0b001,
        Level = 0b010,
        World = 0b100
    }
}
