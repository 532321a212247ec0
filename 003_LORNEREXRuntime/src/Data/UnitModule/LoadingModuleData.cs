/*
 * Defines the charger module with its zone variables and events. Create finds a UnitLoading on the
 * unit or its children, wraps it in activate and stop commands, stores these in CommandsArray, and
 * returns a LoadingModule over the same component.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Infrastructure.Services.EventBusService;
using LORNEREX.Runtime.StateMachine.ModuleSystem;
using LORNEREX.Runtime.StateMachine.ModuleSystem.Loading;
using UnityEngine;

namespace LORNEREX.Runtime.Data.UnitModule
{
    [CreateAssetMenu(fileName = nameof(LoadingModuleData), menuName = "Dev/Modules/" + nameof(LoadingModuleData))]
    public class LoadingModuleData : ModuleData
    {
        public override string Name => "Charger";
        public override IReadOnlyList<string> Variables => 
            new[] { "Charger.AlliesInZone", "Charger.TargetInZone" } ;
        public override IReadOnlyList<string> Events =>
            new[] { "Charger.TargetEnteredZone", "Charger.TargetLeftZone" };
        
        public override StateMachine.ModuleSystem.Module Create(PlayerUnit playerUnit, IGlobalEventBus globalEventBus)
        {
            // GetComponentInChildren also searches the unit's own GameObject and returns only
            // active components. When none is found it returns null, and that null goes straight
            // into the commands and the module.
            var loading = playerUnit.gameObject.GetComponentInChildren<UnitLoading>();
            CommandsArray = new ICommand[]
            {
                new Activate(loading),
                new Stop(loading)
            };
            
            return new LoadingModule(loading, CommandsArray);
        }
    }
}
