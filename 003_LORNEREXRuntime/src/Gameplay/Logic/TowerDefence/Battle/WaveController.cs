/*
 * Tracks the current level, the current wave and an extra infinite-wave count, reading wave data
 * from the static level settings. Stepping forward stops at the last non-infinite wave. On an
 * infinite wave, only the infinite counter grows.
 */
using LORNEREX.Runtime.Gameplay.Logic.WaveSystem;
using LORNEREX.Runtime.Infrastructure.Services;

namespace LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle
{
    public sealed class WaveController : IWaveController
    {
        public int Level { get; private set; }
        public int Wave { get; private set; }
        public int InfiniteWave { get; private set; }

        /// <summary>
        /// Example: wave 4 marked infinite with InfiniteWave 3 gives FullWaveIndex 7.
        /// </summary>
        public int FullWaveIndex => Wave + InfiniteWave;

        public int TotalWaves => WaveGroup.WaveList.Count;

        public LevelSettings WaveGroup => _staticDataService.LevelsInfo[Level];
        public WaveInfo WaveInfo => WaveGroup.WaveList[Wave];

        public bool IsFirst => Wave == 0;
        /// <summary>
        /// An infinite wave is never last, so NextWave can keep advancing it without end.
        /// </summary>
        public bool IsLast => Wave == TotalWaves - 1 && !IsInfinite;
        public bool IsInfinite => WaveInfo.IsInfinite;

        private readonly IStaticDataService _staticDataService;

        public WaveController(IStaticDataService staticDataService)
        {
            _staticDataService = staticDataService;
        }
        
        public void SetLevel(int level)
        {
            Level = level;
        }

        public void SetWave(int wave) => Wave = wave;
        public void SetInfiniteWave(int infiniteWave) => InfiniteWave = infiniteWave;

        public void NextWave()
        {
            if (IsLast)
                return;

            if (IsInfinite)
            {
                InfiniteWave++;
                return;
            }

            Wave++;
        }

        public void PreviousWave()
        {
            // Going back first undoes infinite repeats, then steps Wave down, stopping at the
            // first wave.
            if (IsInfinite && InfiniteWave > 0)
            {
                InfiniteWave--;
                return;
            }

            if (IsFirst)
                return;

            Wave--;
        }
    }
}
