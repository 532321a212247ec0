/*
 * Builds a name-keyed map of runtime modules for one unit. Each module description in the robot
 * data is created first, then each one in TraditionModules, all with the same unit and global
 * event bus.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.Data;
using LORNEREX.Runtime.Data.UnitModule;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Infrastructure.Services.EventBusService;
using LORNEREX.Runtime.StateMachine.Data;
using LORNEREX.Runtime.StateMachine.ModuleSystem;
using LORNEREX.Runtime.StateMachine.ModuleSystem.Weapon;
using UnityEngine;

namespace LORNEREX.Runtime.StateMachine.Factory
{
    public class ModuleFactory
    {
        public readonly List<ModuleData> TraditionModules = new List<ModuleData>();

        public Dictionary<string, Module> Create(RobotData data, PlayerUnit playerUnit, IGlobalEventBus globalEventBus)
        {
            var modules = new Dictionary<string, Module>();
            foreach (var module in data.Modules)
            {
                // Outside the editor, a module named Debug is left out.
                if (UnityEngine.Device.Application.isEditor == false && module.Name == "Debug")
                    continue;
                
                var createdModule = module.Create(playerUnit, globalEventBus);
                // Add throws on a duplicate name, including when a tradition module shares a name
                // with a robot module.
                modules.Add(createdModule.Name, createdModule);
            }

            foreach (var module in TraditionModules)
            {
                var createdModule = module.Create(playerUnit, globalEventBus);
                modules.Add(createdModule.Name, createdModule);
            }
            
            return modules;
        }
    }
}
