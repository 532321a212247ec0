/*
 * Optional per-enemy replacements for stat values, each serialized as a nullable wrapper.
 * GetOverrideData copies every override that has a value over the matching field of the given
 * config data and leaves the other fields as they were. The updated data is then returned.
 */
using System;
using LORNEREX.Runtime.Extensions;
using LORNEREX.Runtime.Gameplay.Logic.Characters.Configs;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic.WaveSystem
{
    [Serializable]
    public class WaveCharacterOverrides
    {
        [SerializeField] public NullableValue<float> DamageToBaseOverride = new();
        [SerializeField] public NullableValue<int> RewardOverride = new();
        [SerializeField] public NullableValue<float> MaxHPOverride = new();
        [SerializeField] public NullableValue<float> DefenceOverride = new();
        [SerializeField] public NullableValue<float> SpeedOverride = new();
        [SerializeField] public NullableValue<float> DamageOverride = new();
        [SerializeField] public NullableValue<float> FireRateOverride = new();
        [SerializeField] public NullableValue<float> AttackTimeOverride = new();

        /// <summary>
        /// Each field is decided independently: with only MaxHPOverride set to 50, MaxHP becomes 50
        /// and the other seven stats keep their incoming values.
        /// </summary>
        public EnemyConfigData GetOverrideData(EnemyConfigData data)
        {
            data.DamageToBase = DamageToBaseOverride.HasValue ? DamageToBaseOverride.Value : data.DamageToBase;
            // The int override and the uint base reward both pass through float and FloorToInt
            // before the uint cast. An override of 30 yields 30; in an unchecked context a
            // negative override would wrap to a very large uint.
            data.Reward = (uint) Mathf.FloorToInt(
                RewardOverride.HasValue ? RewardOverride.Value : (float) data.Reward);
            data.MaxHP = MaxHPOverride.HasValue ? MaxHPOverride.Value : data.MaxHP;
            data.Defence = DefenceOverride.HasValue ? DefenceOverride.Value : data.Defence;
            data.Speed = SpeedOverride.HasValue ? SpeedOverride.Value : data.Speed;
            data.Damage = DamageOverride.HasValue ? DamageOverride.Value : data.Damage;
            data.FireRate = FireRateOverride.HasValue ? FireRateOverride.Value : data.FireRate;
            data.AttackTime = AttackTimeOverride.HasValue ? AttackTimeOverride.Value : data.AttackTime;

            return data;
        }
    }
}
