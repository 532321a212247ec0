/*
 * Builds the timer module around one TimeVariable bound to the robot's event bus. The start, stop
 * and reset commands and the module itself all share that instance, so they act on the same timer.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Infrastructure.Services.EventBusService;
using LORNEREX.Runtime.StateMachine.ModuleSystem;
using LORNEREX.Runtime.StateMachine.ModuleSystem.Timer;
using UnityEngine;

namespace LORNEREX.Runtime.Data.UnitModule
{
    [CreateAssetMenu(fileName = "TimerModuleData", menuName = "Dev/Modules/TimerModuleData")]
    public class TimerModuleData : ModuleData
    {
        public override string Name => "Timer";

        public override IReadOnlyList<string> Variables => new[]
        {
            "Timer.Value"
        };
        public override IReadOnlyList<string> Events => new[]
        {
            "Timer.Elapsed",
            "Timer.Tick",
            "Timer.Tick1S",
        };
        public override Module Create(PlayerUnit playerUnit, IGlobalEventBus globalEventBus)
        {
            // A new variable is created on each call, so each unit that is built gets its own
            // timer.
            var timeVariable = new TimeVariable(playerUnit.Robot.EventBus);
            
            // Each call overwrites CommandsArray with this unit's commands.
            CommandsArray = new ICommand[]
            {
                new StartTimer(timeVariable),
                new TimerStop(timeVariable),
                new TimerReset(timeVariable),
            };

            return new TimerModule(Name, timeVariable, CommandsArray, playerUnit.Robot.EventBus);
        }
    }
}
