/*
 * Serializable state-machine edge from FromNode to ToNode, tied to an event name and a condition
 * string, carrying parsed commands and optional metadata that defaults to null. TransitionMetaData
 * holds two 2D points, Source and Target, both starting at zero.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.StateMachine.HSM.Utilities;
using UnityEngine;
using ParseHelper = LORNEREX.Runtime.StateMachine.HSM.Utilities.ParseHelper;

namespace LORNEREX.Runtime.StateMachine.Data
{
    [System.Serializable]
    public class TransitionData
    {
        [field: SerializeField] public string FromNode { get; private set; }
        [field: SerializeField] public string ToNode { get; private set; }
        [field: SerializeField] public string EventName { get; private set; }
        [field: SerializeField] public string Condition { get; private set; }
        [field: SerializeField] public List<ParseHelper.CommandData> Commands { get; private set; }
        [field: SerializeField] public TransitionMetaData TransitionMetaData { get; private set; }

        /// <summary>
        /// StateData.AddTransitionData accepts this object only when fromNode equals that state's
        /// ID.
        /// </summary>
        public TransitionData(string fromNode, string toNode, string eventName,string condition, 
            List<ParseHelper.CommandData> commands, TransitionMetaData transitionMetaData = null)
        {
            FromNode = fromNode;
            ToNode = toNode;
            EventName = eventName;
            Condition = condition;
            Commands = commands;
            TransitionMetaData = transitionMetaData;
        }
    }

    public class TransitionMetaData
    {
        public Vector2 Source = Vector2.zero;
        public Vector2 Target = Vector2.zero;
    }
}
