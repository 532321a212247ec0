/*
 * Defines a counter module that exposes one variable, Counter.Value, and no events. Create builds
 * add, subtract and reset commands and passes them to a VariablesModule on the robot's event bus.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Infrastructure.Services.EventBusService;
using LORNEREX.Runtime.StateMachine.ModuleSystem;
using LORNEREX.Runtime.StateMachine.ModuleSystem.Counter;
using UnityEngine;

namespace LORNEREX.Runtime.Data.UnitModule
{
    [CreateAssetMenu(fileName = nameof(CounterModuleData), menuName = "Dev/Modules/" + nameof(CounterModuleData))]
    public class CounterModuleData : ModuleData
    {
        public override string Name => "Counter";
        public override IReadOnlyList<string> Variables => new []{"Counter.Value"};
        public override IReadOnlyList<string> Events => new string[] { };
     
        public override StateMachine.ModuleSystem.Module Create(PlayerUnit playerUnit, IGlobalEventBus globalEventBus)
        {
            VariableCommand[] variableCommands =
            {
                new AddCounter(), new MinusCounter(), new ResetCounter()
            };
            // Stored so that Commands lists these commands. Each Create call replaces the array,
            // so the shared asset reflects the last unit built from it.
            CommandsArray = variableCommands;
            
            return new VariablesModule(Name, playerUnit.Robot.EventBus, variableCommands);
        }
    }
}
