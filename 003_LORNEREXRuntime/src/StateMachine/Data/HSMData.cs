/*
 * Holds one parsed state machine: its name, entry target state id, states and entry node position.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LORNEREX.Runtime.StateMachine.Data
{
    public class HsmData
    {
        public string Name;
        public string EnterNode;
        public List<StateData> Nodes;//Inner HSM
        public Vector2 EntryNodePosition = Vector2.zero;
    }
}
