/*
 * Tracks which state in a flat list of top-level states is active, and switches between them by
 * hierarchical id. SetEnterState resolves an id to the first listed state that has that id or is
 * its parent. It exits the old state, enters the new one, then passes the full id down so the
 * state can choose its sub-state. SetExitCurrent leaves the machine with no active state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LORNEREX.Runtime.StateMachine.Unit;

namespace LORNEREX.Runtime.StateMachine.HSM
{
    [Serializable]
    public class HierarchicalStateMachine
    {
        public IEnumerable<State> States => _states;

        private readonly Robot _robot;

        private State _currentState;

        public HierarchicalStateMachine(Robot robot)
        {
            _robot = robot;
        }

        private readonly List<State> _states = new List<State>();

        public void AddStates(List<State> states)
        {
            _states.AddRange(states);
        }

        public void AddState(State state)
        {
            _states.Add(state);
        }

        public void SetEnterState(string id)
        {
            if (string.IsNullOrEmpty(id)) return;

            // Asking for the active state's own id restarts it: exit then enter, with no sub-state
            // call.
            if (_currentState is not null && _currentState.ID == id)
            {
                _currentState.Exit(_robot);
                _currentState.Enter(_robot);
                return;
            }

            var index = _states.FindIndex(state => state.ID == id ||
                                                   Utilities.HsmUtility.IsParentOfNextState(state.ID, id));
            if (index == -1) return;

            var nextState = _states[index];

            // Example: with n0 active and id n0::n1, the lookup matches n0 as the parent. Only the
            // sub-state changes, and n0 is neither exited nor entered.
            if (_currentState == nextState)
            {
                _currentState.SetEnterSubState(id);
                return;
            }

            _currentState?.Exit(_robot);

            _currentState = nextState;


            _currentState.Enter(_robot);
            _currentState.SetEnterSubState(id);
        }

        public void SetExitCurrent()
        {
            _currentState?.Exit(_robot);
            _currentState = null;
        }
    }
}
