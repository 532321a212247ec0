/*
 * Serializable description of one player unit placed for a wave: its type, behaviour, grid
 * position, health and upgrade level. UniqueName is a computed property built from Type and
 * BehaviourName, so it is not stored as a field.
 */
using System;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;

using UnityEngine;

namespace LORNEREX.Runtime.Statistics
{
    [Serializable]
    public class StatisticsUnitInfo
    {
        public string Name;
        public bool IsDefaultHsm;
        
        public string UniqueName => $"{Type}.{BehaviourName}";
        public PlayerUnitType Type;

        public string BehaviourName;
        public string BehaviourPath;

        public Vector2Int GridPosition;

        public float CurrentHealth;
        public uint UpgradeLevel;
    }
}
