/*
 * Contract for editing nodes by string id: parenting, size refresh, commands, renaming,
 * covered-mode toggling, deletion and clearing the whole graph.
 */
using System.Collections.Generic;

namespace LORNEREX.Runtime.BehaviourEditor
{
    public interface IEditorNodesController
    {
        void SetParent(string nodeId, string newParentId);
        void RemoveParent(string nodeId);
        void RefreshSizeForced(string nodeId);
        void RefreshSize(string nodeId);
        
        void AddCommand(string nodeId, CommandModel model);
        /// <summary>
        /// ReplaceCommand receives both the old and new models plus an index.
        /// </summary>
        void ReplaceCommand(string nodeId, CommandModel oldModel, CommandModel newModel, int index);
        void RemoveCommand(string nodeId, CommandModel model);
        
        void ClearGraph();
        void DeleteNode(string nodeId);
        void RenameNode(string nodeId);
        void ToggleCoveredMode(string nodeId);
        
        HashSet<RuntimeNodeEditor.Node> GetParentsByInternalId(string internalNodeId);
    }
}
