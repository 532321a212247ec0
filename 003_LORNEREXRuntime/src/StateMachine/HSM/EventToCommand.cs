/*
 * Binds one event id to a fixed array of stored commands. Activate subscribes to the robot's local
 * event bus as a State subscriber, and Deactivate removes that subscription with the same
 * arguments. Receive logs the event, then replays each command in array order. AddLogger must be
 * called before the first event arrives, because Receive logs without a null check.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.StateMachine.EventBus;
using LORNEREX.Runtime.StateMachine.Logger;
using LORNEREX.Runtime.StateMachine.Unit;

namespace LORNEREX.Runtime.StateMachine.HSM
{
    public class EventToCommand : ISubscriber
    {
        public string EventId { get; }

        private readonly CommandStorage[] _commands;
        private readonly Robot _robot;
        /// <summary>
        /// The bus is read through the robot on each use, not cached when the object is built.
        /// </summary>
        private LocalEventBus EventBus => _robot.EventBus;

        private UnitLogger _unitLogger;
        
        public IEnumerable<CommandStorage> Commmans => _commands;

        public EventToCommand(Robot robot,string eventId, CommandStorage[] commands)
        {
            _robot = robot;
            EventId = eventId;
            _commands = commands;
        }

        public void AddLogger(UnitLogger unitLogger)
        {
            _unitLogger = unitLogger;
        }

        public void Activate()
        {
            EventBus.Subscribe(EventId, this, SubscriberType.State);
        }

        public void Deactivate()
        {
            EventBus.Unsubscribe(EventId, this, SubscriberType.State);
        }

        public bool Receive(string parameters = "")
        {
            _unitLogger.Log("RECEIVE EVENT IN CURRENT STATE "+EventId);
            foreach (var command in _commands)
            {
                command.Make(_robot);
            }

            return false;
        }
    }
}
