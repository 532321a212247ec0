/*
 * Odin-serialized asset mapping unit and player stat keys to display strings.
 * SerializedScriptableObject lets these dictionaries serialize, which Unity's own serializer
 * cannot.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.Statistics;
using Sirenix.OdinInspector;
using UnityEngine;

namespace LORNEREX.Runtime
{
    [CreateAssetMenu(fileName = "StatsValueDisplaySettings", menuName = "Dev/StaticData/UI/Create Stats Value Display Settings", order = 0)]
    public class StatsValueDisplaySettings : SerializedScriptableObject
    {
        public Dictionary<UnitStats, string> UnitStats;
        public Dictionary<PlayerStats, string> PlayerStats;
    }
}
