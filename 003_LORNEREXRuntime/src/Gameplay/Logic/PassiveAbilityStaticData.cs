/*
 * A passive ability asset with an ID and a target unit type; PercentChange is its only basic
 * setting.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.Infrastructure.Services;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic
{
    [CreateAssetMenu(menuName = "Dev/StaticData/Ability/Passive", fileName = "Ability_Passive_NAME")]
    public class PassiveAbilityStaticData : AbilityStaticDataBase

    {
        protected override List<string> BasicSettings => new List<string>()
        {
            nameof(PassiveAbilitySettings.PercentChange),
        };

        public PassiveAbilityID ID;
        public UnitType TargetUnitType;
    }
}
