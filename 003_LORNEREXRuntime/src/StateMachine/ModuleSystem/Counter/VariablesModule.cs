/*
 * Stores named float variables and publishes a ChangeVariable event on every write through
 * SetValue. It seeds two entries and gives itself to each of its commands, which can then reach
 * the values through their Variables property.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.StateMachine.EventBus;
using LORNEREX.Runtime.StateMachine.ModuleSystem.ConstNames;

namespace LORNEREX.Runtime.StateMachine.ModuleSystem.Counter
{
    public class VariablesModule : Module, IVariables, IVariableStorage
    {
        private readonly LocalEventBus _eventBus;

        public Dictionary<string, float> Values { get; } = new()
        {
            {"MechSensor.Charger.Progress", 0.0f}
        };

        /// <summary>
        /// The commands get this module as their variables; the counter reads 0 before its first
        /// command.
        /// </summary>
        public VariablesModule(string name, LocalEventBus eventBus, VariableCommand[] commands) : base(name, commands)
        {
            _eventBus = eventBus;
            Values[VariableNames.Counter.Value] = 0f;

            // The commands array must not be null here, since the loop runs over it directly.
            foreach (var command in commands)
            {
                command.Variables = this;
            }
        }

        public bool TryGetValue(string key, out float value)
        {
            return Values.TryGetValue(key, out value);
        }

        public void SetValue(string key, float value)
        {
            Values[key] = value;
            // The event carries only the new value, formatted with the current culture, and not
            // the key. It fires even when the value has not changed.
            _eventBus.InvokeEvent(EventName.ChangeVariable, $"{value}");
        }
    }
}
