/*
 * An active ability asset whose basic settings add the ram attack values, a time coefficient for
 * joining an enemy group and an extra target search range to the six standard active settings.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic
{
    [CreateAssetMenu(menuName = "Dev/StaticData/Ability/My Way Out Active Ability", fileName = "Ability_Active_NAME")]
    public class MyWayOutActiveAbilityStaticData : ActiveAbilityStaticData
    {
        /// <summary>
        /// Builds a new list on every access, so changes a caller makes to the result never reach
        /// other callers. The names come from MyWayOutActiveAbilitySettings instead of
        /// AbilitySettings.
        /// </summary>
        protected override List<string> BasicSettings => new List<string>()
        {
            nameof(MyWayOutActiveAbilitySettings.Cooldown),
            nameof(MyWayOutActiveAbilitySettings.Duration),
            nameof(MyWayOutActiveAbilitySettings.Damage),
            nameof(MyWayOutActiveAbilitySettings.AttackRange),
            nameof(MyWayOutActiveAbilitySettings.RateOfAttack),
            nameof(MyWayOutActiveAbilitySettings.IdleWaitTime),
            nameof(MyWayOutActiveAbilitySettings.RamDamage),
            nameof(MyWayOutActiveAbilitySettings.RamAttackRange),
            nameof(MyWayOutActiveAbilitySettings.RamRateOfAttack),
            nameof(MyWayOutActiveAbilitySettings.TimeCoefficientToJoinEnemyGroup),
            nameof(MyWayOutActiveAbilitySettings.AdditionalTargetSearchRange),
        };
    }
}
