using System;
using System.Collections.Generic;
using LORNEREX.Runtime.StateMachine.Logger;
using LORNEREX.Runtime.StateMachine.Unit;

namespace LORNEREX.Runtime.StateMachine.HSM
{
    /// <summary>
    /// A node of the robot's state tree. Entering runs the enter commands and activates the
    /// state's event commands and transitions, then enters one child: the one on the way to the id
    /// given to SetEnterSubState, else the first. Exiting leaves the active child first. Enters
    /// and transitions started while another one runs (an event raised by a command) wait in the
    /// root's queue until it has finished.
    /// </summary>
    public class State
    {
        private readonly Robot _robot;
        private readonly State[] _childStates;
        private readonly CommandStorage[] _enterCommands;
        private readonly CommandStorage[] _exitCommands;
        private readonly EventToCommand[] _eventToCommands;
        private readonly Transition[] _transitions;
        private readonly Queue<Action> _pending = new Queue<Action>();
        private State _parent;
        private State _activeChild;
        private bool _isDispatching;
        private UnitLogger _unitLogger;

        public string ID { get; }
        public string Label { get; }
        public bool IsActive { get; private set; }
        /// <summary>
        /// The entered child, or null for a leaf or a state that is not entered.
        /// </summary>
        public State ActiveChild => _activeChild;
        public IEnumerable<State> ChildStates => _childStates;
        public IEnumerable<CommandStorage> EnterCommands => _enterCommands;
        public IEnumerable<CommandStorage> ExitCommands => _exitCommands;
        public IEnumerable<EventToCommand> EventToCommand => _eventToCommands;
        public IEnumerable<Transition> Transition => _transitions;

        private State Root => _parent == null ? this : _parent.Root;

        public State(Robot robot, string id, string label, CommandStorage[] enterCommands,
            CommandStorage[] exitCommands, EventToCommand[] eventToCommands, Transition[] transitions,
            State[] childStates)
        {
            _robot = robot;
            ID = id;
            Label = label;
            _enterCommands = enterCommands ?? Array.Empty<CommandStorage>();
            _exitCommands = exitCommands ?? Array.Empty<CommandStorage>();
            _eventToCommands = eventToCommands ?? Array.Empty<EventToCommand>();
            _transitions = transitions ?? Array.Empty<Transition>();
            _childStates = childStates ?? Array.Empty<State>();

            foreach (var transition in _transitions)
            {
                transition.SetOwner(this);
            }

            foreach (var child in _childStates)
            {
                child._parent = this;
            }
        }

        public void AddLogger(UnitLogger unitLogger)
        {
            _unitLogger = unitLogger;

            foreach (var eventToCommand in _eventToCommands)
            {
                eventToCommand.AddLogger(unitLogger);
            }

            foreach (var transition in _transitions)
            {
                transition.AddLogger(unitLogger);
            }

            foreach (var child in _childStates)
            {
                child.AddLogger(unitLogger);
            }
        }

        public void Enter(Robot robot)
        {
            Dispatch(() => EnterInternal(robot, null));
        }

        /// <summary>
        /// Makes the child on the way to id (the first child for an own or unknown id) the active
        /// one, entering the states down to id. A child already on that way is kept without Exit or
        /// Enter. Works on the never-entered root too, which is how a Robot starts its tree.
        /// </summary>
        public void SetEnterSubState(string id)
        {
            Dispatch(() => EnterSubStateInternal(_robot, id));
        }

        /// <summary>
        /// Leaves the active child first, then stops listening and runs the exit commands, so
        /// events raised by them no longer reach this state.
        /// </summary>
        public void Exit(Robot robot)
        {
            ExitActiveChild(robot);

            if (!IsActive)
                return;

            IsActive = false;

            foreach (var transition in _transitions)
            {
                transition.Deactivate();
            }

            foreach (var eventToCommand in _eventToCommands)
            {
                eventToCommand.Deactivate();
            }

            _unitLogger?.Log("EXIT STATE " + Label);

            foreach (var command in _exitCommands)
            {
                command.Make(robot);
            }
        }

        internal void Fire(Transition transition)
        {
            Dispatch(() => PerformTransition(transition));
        }

        private void EnterInternal(Robot robot, string subStateId)
        {
            if (!IsActive)
            {
                IsActive = true;
                _unitLogger?.Log("ENTER STATE " + Label);

                // Listening starts before the enter commands, so an event they raise at once is
                // not missed; a transition it fires waits until this enter has finished.
                foreach (var eventToCommand in _eventToCommands)
                {
                    eventToCommand.Activate();
                }

                foreach (var transition in _transitions)
                {
                    transition.Activate();
                }

                foreach (var command in _enterCommands)
                {
                    command.Make(robot);
                }
            }

            EnterSubStateInternal(robot, subStateId);
        }

        private void EnterSubStateInternal(Robot robot, string id)
        {
            State next = FindChildOnPath(id) ?? _activeChild ?? (_childStates.Length > 0 ? _childStates[0] : null);

            if (next == null)
                return;

            if (next == _activeChild)
            {
                next.EnterSubStateInternal(robot, id);
                return;
            }

            ExitActiveChild(robot);
            _activeChild = next;
            next.EnterInternal(robot, id);
        }

        private void ExitActiveChild(Robot robot)
        {
            if (_activeChild == null)
                return;

            State child = _activeChild;
            _activeChild = null;
            child.Exit(robot);
        }

        /// <summary>
        /// Leaves everything below the closest state holding both ends (external: a transition to
        /// itself, a parent or a child leaves and re-enters the source), runs the transition's
        /// commands and enters the states down to the target. Skipped if this state was left
        /// while the transition waited.
        /// </summary>
        private void PerformTransition(Transition transition)
        {
            if (!IsActive)
                return;

            State root = Root;
            State target = root.Find(transition.NextStateId);

            if (target == null)
            {
                _unitLogger?.Log("CANT FIND STATE " + transition.NextStateId);
                return;
            }

            State domain = CommonAncestor(this, target);
            if (domain == this || domain == target)
            {
                domain = domain._parent;
            }

            if (domain == null)
            {
                root.Exit(_robot);
                transition.MakeCommands();
                root.EnterInternal(_robot, target.ID);
                return;
            }

            domain.ExitActiveChild(_robot);
            transition.MakeCommands();
            domain.EnterSubStateInternal(_robot, target.ID);
        }

        private State FindChildOnPath(string id)
        {
            if (string.IsNullOrEmpty(id))
                return null;

            foreach (var child in _childStates)
            {
                if (child.Find(id) != null)
                    return child;
            }

            return null;
        }

        private State Find(string id)
        {
            if (ID == id)
                return this;

            foreach (var child in _childStates)
            {
                State found = child.Find(id);
                if (found != null)
                    return found;
            }

            return null;
        }

        private static State CommonAncestor(State first, State second)
        {
            var ancestors = new HashSet<State>();
            for (State state = first; state != null; state = state._parent)
            {
                ancestors.Add(state);
            }

            for (State state = second; state != null; state = state._parent)
            {
                if (ancestors.Contains(state))
                    return state;
            }

            return null;
        }

        private void Dispatch(Action action)
        {
            State root = Root;
            root._pending.Enqueue(action);

            if (root._isDispatching)
                return;

            root._isDispatching = true;
            try
            {
                while (root._pending.Count > 0)
                {
                    root._pending.Dequeue().Invoke();
                }
            }
            finally
            {
                root._isDispatching = false;
                root._pending.Clear();
            }
        }
    }
}
