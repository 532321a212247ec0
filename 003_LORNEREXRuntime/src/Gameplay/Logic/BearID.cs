/*
 * Serializable bear ids: None = 0, then Constructor, Programmer and Beekeeper as 1 to 3.
 */
using System;

namespace LORNEREX.Runtime.Gameplay.Logic
{
    [Serializable]
    public enum BearID
    {
        None,
        Constructor,
        Programmer,
        Beekeeper
    }
}
