/*
 * Serializable record of one wave playthrough: GUIDs, level and wave indices, tries, leftover
 * honey and base health, per-unit and per-player stats, unit descriptions and enemy counts.
 * NewEmpty creates all four dictionaries so callers can add to them straight away; the GUID
 * strings stay null until set.
 */
using System;
using System.Collections.Generic;
using LORNEREX.Runtime.Gameplay.Factories;

namespace LORNEREX.Runtime.Statistics
{
    [Serializable]
    public class WaveStatisticData
    {
        public string LevelPlaythroughGUID;
        public string WavePlaythroughGUID;
        
        public int LevelIndex;
        public int WaveIndex;
        /// <summary>
        /// Filled in by the caller; NewEmpty leaves it at 0.
        /// </summary>
        public int Tries;
        
        public float HoneyLeft;
        public float BaseHealthLeft;

        public Dictionary<string, float> UnitStats;
        
        public Dictionary<PlayerStats, float> PlayerStats;

        public Dictionary<string, StatisticsUnitInfo> UnitInfos;

        public Dictionary<EnemyName, int> EnemiesCount;

        public static WaveStatisticData NewEmpty()
        {
            return new WaveStatisticData
            {
                UnitInfos = new Dictionary<string, StatisticsUnitInfo>(),
                UnitStats = new Dictionary<string, float>(),
                PlayerStats = new Dictionary<PlayerStats, float>(),
                EnemiesCount = new Dictionary<EnemyName, int>()
            };
        }
    }
}
