/*
 * Record of one finished wave, in which only the wave numbers, remaining base health and defence
 * duration are serialized.
 */
using System;
using Newtonsoft.Json;

namespace LORNEREX.Runtime.Gameplay.Saves
{
    [Serializable]
    public sealed class CompletedWaveInfo
    {
        public uint WaveNumber;
        public uint InfiniteWaveNumber;

        public uint BaseHealth;

        public float DefenceDuration;

        [JsonIgnore]
        public float ScorePerWave;
        [JsonIgnore]
        public float FinePerTime;
        [JsonIgnore]
        public float ScorePerHealth;

        /// <summary>
        /// Sum of the three in-memory score parts: 10, 2 and 3 give 15.
        /// </summary>
        [JsonIgnore]
        public float TotalScore => ScorePerWave + FinePerTime + ScorePerHealth;
    }
}
