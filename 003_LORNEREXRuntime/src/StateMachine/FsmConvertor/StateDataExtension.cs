/*
 * Extension helpers that count a state's child states, treating a null state, sub-HSM or node list
 * as zero children.
 */
using LORNEREX.Runtime.StateMachine.Data;

namespace LORNEREX.Runtime.StateMachine.FsmConvertor
{
    public static class StateDataExtension
    {
        public static bool HasChildren( this StateData hsm)
        {
            return GetChildrenCount(hsm) > 0;
        }

        public static int GetChildrenCount(this StateData hsm)
        {
            int? childrenCount  = hsm?.SubHsmData?.Nodes?.Count;
            return childrenCount ?? 0;
        }
    }
}
