/*
 * Finds a StateData by ID anywhere in an HsmData tree, including nested sub-machines, and throws
 * if no node matches.
 */
using System.Collections.Generic;

namespace LORNEREX.Runtime.StateMachine.Data
{
    public static class HsmDataHelper
    {
        public static StateData GetStateDataById(this HsmData hsmData, string nodeId)
        {
            if (TryFindEntryStateDataById(nodeId, hsmData.Nodes, out var stateData) == false)
            {
                throw new System.Exception("cant find entry node data");
            }

            return stateData;
        }

        /// <summary>
        /// Depth-first search: each node's ID is checked before descending into its SubHsmData, and
        /// the first match in list order wins, so a duplicate ID resolves to the earliest one
        /// reached.
        /// </summary>
        private static bool TryFindEntryStateDataById(string entryNodeId, List<StateData> hsmDataNodes, 
            out StateData entryStateData)
        {
            entryStateData = null;
            
            foreach (var stateData in hsmDataNodes)
            {
                if (stateData.ID == entryNodeId)
                {
                    entryStateData = stateData;
                    return true;
                }

                if (stateData.SubHsmData != null && TryFindEntryStateDataById(entryNodeId, stateData.SubHsmData.Nodes,
                    out entryStateData))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
