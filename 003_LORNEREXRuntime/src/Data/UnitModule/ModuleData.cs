/*
 * Abstract base for module definition assets. Each subclass supplies a name, the variable and
 * event names it publishes, and Create, which builds a runtime Module for one unit; Commands
 * exposes whatever a subclass last stored in CommandsArray.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Infrastructure.Services.EventBusService;
using LORNEREX.Runtime.StateMachine.ModuleSystem;
using LORNEREX.Runtime.StateMachine.ModuleSystem.Debug;
using UnityEngine;
using Module = LORNEREX.Runtime.StateMachine.ModuleSystem.Module;

namespace LORNEREX.Runtime.Data.UnitModule
{
    public abstract class ModuleData : ScriptableObject
    {
        protected ICommand[] CommandsArray;
        public abstract string Name { get; }
        public abstract IReadOnlyList<string> Variables { get; }
        public abstract IReadOnlyList<string> Events { get; }
        public virtual IReadOnlyList<ICommand> Commands => CommandsArray;

        protected ModuleData()
        {
            // An empty DebugCommand[] is assignable to ICommand[] through array covariance, so
            // Commands returns an empty list rather than null until a subclass writes its own
            // array.
            CommandsArray = System.Array.Empty<DebugCommand>();
        }
        
        public abstract Module Create(PlayerUnit playerUnit, IGlobalEventBus globalEventBus);
    }
}
