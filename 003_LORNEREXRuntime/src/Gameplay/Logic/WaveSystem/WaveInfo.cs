/*
 * Serializable description of one wave: its sub-waves, experience, reward and rating values, an
 * infinite flag, enemy spawn zones, locked player spawn lines and multiplier additions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic.WaveSystem
{
    [Serializable]
    public class WaveInfo
    {
        [SerializeField] [NonReorderable] public List<SubWaveInfo> SubWaveList;
        [SerializeField] public int Experience;
        [SerializeField] public uint Reward;
        [SerializeField] public uint Rating;
        [SerializeField] public bool IsInfinite;
        [SerializeField] [NonReorderable] public List<EnemySpawnZone> EnemySpawnZones;
        [SerializeField] public int LockedPlayerSpawnLines;
        [SerializeField] public MultiplierAdditions MultiplierAdditions;

        /// <summary>
        /// A new wave starts with no sub-waves and 11 locked player spawn lines. It also gets three
        /// spawn zones: a 15×3 strip at (0,12), and two 2×5 blocks starting at x 0 and x 13 on row
        /// 7.
        /// </summary>
        public WaveInfo()
        {
            SubWaveList = new List<SubWaveInfo>();
            EnemySpawnZones = new List<EnemySpawnZone>
            {
                new EnemySpawnZone {Position = new Vector2Int(0, 12), Width = 15, Height = 3},
                new EnemySpawnZone {Position = new Vector2Int(0, 7), Width = 2, Height = 5},
                new EnemySpawnZone {Position = new Vector2Int(13, 7), Width = 2, Height = 5},
            };
            LockedPlayerSpawnLines = 11;
        }
    }
}
