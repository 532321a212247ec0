/*
 * Lists what a behaviour can be built from for a given player unit. It offers event modules and
 * their events, command modules and commands, variables, parameter choices and operations, each as
 * name and icon pairs. Has checks let existing entries be validated against these lists.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.StateMachine.HSM.Utilities;
using LORNEREX.Runtime.StateMachine.ModuleSystem;
using UnityEngine;
using ParseHelper = LORNEREX.Runtime.StateMachine.HSM.Utilities.ParseHelper;

namespace LORNEREX.Runtime.BehaviourEditor
{
    public interface IActionVariantsProvider
    {
        void PrepareInfoFor(PlayerUnit unit);
        
        IEnumerable<(string name, Sprite icon)> GetEventsModules(bool withSpecial = false);
        IEnumerable<(string name, Sprite icon)> GetEventsForModule(string moduleName);
        /// <summary>
        /// An event can be checked from a whole command model or by its name alone.
        /// </summary>
        bool HasEvent(CommandModel mode);
        bool HasEvent(string eventName);
        
        IEnumerable<(string name, Sprite icon)> GetCommandsModules();
        IEnumerable<(string name, Sprite icon)> GetCommandsInModule(string moduleName);
        bool HasCommand(ParseHelper.CommandData command);
        
        bool HasVariable(string VariableName);
        IEnumerable<(string name, Sprite icon)> GetVariablesModules();
        IEnumerable<(string name, Sprite icon)> GetVariablesInModule(string moduleName);

        /// <summary>
        /// Parameter type and parameter variants are both looked up by a module name and command
        /// name pair.
        /// </summary>
        EParameterType GetParameterType(string moduleName, string commandName);
        IEnumerable<(string name, Sprite icon)> GetParameterVariants(string moduleName, string commandName);
        IEnumerable<(string name, Sprite icon)> GetOperations();
    }
}
