/*
 * Defines the base-communication module, with its name and the variable and event names it
 * publishes. Create builds a BaseSensorModule from the unit's transform, its robot's PlayerBase
 * and the robot's event bus.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Infrastructure.Services.EventBusService;
using LORNEREX.Runtime.StateMachine.ModuleSystem.BaseSensor;
using UnityEngine;

namespace LORNEREX.Runtime.Data.UnitModule
{
    [CreateAssetMenu(fileName = "BaseSensor", menuName = "Dev/Modules/BaseSensor")]
    public class BaseSensorModuleData : ModuleData
    {
        public override string Name => "BaseCom";
        public override IReadOnlyList<string> Variables =>
            new[] { "BaseCom.IntegrityPercentage", "BaseCom.Integrity", "BaseCom.DistanceToBase" } ;
        public override IReadOnlyList<string> Events =>
            new[] { $"BaseCom.BaseAttacked", "BaseCom.RivalNearBase" };
    
        /// <summary>
        /// No commands are built here, so Commands keeps the empty array set by the ModuleData
        /// constructor.
        /// </summary>
        public override StateMachine.ModuleSystem.Module Create(PlayerUnit playerUnit, IGlobalEventBus globalEventBus)
        {
            var baseSensorModule = new BaseSensorModule(playerUnit.transform, playerUnit.Robot.PlayerBase, playerUnit.Robot.EventBus);
            return baseSensorModule;
        }
    }
}
