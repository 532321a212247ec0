/*
 * Builds, per player unit, lookup tables of the events, commands and variables the behaviour
 * editor may offer, and serves them as (name, icon) lists for pickers and as existence checks.
 * PrepareInfoFor fills the three dictionaries. Commands come from the unit's runtime robot
 * modules, while events and variables come from its configured modules plus the factory's extra
 * module list. Every query reads those dictionaries, so PrepareInfoFor must run for a unit before
 * any query. Until then the tables are empty, and only Entry/Exit events and dot-free variables
 * pass the checks. The list methods are lazy iterators that read the tables when enumerated.
 */
using System.Collections.Generic;
using System.Linq;
using LORNEREX.Runtime.Data.UnitModule;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.StateMachine.Factory;
using LORNEREX.Runtime.StateMachine.HSM.Utilities;
using LORNEREX.Runtime.StateMachine.ModuleSystem;
using LORNEREX.Runtime.TranslatorService;
using BRAMENEX.IconsService;
using UnityEngine;
using ParseHelper = LORNEREX.Runtime.StateMachine.HSM.Utilities.ParseHelper;

namespace LORNEREX.Runtime.BehaviourEditor
{
    using Debug = UnityEngine.Debug;

    public class ActionVariantsProvider : IActionVariantsProvider
    {
        private readonly IIconsProvider _iconsProvider;
        private readonly ITranslator _translator;
        private readonly ModuleFactory _moduleFactory;

        /// <summary>
        /// Keyed by module name. The checks split off the part before the first dot and then look
        /// for the full name in these lists, so entries carry their module prefix.
        /// </summary>
        private readonly Dictionary<string, IReadOnlyList<string>>                          _events    = new Dictionary<string, IReadOnlyList<string>>();
        /// <summary>
        /// Per module, that module's command dictionary keyed by command name. A null value is
        /// treated by GetParameterType as having no parameter.
        /// </summary>
        private readonly Dictionary<string, IReadOnlyDictionary<string, ICommand>>          _commands  = new Dictionary<string, IReadOnlyDictionary<string, ICommand>>();
        private readonly Dictionary<string, IReadOnlyList<string>>                          _variables = new Dictionary<string, IReadOnlyList<string>>();

        public ActionVariantsProvider(IIconsProvider iconsProvider, ITranslator translator, ModuleFactory moduleFactory)
        {
            _iconsProvider  = iconsProvider;
            _translator     = translator;
            _moduleFactory  = moduleFactory;
        }

        public void PrepareInfoFor(PlayerUnit unit)
        {
            // Clearing first lets the same provider be reused for another unit without keeping the
            // previous unit's entries.
            _events.Clear();
            _commands.Clear();
            _variables.Clear();

            foreach (var (name, module) in unit.Robot.Modules)
            {
                // Modules without commands are left out, so GetCommandsModules lists only modules
                // with something to pick. Add throws if two modules report the same name.
                if (module.Commands.Count > 0)
                {
                    _commands.Add(name, module.Commands);
                }
            }

            // ToList builds a new list, so adding the factory's modules leaves the unit's config
            // untouched.
            var configModules = unit.Config.RobotData.Modules.ToList();
            configModules.AddRange(_moduleFactory.TraditionModules);

            foreach (var module in configModules)
            {
                var name = module.Name;

                if (module.Events.Count > 0)
                {
                    _events.Add(name, module.Events);
                }

                if (module.Variables.Count > 0)
                {
                    _variables.Add(name, module.Variables);
                }
            }
        }

        public bool HasEvent(CommandModel model)
        {
            return HasEvent(model.EventName);
        }

        public bool HasEvent(string eventName)
        {
            // Only the text before the first dot is the module key. A name with no dot, such as
            // Entry, is its own key.
            var mainModuleName = eventName.Split('.')[0];

            // Entry and Exit belong to no real module and are always accepted. They are the events
            // GetEventsForModule offers under General.
            return  mainModuleName is "Entry" or "Exit" ||
                   (_events.ContainsKey(mainModuleName)      &&
                    _events[mainModuleName].Contains(eventName));
        }

        public IEnumerable<(string name, Sprite icon)> GetEventsModules(bool withSpecial = false)
        {
            if (withSpecial)
            {
                // General is a pseudo-module with no icon that groups Entry and Exit. It is only
                // listed when withSpecial is set.
                yield return ("General", null);
            }

            foreach (var moduleName in _events.Keys)
            {
                yield return (moduleName, _iconsProvider.GetModuleIcon(moduleName));
            }
        }

        public IEnumerable<(string name, Sprite icon)> GetEventsForModule(string moduleName)
        {
            if (moduleName == "General")
            {
                yield return ("Entry" ,   _iconsProvider.GetModuleIcon("Entry"));
                yield return ("Exit"  ,   _iconsProvider.GetModuleIcon("Exit"));
            }
            else if (_events.ContainsKey(moduleName))
            {
                foreach (var fullEventName in _events[moduleName])
                {
                    // The picker shows the part after the first dot, but the icon is looked up by
                    // the full name, so equal event names in two modules can get different icons.
                    var eventOnly = NameHelper.GetVariantPart(fullEventName);
                    yield return (eventOnly, _iconsProvider.GetModuleIcon(fullEventName));
                }
            }
        }

        public bool HasCommand(ParseHelper.CommandData command)
        {
            // Both levels must match: the module must be registered with at least one command, and
            // its dictionary must hold the command name.
            return _commands.ContainsKey(command.Module) && _commands[command.Module].ContainsKey(command.Command);
        }

        public IEnumerable<(string name, Sprite icon)> GetCommandsModules()
        {
            foreach (var moduleName in _commands.Keys)
            {
                yield return (moduleName, _iconsProvider.GetModuleIcon(moduleName));
            }
        }

        public IEnumerable<(string name, Sprite icon)> GetCommandsInModule(string moduleName)
        {
            if (!_commands.ContainsKey(moduleName))
            {
                yield break;
            }

            foreach (var (commandName, _) in _commands[moduleName])
            {
                // Command icons are looked up by module and command separately, unlike events and
                // variables, whose icons use the full dotted name.
                yield return (commandName, _iconsProvider.GetModuleIcon(moduleName, commandName));
            }
        }

        public bool HasVariable(string variableName)
        {
            // global variable
            if (!variableName.Contains('.'))
            {
                return true;
            }

            // A dotted name must belong to a registered module whose list holds the full name. For
            // example, "X.y" is checked against the list stored under "X".
            var moduleName = variableName.Split('.')[0];

            return _variables.ContainsKey(moduleName) && _variables[moduleName].Contains(variableName);
        }

        public IEnumerable<(string name, Sprite icon)> GetVariablesModules()
        {
            foreach (var moduleName in _variables.Keys)
            {
                yield return (moduleName, _iconsProvider.GetModuleIcon(moduleName));
            }
        }

        public IEnumerable<(string name, Sprite icon)> GetVariablesInModule(string moduleName)
        {
            if (!_variables.ContainsKey(moduleName))
            {
                yield break;
            }

            foreach (var fullVariableName in _variables[moduleName])
            {
                var variableOnly = NameHelper.GetVariantPart(fullVariableName);
                yield return (variableOnly, _iconsProvider.GetModuleIcon(fullVariableName));
            }
        }

        public EParameterType GetParameterType(string moduleName, string commandName)
        {
            // Both indexers throw KeyNotFoundException when the module or command is unknown, and
            // HasCommand is the matching check. A null command entry yields None.
            return _commands[moduleName][commandName]?.ParameterType ?? EParameterType.None;
        }

        /// <summary>
        /// Because this is an iterator, the type lookup and any exception from it happen on first
        /// enumeration, not when the method is called.
        /// </summary>
        public IEnumerable<(string name, Sprite icon)> GetParameterVariants(string moduleName, string commandName)
        {
            var type = GetParameterType(moduleName, commandName);

            switch (type)
            {
                case EParameterType.None:
                    yield break;
                // MinMax offers two fixed slots, min and max. Color offers one slot per channel.
                case EParameterType.MinMax:
                    yield return ("min", null);
                    yield return ("max", null);
                    yield break;
                // Int, Any and Float share one entry labelled with the translated text for the
                // PanelAddModule.InputParam key.
                case EParameterType.Int:
                case EParameterType.Any:
                case EParameterType.Float:
                    yield return (_translator.Get("PanelAddModule.InputParam"), null);
                    yield break;
                case EParameterType.Color:
                    yield return ("red", null);
                    yield return ("green", null);
                    yield return ("blue", null);
                    yield break;
                case EParameterType.NameValue:
                    Debug.LogException(new System.NotImplementedException());
                    yield break;
                default:
                    // Enum values not listed here throw, again only once enumeration reaches the
                    // switch.
                    throw new System.ArgumentOutOfRangeException();
            }
        }

        public IEnumerable<(string name, Sprite icon)> GetOperations()
        {
            // The six comparison operators, each with an icon found by the operator's own text.
            yield return ("<" , _iconsProvider.Get("<" ));
            yield return (">" , _iconsProvider.Get(">" ));
            yield return ("==", _iconsProvider.Get("==" ));
            yield return ("!=", _iconsProvider.Get("!="));
            yield return ("<=", _iconsProvider.Get("<="));
            yield return (">=", _iconsProvider.Get(">="));
        }
    }
}
