using System;
using System.Collections.Generic;
using System.Globalization;
using LORNEREX.Runtime.StateMachine.EventBus;
using LORNEREX.Runtime.StateMachine.Logger;
using LORNEREX.Runtime.StateMachine.ModuleSystem.ConstNames;
using LORNEREX.Runtime.StateMachine.Unit;
using UnityEngine;
using ParseHelper = LORNEREX.Runtime.StateMachine.HSM.Utilities.ParseHelper;

namespace LORNEREX.Runtime.StateMachine.HSM
{
    /// <summary>
    /// An edge of the state tree. While its source state is active it listens for EventId on the
    /// robot's bus; when the condition in Parameters holds it asks the source state to switch to
    /// NextStateId, running Commands between the exit and the enter.
    /// </summary>
    public class Transition : ISubscriber
    {
        private readonly Robot _robot;
        private readonly CommandStorage[] _commands;
        private State _owner;
        private UnitLogger _unitLogger;

        public string DebugId { get; }
        public string EventId { get; }
        public string NextStateId { get; }
        public string NextStateLabel { get; }
        /// <summary>
        /// Condition text "left op right", each operand a number or a robot variable such as
        /// "Counter.Value"; empty means always.
        /// </summary>
        public string Parameters { get; }
        public IEnumerable<CommandStorage> Commands => _commands;

        public Transition(Robot robot, string debugId, string eventId, string nextStateId, string nextStateLabel,
            string parameters, CommandStorage[] commands)
        {
            _robot = robot;
            DebugId = debugId;
            EventId = eventId;
            NextStateId = nextStateId;
            NextStateLabel = nextStateLabel;
            Parameters = parameters;
            _commands = commands ?? Array.Empty<CommandStorage>();
        }

        internal void SetOwner(State owner)
        {
            _owner = owner;
        }

        public void AddLogger(UnitLogger unitLogger)
        {
            _unitLogger = unitLogger;
        }

        /// <summary>
        /// A transition without an event never fires, so it is not subscribed.
        /// </summary>
        public void Activate()
        {
            if (!string.IsNullOrEmpty(EventId))
                _robot.EventBus.Subscribe(EventId, this, SubscriberType.Transition);
        }

        public void Deactivate()
        {
            if (!string.IsNullOrEmpty(EventId))
                _robot.EventBus.Unsubscribe(EventId, this, SubscriberType.Transition);
        }

        /// <summary>
        /// Returns true when the transition takes the event, which stops the other transitions
        /// waiting for it.
        /// </summary>
        public bool Receive(string parameters = "")
        {
            if (_owner == null || !_owner.IsActive || !IsConditionMet())
                return false;

            _unitLogger?.Log("TRANSITION " + DebugId + " ON " + EventId + " TO " + NextStateLabel);
            _owner.Fire(this);
            return true;
        }

        internal void MakeCommands()
        {
            foreach (var command in _commands)
            {
                command.Make(_robot);
            }
        }

        public bool IsConditionMet()
        {
            if (string.IsNullOrWhiteSpace(Parameters))
                return true;

            if (!ParseHelper.StateParseHelper.TrySplitCondition(Parameters, out string left, out string operation, out string right)
                || !TryGetOperand(left, out float leftValue)
                || !TryGetOperand(right, out float rightValue))
            {
                return false;
            }

            switch (operation)
            {
                case OperationNames.Less: return leftValue < rightValue;
                case OperationNames.Greater: return leftValue > rightValue;
                case OperationNames.LessOrEqual: return leftValue <= rightValue;
                case OperationNames.GreaterOrEqual: return leftValue >= rightValue;
                case OperationNames.Equal: return Mathf.Approximately(leftValue, rightValue);
                case OperationNames.NotEqual: return !Mathf.Approximately(leftValue, rightValue);
                default: return false;
            }
        }

        /// <summary>
        /// A number (either decimal separator) is a literal; anything else is a robot variable. An
        /// unknown variable makes the whole condition false.
        /// </summary>
        private bool TryGetOperand(string token, out float value)
        {
            if (float.TryParse(token.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                return true;

            return _robot.TryGetLocalVariable(token, out value) && !float.IsNaN(value);
        }
    }
}
