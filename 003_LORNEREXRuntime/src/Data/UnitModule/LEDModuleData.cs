/*
 * Defines the LED module, with brightness and on/off variables and no events. Create makes one
 * LEDColor per call and builds turn-on, turn-off and set-brightness commands, each given the
 * unit's Led, a command name and that LEDColor. It stores the commands in CommandsArray and
 * returns an LEDModule holding the same commands and LEDColor.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Infrastructure.Services.EventBusService;
using LORNEREX.Runtime.StateMachine.ModuleSystem;
using LORNEREX.Runtime.StateMachine.ModuleSystem.LED;
using UnityEngine;

namespace LORNEREX.Runtime.Data.UnitModule
{
    [CreateAssetMenu(fileName = nameof(LEDModuleData), menuName = "Dev/Modules/" + nameof(LEDModuleData))]
    public class LEDModuleData : ModuleData
    {
        public override string Name => "LED";
        public override IReadOnlyList<string> Variables => new[] { "LED.Brightness", "LED.IsOn"};
        public override IReadOnlyList<string> Events => new string[] { };
        
        public override StateMachine.ModuleSystem.Module Create(PlayerUnit playerUnit, IGlobalEventBus globalEventBus)
        {
            var ledColor = new LEDColor();
            var led = playerUnit.Led;
            
            // One command string differs from its class name: SetIntensity is given the string
            // SetBrightness.
            CommandsArray = new ICommand[]
            {
                new TurnOnColor(led, "TurnOn", ledColor),
                new TurnOff(led, "TurnOff", ledColor),
                new SetIntensity(led, "SetBrightness", ledColor),
            };
            
            return new LEDModule(CommandsArray, ledColor);
        }
    }
}
