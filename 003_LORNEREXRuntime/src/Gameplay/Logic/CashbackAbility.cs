/*
 * Raises the wave honey reward multiplier by the ability's percent when activated.
 */
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle;
using System;

namespace LORNEREX.Runtime.Gameplay.Logic
{
    public sealed class CashbackAbility : PassiveAbilityBase
    {
        public override PassiveAbilityID ID => PassiveAbilityID.Cashback;
        public override ActivationType Type => ActivationType.Level;

        private readonly IWaveRewardService _waveRewardService;
        public CashbackAbility(IWaveRewardService waveRewardService)
        {
            _waveRewardService = waveRewardService;
        }

        public override void Activate(Bear bear)
        {
            // PercentChange 10 adds 0.1 to the multiplier. Each call adds again, and nothing here
            // takes the amount back off.
            float multiplier = PercentChange * 0.01f;
            _waveRewardService.HoneyMultiplier += multiplier;
        }
    }
}
