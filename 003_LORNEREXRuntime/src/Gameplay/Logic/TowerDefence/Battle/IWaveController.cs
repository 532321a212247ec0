/*
 * Tracks the current level and wave position and exposes the level settings and wave info for it.
 * It also gives first, last and infinite flags, and setters that step forward, step back or jump
 * to a level, wave or infinite-wave index.
 */
using LORNEREX.Runtime.Gameplay.Logic.WaveSystem;
using LORNEREX.Runtime.Gameplay.Saves;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle
{
    public interface IWaveController
    {
        int Level { get; }
        int Wave { get; }

        int InfiniteWave { get; }
        int TotalWaves { get; }

        /// <summary>
        /// Full sequential wave index (Level → Wave → InfiniteWave).
        /// </summary>
        int FullWaveIndex { get; }

        /// <summary>
        /// This returns the whole LevelSettings, not a per-wave object; WaveInfo below is the
        /// per-wave data.
        /// </summary>
        LevelSettings WaveGroup { get; }
        WaveInfo WaveInfo { get; }

        bool IsFirst { get; }
        bool IsLast { get; }
        bool IsInfinite { get; }

        void SetLevel(int level);
        void NextWave();
        void PreviousWave();

        void SetWave(int wave);
        void SetInfiniteWave(int infiniteWave);
    }
}
