/*
 * Serializable record linking a level and a player unit type to a context id.
 */
using System;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;

namespace LORNEREX.Runtime.GameResults
{
    [Serializable]
    public sealed class UnitContext
    {
        public int Level;
        public PlayerUnitType Unit;
        public string ContextId;
    }
}
