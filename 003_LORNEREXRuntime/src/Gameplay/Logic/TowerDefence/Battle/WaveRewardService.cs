/*
 * Computes the honey reward for the current wave and pays it into the saved honey balance. It also
 * records the wave as passed for the given bear.
 */
using LORNEREX.Runtime.Data.Waves;
using LORNEREX.Runtime.Gameplay.Saves;
using LORNEREX.Runtime.Meta;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle
{
    public sealed class WaveRewardService : IWaveRewardService
    {
        /// <summary>
        /// Honey is the wave reward times the multiplier, minus the reduction, floored at zero.
        /// Example: reward 100, multiplier 1.5 and reduction 30 give 120, while a reduction of 200
        /// gives 0.
        /// </summary>
        public uint Honey => (uint)Mathf.FloorToInt(Mathf.Max(HoneyWaveReward * HoneyMultiplier - HoneyReduction, 0));
        public uint HoneyReduction { get; set; }

        public float HoneyMultiplier { get; set; } = 1;

        private int Exp => _waveController.WaveInfo.Experience;
        private uint HoneyWaveReward => _waveController.WaveInfo.Reward;

        private readonly SavesService _savesService;
        private readonly IWaveController _waveController;
        private readonly PassedWavesContainer _passedWavesContainer;
        private readonly IBearService _bearService;

        public WaveRewardService
        (
            SavesService savesService,
            IWaveController waveController,
            PassedWavesContainer passedWavesContainer,
            IBearService bearService
        )
        {
            _savesService = savesService;
            _waveController = waveController;
            _passedWavesContainer = passedWavesContainer;
            _bearService = bearService;
        }

        public void GiveReward(BearID bear)
        {
            _savesService.GameInfo.Honey.AddAmount(Honey);

            // FullWaveIndex counts infinite repeats, so each repeat of an infinite wave is
            // recorded separately.
            int fullWaveIndex = _waveController.FullWaveIndex;

            // Checked first so a wave this bear already passed is not saved twice.
            if (!_passedWavesContainer.IsPassed(bear, _waveController.Level, fullWaveIndex))
                _passedWavesContainer.SavePassed(bear, _waveController.Level, fullWaveIndex);
        }

        public void ResetReduction()
        {
            HoneyReduction = 0;
        }
    }
}
