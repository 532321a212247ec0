/*
 * Defines the overdrive module, with availability variables and finish and reload events. Create
 * looks up a MaximizeUnitAbility on the unit or its children, fails at once if there is none, and
 * returns a MaximizeModule holding an activate command and a stop command for it.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits.Abilities;
using LORNEREX.Runtime.Infrastructure.Services.EventBusService;
using LORNEREX.Runtime.StateMachine.ModuleSystem;
using LORNEREX.Runtime.StateMachine.ModuleSystem.Maximize;
using UnityEngine;

namespace LORNEREX.Runtime.Data.UnitModule
{
    [CreateAssetMenu(fileName = nameof(MaximizeModuleData), menuName = "Dev/Modules/" + nameof(MaximizeModuleData))]
    public class MaximizeModuleData : ModuleData
    {
        public override string Name => "Overdrive";
        public override IReadOnlyList<string> Variables =>
            new[] { "Overdrive.Available", "Overdrive.AvailableAfter"};
        public override IReadOnlyList<string> Events => new[] { "Overdrive.Finished", "Overdrive.Reloaded"};
        
        public override StateMachine.ModuleSystem.Module Create(PlayerUnit playerUnit, IGlobalEventBus globalEventBus)
        {
            var maximizeAbility = playerUnit.GetComponentInChildren<MaximizeUnitAbility>();

            // Unity's overloaded == also treats a destroyed component as null. Throwing here names
            // the missing component at build time, before any command can use it.
            if (maximizeAbility == null)
                throw new System.Exception("Can't find component MaximizeUnitAbility for module Maximize");

            // This array is not stored in CommandsArray, so Commands on this asset keeps the empty
            // array from the ModuleData constructor.
            ICommand[] commands =
            {
                new ActiveMaximizeAbility(maximizeAbility),
                new StopMaximizeAbility(maximizeAbility)
            };
            
            return new MaximizeModule(maximizeAbility, commands);
        }
    }
}
