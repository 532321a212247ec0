/*
 * Gathers one state's data step by step and turns it into a State tree. Build converts the
 * collected event commands and transition builders for this builder's robot and calls Build on
 * each child builder, so one call on the root builder yields the whole hierarchy. The State
 * constructor then links the children to their parent and the transitions to their owner.
 */
using System.Collections.Generic;
using System.Linq;
using LORNEREX.Runtime.StateMachine.HSM;
using LORNEREX.Runtime.StateMachine.Unit;

namespace LORNEREX.Runtime.StateMachine.Builders
{
    /// <summary>
    /// Collects a state's label, commands, transitions and child builders in the order added, and
    /// builds the state tree bound to one robot.
    /// </summary>
    public class StateBuilder
    {
        private readonly Robot _robot;
        private readonly string _id;
        private readonly CommandsData _enterCommands = new CommandsData();
        private readonly CommandsData _exitCommands = new CommandsData();
        /// <summary>
        /// A list rather than a dictionary keeps the events in the order they were first added.
        /// </summary>
        private readonly List<EventToCommandData> _eventToCommands = new List<EventToCommandData>();
        private readonly List<TransitionBuilder> _transitions = new List<TransitionBuilder>();
        private readonly List<StateBuilder> _childStates = new List<StateBuilder>();
        private string _label;

        public StateBuilder(Robot robot, string id)
        {
            _robot = robot;
            _id = id;
        }

        public void AddLabel(string label)
        {
            _label = label;
        }

        public void AddEnter(string moduleName, string commandName, string parameters)
        {
            _enterCommands.AddCommandStorage(moduleName, commandName, parameters);
        }

        public void AddExit(string moduleName, string commandName, string parameters)
        {
            _exitCommands.AddCommandStorage(moduleName, commandName, parameters);
        }

        /// <summary>
        /// Commands for the same event are gathered under one EventToCommand, in the order added.
        /// </summary>
        public void AddCommandOnEvent(string eventId, string moduleName, string commandName, string parameters)
        {
            // Example: adding commands for "Hit", then "Tick", then "Hit" again gives two entries,
            // with "Hit" holding its two commands in order. Matching is exact string equality.
            EventToCommandData data = _eventToCommands.Find(item => item.EventId == eventId);
            if (data == null)
            {
                data = new EventToCommandData(eventId);
                _eventToCommands.Add(data);
            }

            data.AddCommandStorage(moduleName, commandName, parameters);
        }

        public void AddTransition(TransitionBuilder transitionBuilder)
        {
            _transitions.Add(transitionBuilder);
        }

        public void AddChildState(StateBuilder stateBuilder)
        {
            _childStates.Add(stateBuilder);
        }

        public State Build()
        {
            // A null command list becomes an empty array for each event. State makes the same
            // replacement itself for enter and exit lists passed as null.
            EventToCommand[] eventToCommands = _eventToCommands
                .Select(data => new EventToCommand(_robot, data.EventId, data.GetAllCommandStorage() ?? new CommandStorage[0]))
                .ToArray();
            Transition[] transitions = _transitions.Select(builder => builder.Build(_robot)).ToArray();
            // Each child is built with the robot given to its own builder, while the transitions
            // use this builder's robot.
            State[] childStates = _childStates.Select(builder => builder.Build()).ToArray();

            return new State(_robot, _id, _label, _enterCommands.GetAllCommandStorage(),
                _exitCommands.GetAllCommandStorage(), eventToCommands, transitions, childStates);
        }
    }
}
