/*
 * A tool asset with a ToolID and a target unit type; PercentChange is its only basic setting.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.Data.UnitModule;
using LORNEREX.Runtime.Gameplay.Data;
using LORNEREX.Runtime.Gameplay.Services;
using LORNEREX.Runtime.Infrastructure.AssetManagement;
using LORNEREX.Runtime.Infrastructure.Services;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic
{
    [CreateAssetMenu(menuName = "Dev/StaticData/Ability/Tool", fileName = "Ability_Tool_NAME")]
    public class ToolStaticData : AbilityStaticDataBase
    {
        /// <summary>
        /// A new list is created on each read; LEDToolStaticData overrides this with an empty list.
        /// </summary>
        protected override List<string> BasicSettings => new List<string>() 
        {
            nameof(ToolSettings.PercentChange),
        };
        
        public ToolID ID;
        public UnitType TargetUnitType;
    }
}
