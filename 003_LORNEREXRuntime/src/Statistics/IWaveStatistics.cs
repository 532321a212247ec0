/*
 * Records wave statistics as float values, either per player unit under a UnitStats key or for the
 * player under a PlayerStats key. It exposes a single Data entry alongside a read-only History
 * list. The two enums declared here supply those keys.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;

namespace LORNEREX.Runtime.Statistics
{
    public interface IWaveStatistics
    {
        IReadOnlyList<WaveStatisticData> History { get; }
        WaveStatisticData Data { get; }

        void Add(PlayerUnit unit, UnitStats statKey, float value);
        
        void Add(PlayerStats stat, float value);
    }
    
    public enum PlayerStats
    {
        DroneDamage,
        DamageReceived,
        FriendlyFireDamage,
        BeekeeperDamage,
        ProgrammerUnitsHacked,
        ConstructorDroneDamageUnderBoost,
        AbilityUsedNumber
    }

    public enum UnitStats
    {
        Lifetime,
        UnitsKilled,
        Damage,
        FriendlyFireDamage,
        Heal,
        UnitsSpentTimeUnderAbility,
        GeneratorUnitsDamageUnderAura,
        ManualAbilityUsedNumber,
        ProgramAbilityUsedNumber
    }
}
