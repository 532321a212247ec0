/*
 * A tool asset for the LED tool. It has no basic settings, unlike ToolStaticData, and holds a
 * ModuleData reference.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.Data.UnitModule;
using LORNEREX.Runtime.Gameplay.Data;
using LORNEREX.Runtime.Gameplay.Services;
using LORNEREX.Runtime.Infrastructure.AssetManagement;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic
{
    [CreateAssetMenu(menuName = "Dev/StaticData/Ability/LED Tool", fileName = "Ability_Tool_LED")]
    public class LEDToolStaticData : ToolStaticData
    {
        
        /// <summary>
        /// Unlike the other overrides, this initializer builds one empty list per asset and returns
        /// that same instance on every read.
        /// </summary>
        protected override List<string> BasicSettings { get; } = new ();
        public ModuleData LEDModuleData;

    }
}
