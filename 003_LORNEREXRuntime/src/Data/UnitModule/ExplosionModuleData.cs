/*
 * Defines the detonation module with its zone variables and events. Create takes the unit's
 * ability as an ExplosionUnitAbility, stores an Explode command in CommandsArray, and builds an
 * ExplosionModule that is given the ability's Radius.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits.Abilities;
using LORNEREX.Runtime.Infrastructure.Services.EventBusService;
using LORNEREX.Runtime.StateMachine.ModuleSystem;
using LORNEREX.Runtime.StateMachine.ModuleSystem.Explosion;
using UnityEngine;

namespace LORNEREX.Runtime.Data.UnitModule
{
    [CreateAssetMenu(fileName = nameof(ExplosionModuleData), menuName = "Dev/Modules/" + nameof(ExplosionModuleData))]
    public class ExplosionModuleData : ModuleData
    {
        public override string Name => "Detonation";
        public override IReadOnlyList<string> Variables => new[] { "Detonation.RivalsInZone", "Detonation.AlliesInZone"};
        public override IReadOnlyList<string> Events => new[] { "Detonation.TargetEnteredZone", "Detonation.TargetLeftZone" };
     
        public override StateMachine.ModuleSystem.Module Create(PlayerUnit playerUnit, IGlobalEventBus globalEventBus)
        {
            // Hard cast: a unit whose Ability is of another type throws InvalidCastException here,
            // before any command is built.
            var explosionUnitAbility = (ExplosionUnitAbility)playerUnit.Ability;

            // Stored on the shared asset, so Commands reports the command of the most recent unit
            // built.
            CommandsArray = new ICommand[]
            {
                new Explode(explosionUnitAbility) 
            };
            
            return new ExplosionModule(Name, playerUnit.Robot, explosionUnitAbility.Radius, CommandsArray);
        }
    }
}
