/*
 * Serializable node of a hierarchical state machine holding its ID, label, inner commands,
 * outgoing transitions, metadata and an optional nested HsmData. Properties have private setters
 * over serialized backing fields, so outside code sets them only through the constructor or Unity
 * deserialization.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.StateMachine.FsmConvertor;
using LORNEREX.Runtime.StateMachine.HSM.Utilities;
using UnityEngine;
using ParseHelper = LORNEREX.Runtime.StateMachine.HSM.Utilities.ParseHelper;

namespace LORNEREX.Runtime.StateMachine.Data
{
    [System.Serializable]
    public class StateData
    {
        [field: SerializeField] public string ID { get; private set; }
        [field: SerializeField] public string Label { get; private set; }
        [field: SerializeField] public HsmData SubHsmData { get; private set; }
        [field: SerializeField] public ParseHelper.InnerCommands InnerCommands { get; private set; }
        [field: SerializeField] public List<TransitionData> Lines { get; private set; }
        [field: SerializeField] public StateMetaData MetaData { get; private set; }

        /// <summary>
        /// A state counts as a group exactly when it has a nested sub-machine.
        /// </summary>
        public bool IsGroup => SubHsmData != null;
        
        public StateData(string id, string label, ParseHelper.InnerCommands innerCommands,
            List<TransitionData> lines, StateMetaData metaData, HsmData hsmData = null)
        {
            ID = id;
            Label = label;
            SubHsmData = hsmData;
            Lines = lines;
            MetaData = metaData;
            InnerCommands = innerCommands;
        }

        public void AddTransitionData(TransitionData transitionData)
        {
            // Only transitions leaving this node are accepted; Lines must be the non-null list
            // passed to the constructor.
            if (ID != transitionData.FromNode)
            {
                throw new System.Exception("Id node and IdFrom in line is different");
            }
            
            Lines.Add(transitionData);
        }
    }
}
