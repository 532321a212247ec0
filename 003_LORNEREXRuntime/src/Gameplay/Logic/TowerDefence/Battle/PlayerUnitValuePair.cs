/*
 * Serializable pairing of a player unit type with a list of its configs, for setting up in the
 * inspector.
 */
using System;
using System.Collections.Generic;
using LORNEREX.Runtime.Gameplay.Logic.Characters.Configs;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle
{
    [Serializable]
    internal class PlayerUnitValuePair
    {
        public PlayerUnitType Type;
        public List<PlayerUnitConfig> Configs;
    }
}
