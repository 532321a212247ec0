using System;

namespace LORNEREX.Runtime.Gameplay.Logic
{
    /// <summary>
    /// The parameters of an active ability. Their names are the keys of the per-level
    /// AbilityParameter lists in the static data, which the abilities look up by name.
    /// </summary>
    [Serializable]
    public class AbilitySettings
    {
        public float Cooldown;
        public float Duration;
        public float Damage;
        public float AttackRange;
        public float RateOfAttack;
        public float IdleWaitTime;
    }

    /// <summary>
    /// My Way Out adds the bear's ram attack and its enemy-group search to the active parameters.
    /// </summary>
    [Serializable]
    public class MyWayOutActiveAbilitySettings : AbilitySettings
    {
        public float RamDamage;
        public float RamAttackRange;
        public float RamRateOfAttack;
        public float TimeCoefficientToJoinEnemyGroup;
        public float AdditionalTargetSearchRange;
    }

    /// <summary>
    /// A passive ability's single parameter, in percent.
    /// </summary>
    [Serializable]
    public class PassiveAbilitySettings
    {
        public float PercentChange;
    }

    /// <summary>
    /// A tool's single parameter, in percent.
    /// </summary>
    [Serializable]
    public class ToolSettings
    {
        public float PercentChange;
    }
}
