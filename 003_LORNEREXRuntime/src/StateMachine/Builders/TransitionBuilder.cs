/*
 * Holds the parts of one transition, each set by a separate call. Every call overwrites the
 * previous value except AddCommand, which appends. Build can be called for any robot and yields a
 * new Transition each time.
 */
using LORNEREX.Runtime.StateMachine.HSM;
using LORNEREX.Runtime.StateMachine.Unit;

namespace LORNEREX.Runtime.StateMachine.Builders
{
    /// <summary>
    /// Collects one transition's target, event, condition and commands; the owning StateBuilder
    /// builds it for its robot.
    /// </summary>
    public class TransitionBuilder
    {
        private readonly CommandsData _commandsData = new CommandsData();
        private string _debugId;
        private string _nextStateId;
        private string _eventId;
        private string _condition;
        private string _nextStateLabel;

        public void AddDebugId(string debugId)
        {
            _debugId = debugId;
        }

        /// <summary>
        /// An empty or null event leaves a transition that Activate never subscribes, so it can
        /// never fire.
        /// </summary>
        public void ToNextStateOnEvent(string nextStateId, string eventId)
        {
            _nextStateId = nextStateId;
            _eventId = eventId;
        }

        /// <summary>
        /// Leaving the condition unset or blank makes IsConditionMet return true.
        /// </summary>
        public void WithCondition(string condition)
        {
            _condition = condition;
        }

        public void AddNextStateLabel(string nextStateLabel)
        {
            _nextStateLabel = nextStateLabel;
        }

        public void AddCommand(string moduleName, string commandName, string parameters)
        {
            _commandsData.AddCommandStorage(moduleName, commandName, parameters);
        }

        public Transition Build(Robot robot)
        {
            return new Transition(robot, _debugId, _eventId, _nextStateId, _nextStateLabel, _condition,
                _commandsData.GetAllCommandStorage());
        }
    }
}
