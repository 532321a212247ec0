/*
 * Per-wave additive multiplier terms named after damage, reward, HP, defence, speed, fire rate,
 * attack time and rating. RatingCalculator scales a wave's rating by 1 + RatingMultiplierAddiiton
 * × InfiniteWaveNumber, so 0.2 with 2 gives 1.4.
 */
using System;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic.WaveSystem
{
    [Serializable]
    public class MultiplierAdditions
    {
        [SerializeField] public float DamageToBaseMultiplierAddiiton;
        [SerializeField] public float RewardMultiplierAddiiton;
        [SerializeField] public float MaxHPMultiplierAddiiton;
        [SerializeField] public float DefenceMultiplierAddiiton;
        [SerializeField] public float SpeedMultiplierAddiiton;
        [SerializeField] public float DamageMultiplierAddiiton;
        [SerializeField] public float FireRateMultiplierAddiiton;
        [SerializeField] public float AttackTimeMultiplierAddiiton;
        [SerializeField] public float RatingMultiplierAddiiton;
    }
}
