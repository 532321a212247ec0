/*
 * Saved placement of one player unit: grid cell, type, level and its two path strings.
 */
using System;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Saves
{
    [Serializable]
    public class PlayerUnitInfo
    {
        public Vector2Int Position;
        public PlayerUnitType Type;
        public uint Level;
        public bool IsDefaultHsm;
        public string HsmPath;
        public string SavePath;
    }
}
