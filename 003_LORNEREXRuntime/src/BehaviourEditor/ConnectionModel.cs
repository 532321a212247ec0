/*
 * Data for a transition between two nodes. The ids of both ends and the list reference are fixed,
 * while the event name and the optional, possibly null, condition can be changed. Because the
 * field is readonly, only the list reference is fixed: callers can still add or remove commands in
 * the shared list.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using ParseHelper = LORNEREX.Runtime.StateMachine.HSM.Utilities.ParseHelper;

namespace LORNEREX.Runtime.BehaviourEditor
{
    using LORNEREX.Runtime.StateMachine.HSM.Utilities;

    public sealed class ConnectionModel
    {
        public readonly string Id;
        public string EventName;
        public string Condition;
        public readonly string FromNodeId;
        public readonly string ToNodeId;
        public readonly List<ParseHelper.CommandData> Commands;

        public ConnectionModel(string id, string eventName, [CanBeNull] string condition, 
            string fromNodeId, string toNodeId, List<ParseHelper.CommandData> commands)
        {
            Id = id;
            EventName = eventName;
            Condition = condition;
            FromNodeId = fromNodeId;
            ToNodeId = toNodeId;
            Commands = commands;
        }
    }
}
