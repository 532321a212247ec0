/*
 * Defines a debug module with no variables or events; Create returns a plain Module holding a
 * single DebugCommand.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Infrastructure.Services.EventBusService;
using LORNEREX.Runtime.StateMachine.ModuleSystem;
using LORNEREX.Runtime.StateMachine.ModuleSystem.Debug;
using UnityEngine;

namespace LORNEREX.Runtime.Data.UnitModule
{
    [CreateAssetMenu(fileName = nameof(DebugModuleData), menuName = "Dev/Modules/" + nameof(DebugModuleData))]
    public class DebugModuleData : ModuleData
    {
        public override string Name => "Debug";
        public override IReadOnlyList<string> Variables => new string[] { };
        public override IReadOnlyList<string> Events => new string[] { };
        
        public override StateMachine.ModuleSystem.Module Create(PlayerUnit playerUnit, IGlobalEventBus globalEventBus)
        {
            // Written to CommandsArray so that Commands exposes the command. A second Create
            // replaces it with a fresh DebugCommand, so two modules built from this asset do not
            // share one.
            CommandsArray = new ICommand[]
            {
                new DebugCommand()
            };

            return new StateMachine.ModuleSystem.Module(Name, CommandsArray);
        }
    }
}
