using System.Collections.Generic;
using LORNEREX.Runtime.Statistics;
using Sirenix.OdinInspector;
using UnityEngine;

namespace LORNEREX.Runtime.GameResults
{
    /// <summary>
    /// Metric names the backend expects for each player and unit statistic. Odin's
    /// SerializedScriptableObject is needed because Unity cannot serialize a Dictionary on its own.
    /// </summary>
    [CreateAssetMenu(menuName = "Dev/Settings/MetricNameConfig", fileName = "MetricNameConfig")]
    public sealed class MetricNameConfig : SerializedScriptableObject
    {
        public Dictionary<PlayerStats, string> PlayerStatsNames = new Dictionary<PlayerStats, string>();
        public Dictionary<UnitStats, string> UnitStatsNames = new Dictionary<UnitStats, string>();
    }
}
