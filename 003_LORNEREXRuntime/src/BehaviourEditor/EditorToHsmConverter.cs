/*
 * Turns the nodes and connections currently in the editor into HsmData. Convert first groups
 * connection ids by their source node. It then gives every node a hierarchical id built from its
 * ancestors' ids, and walks the root nodes recursively into StateData with transitions and nested
 * sub-machines. Last, it fills in the entry node, the entry marker position and the graph name.
 * Both dictionaries persist between calls: the connection table is cleared each time, while id
 * mappings are overwritten.
 */
using System.Collections.Generic;
using System.Linq;
using LORNEREX.Runtime.StateMachine.Data;
using LORNEREX.Runtime.StateMachine.FsmConvertor;
using LORNEREX.Runtime.StateMachine.HSM.Utilities;
using UnityEngine;
using ParseHelper = LORNEREX.Runtime.StateMachine.HSM.Utilities.ParseHelper;

namespace LORNEREX.Runtime.BehaviourEditor
{
    public sealed class EditorToHsmConverter : IEditorToHsmConverter
    {
        private readonly IEditorNodesDatabase _database;
        private readonly IEditorConnectionsController _connectionsController;
        private readonly EntryNodeController _entryNodeController;
        private readonly IGraphNameProvider _graphNameProvider;
        /// <summary>
        /// Maps a source node id to the ids of the connections leaving it; PrepareTransitionsInfo
        /// rebuilds it on every Convert.
        /// </summary>
        private readonly Dictionary<string, List<string>> _connectionsFromNode = new Dictionary<string, List<string>>();
        /// <summary>
        /// Maps an editor node id to its id in the produced state machine.
        /// </summary>
        private readonly Dictionary<string, string> _idMapping = new Dictionary<string, string>();

        public EditorToHsmConverter(IEditorNodesDatabase database, IEditorConnectionsController connectionsController,
            EntryNodeController entryNodeController, IGraphNameProvider graphNameProvider)
        {
            _database = database;
            _connectionsController = connectionsController;
            _entryNodeController = entryNodeController;
            _graphNameProvider = graphNameProvider;
        }

        public HsmData Convert()
        {
            PrepareTransitionsInfo();
            
            var rootNodes = new List<EditorNode>();
            foreach (var node in _database.All)
            {
                // Nodes without a parent form the top level of the machine; their children are
                // reached through recursion.
                if (!node.HasParent())
                {
                    rootNodes.Add(node);
                }
            }

            BuildNewIds(rootNodes.Select(node => node.Id), string.Empty);
            HsmData hsm = CreateStateMachine(rootNodes);

            // The entry marker's target is stored by its mapped id, or as an empty string when
            // nothing is connected to the entry point.
            hsm.EnterNode = _entryNodeController.HasEntryPoint() ? _idMapping[_entryNodeController.ConnectedPoint] : string.Empty;
            hsm.EntryNodePosition = _entryNodeController.EntryView.Position;
            hsm.Name = _graphNameProvider.Name;
            return hsm;
        }

        private void PrepareTransitionsInfo()
        {
            _connectionsFromNode.Clear();
            foreach (var connection in _connectionsController.All)
            {
                string fromId = connection.FromNodeId;
                // Connections leaving the entry marker are not transitions; the entry is saved as
                // EnterNode instead.
                if (fromId == _entryNodeController.EntryID)
                {
                    continue;
                }

                if (!_connectionsFromNode.ContainsKey(fromId))
                {
                    _connectionsFromNode[fromId] = new List<string>(2);
                }
                _connectionsFromNode[fromId].Add(connection.Id);
            }
        }

        /// <summary>
        /// Works depth-first. A root A keeps the id A, its child B becomes A followed by
        /// HsmUtility.LevelDelimiter and B, and B's children take that id plus the delimiter as
        /// their prefix.
        /// </summary>
        private void BuildNewIds(IEnumerable<string> elements, string newIdPrefix)
        {
            foreach (string elementId in elements)
            {
                string newId = newIdPrefix + elementId;
                _idMapping[elementId] = newId;
                var element = _database.Get(elementId);
                BuildNewIds(element.Children, newId + HsmUtility.LevelDelimiter);
            }
        }

        private HsmData CreateStateMachine(IEnumerable<EditorNode> nodesInfo)
        {
            HsmData hsm = new HsmData();
            var nodes = new List<StateData>();
            foreach (EditorNode info in nodesInfo)
            {
                nodes.Add(CreateNode(info));
            }

            hsm.Nodes = nodes;
            return hsm;
        }

        private StateData CreateNode(EditorNode node)
        {
            string name = node.Label;
            string id = _idMapping[node.Id];

            // The node's commands are reordered and sorted in place before they are read, so the
            // saved order follows that sort.
            node.UpdateCommandOrder();
            node.Commands.SortAllCommands();
            ParseHelper.InnerCommands commands = node.Commands;
            List<TransitionData> lines = GetLines(node.Id);

            var editorNodeView = node.View as EditorNodeView;
            // The panel's local position and size go into the state's metadata; this cast expects
            // every node's view to be an EditorNodeView.
            var meta = new StateMetaData(editorNodeView.PanelRect.localPosition, editorNodeView.PanelRect.sizeDelta);
            HsmData subHsm = null;
            if (node.HasChildren())
            {
                var subHsmInfo = _database.GetChildren(node.Id);
                subHsm = CreateStateMachine(subHsmInfo);
            }
            return new StateData(id, name, commands, lines, meta, subHsm);
        }

        private List<TransitionData> GetLines(string fromId)
        {
            var transitions = new List<TransitionData>();

            if (!_connectionsFromNode.ContainsKey(fromId))
            {
                return transitions;
            }

            foreach (string connectionId in _connectionsFromNode[fromId])
            {
                ConnectionModel connection = _connectionsController.Get(connectionId);
                // Both ends go through the id mapping, so the target node must be one of the nodes
                // mapped in BuildNewIds.
                var transition = new TransitionData(_idMapping[fromId], _idMapping[connection.ToNodeId],
                                                    connection.EventName, connection.Condition, connection.Commands);
                transitions.Add(transition);
            }

            return transitions;
        }
    }
}
