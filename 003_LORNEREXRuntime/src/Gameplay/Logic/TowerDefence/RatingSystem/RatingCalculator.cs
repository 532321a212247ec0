/*
 * Computes a total score from the saved completed-wave records. Rating and multipliers come from
 * the current wave group's WaveInfo list, and the time fine and health factor come from
 * RatingSettings. The per-wave components are written back into each saved record, and the
 * records' TotalScore values are summed.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle;
using LORNEREX.Runtime.Gameplay.Saves;
using LORNEREX.Runtime.Gameplay.Logic.WaveSystem;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic.TowerDefence.RatingSystem
{
    public sealed class RatingCalculator : IRatingCalculator
    {
        private readonly RatingSettings _settings;
        private readonly SavesService _savesService;
        private readonly IWaveController _waveController;

        public RatingCalculator(RatingSettings settings, SavesService savesService, IWaveController waveController)
        {
            _settings = settings;
            _savesService = savesService;
            _waveController = waveController;
        }

        public uint GetCurrentScore()
        {
            var waveInfoList = _waveController.WaveGroup.WaveList;
            List<CompletedWaveInfo> savedWaveInfo = _savesService.GameInfo.CompletedWaves;
            

            float result = 0f;

            foreach (CompletedWaveInfo info in savedWaveInfo)
            {
                // WaveNumber is used directly as a list index, so a value outside WaveList throws
                // ArgumentOutOfRangeException.
                WaveInfo waveInfo = waveInfoList[(int) info.WaveNumber];
                
                // Rating 100, RatingMultiplierAddiiton 0.1 and InfiniteWaveNumber 3 give 100 × (1
                // + 0.3) = 130.
                info.ScorePerWave =
                    (float) waveInfo.Rating * (1 + waveInfo.MultiplierAdditions.RatingMultiplierAddiiton * info.InfiniteWaveNumber);
                // Always zero or negative when duration and FinePerSecond are non-negative: 20 s
                // at 2 per second gives -40.
                info.FinePerTime = -1 * info.DefenceDuration * _settings.FinePerSecond;
                info.ScorePerHealth = info.ScorePerWave * info.BaseHealth * _settings.HealthScoreMultiplier;
                
                result += info.TotalScore;
            }

            // A negative sum is clamped to 0 before rounding, so the uint cast never receives a
            // negative value.
            return (uint) Mathf.RoundToInt(Mathf.Max(result, 0f));
        }
    }
}
