/*
 * Builds the target analysis module. Its single command resets the robot's target, and the module
 * receives the robot, the robot's own event bus and the global event bus, which gives it access to
 * both buses.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Infrastructure.Services.EventBusService;
using LORNEREX.Runtime.StateMachine.ModuleSystem;
using LORNEREX.Runtime.StateMachine.ModuleSystem.TargetAnalyse;
using UnityEngine;

namespace LORNEREX.Runtime.Data.UnitModule
{
    [CreateAssetMenu(fileName = "TargetAnalyseModuleData", menuName = "Dev/Modules/TargetAnalyseModuleData")]
    public class TargetAnalyseModuleData : ModuleData
    {
        public override string Name => "TargetAnalyser";
        /// <summary>
        /// Names are built as a fresh array on each read and are prefixed with Name.
        /// </summary>
        public override IReadOnlyList<string> Variables => new[]
        {
            "TargetAnalyser.Damage",
            "TargetAnalyser.DistanceTo",
            "TargetAnalyser.Integrity", 
            "TargetAnalyser.IntegrityPercentage", 
            "TargetAnalyser.Speed",
            "TargetAnalyser.RivalType",
            "TargetAnalyser.RivalRole",
        };
        public override IReadOnlyList<string> Events => new[]
        {
            "TargetAnalyser.Lost",
            "TargetAnalyser.Damaged",
            "TargetAnalyser.Destroyed",
            "TargetAnalyser.AbilityActivated",
        };

        public override Module Create(PlayerUnit playerUnit, IGlobalEventBus globalEventBus)
        {
            // The commands live in a local array; this method does not set CommandsArray.
            var commands = new ICommand[]
            {
                new ResetTarget(playerUnit.Robot)
            };
            
            return new TargetAnalyseModule(playerUnit.Robot, playerUnit.Robot.EventBus, globalEventBus, commands);
        }
    }
}
