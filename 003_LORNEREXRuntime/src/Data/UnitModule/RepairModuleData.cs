/*
 * Defines the repair module, with availability variables and finish and reload events. Create
 * casts the unit's ability to RepairUnitAbility and returns a RepairModule with self-repair,
 * ally-repair and stop commands.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits.Abilities;
using LORNEREX.Runtime.Infrastructure.Services.EventBusService;
using LORNEREX.Runtime.StateMachine.ModuleSystem;
using LORNEREX.Runtime.StateMachine.ModuleSystem.Repair;
using UnityEngine;

namespace LORNEREX.Runtime.Data.UnitModule
{
    [CreateAssetMenu(fileName = nameof(RepairModuleData), menuName = "Dev/Modules/" + nameof(RepairModuleData))]
    public class RepairModuleData : ModuleData
    {
        public override string Name => "Repair";
        public override IReadOnlyList<string> Variables =>
            new[] { "Repair.Available", "Repair.AvailableAfter"};
        public override IReadOnlyList<string> Events => new[] { "Repair.Finished", "Repair.Reloaded"};

        public override StateMachine.ModuleSystem.Module Create(PlayerUnit playerUnit, IGlobalEventBus globalEventBus)
        {
            // Hard cast: this throws InvalidCastException if the unit's Ability is of another
            // type.
            var repairUnitAbility = (RepairUnitAbility)playerUnit.Ability;
            // Kept local rather than in CommandsArray, so Commands on this asset stays empty; only
            // the ally-repair command receives the robot.
            ICommand[] commands =
            {
                new RepairSelf(repairUnitAbility),
                new RepairTargetAlly(repairUnitAbility, playerUnit.Robot),
                new Stop(repairUnitAbility)
            };
            return new RepairModule(Name, repairUnitAbility, commands);
        }
    }
}
