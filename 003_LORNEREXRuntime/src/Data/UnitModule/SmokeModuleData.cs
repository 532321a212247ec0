/*
 * Builds the smoke module for a player unit. The unit's ability is treated as a smoke ability and
 * shared by an attack command, a targeted attack command and a stop command, which go to
 * SmokeModule together with Name.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits.Abilities;
using LORNEREX.Runtime.Infrastructure.Services.EventBusService;
using LORNEREX.Runtime.StateMachine.ModuleSystem;
using LORNEREX.Runtime.StateMachine.ModuleSystem.Smoke;
using UnityEngine;

namespace LORNEREX.Runtime.Data.UnitModule
{
    [CreateAssetMenu(fileName = "SmokeModuleData", menuName = "Dev/Modules/SmokeModuleData")]
    public class SmokeModuleData : ModuleData
    {
        public override string Name => "Smoke";
        public override IReadOnlyList<string> Variables => new[]
        {
            "Smoke.Available",
            "Smoke.AvailableAfter",
            "Smoke.AlliesInZone",
            "Smoke.RivalsInZone",
        };

        public override IReadOnlyList<string> Events => new[]
        {
            "Smoke.Reloaded",
            "Smoke.Finished",
            "Smoke.TargetEnteredRange",
            "Smoke.TargetLeftRange",
        };
        public override Module Create(PlayerUnit playerUnit, IGlobalEventBus globalEventBus)
        {
            // This is a direct cast: a unit whose Ability is not a SmokeUnitAbility throws
            // InvalidCastException here, and a null Ability passes through as null.
            var ability = (SmokeUnitAbility)playerUnit.Ability;
            
            // Each call overwrites CommandsArray with this unit's commands.
            CommandsArray = new ICommand[]
            {
                new Attack(ability),
                new AttackTarget(ability, playerUnit.Robot, playerUnit.transform),
                new StopSmokeAbility(ability), 
            };
            
            return new SmokeModule(Name, ability, CommandsArray);
        }
    }
}
