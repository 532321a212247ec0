/*
 * Rebuilds the editor graph from HsmData. Build clears the old graph, builds the entry marker and
 * creates nodes recursively, creating each group's children before the group itself is registered
 * and resized. It then connects the transitions collected along the way, positions the entry
 * marker and asks the graph to redraw. Nodes are tracked by their state-machine id, so
 * transitions, which refer to those ids, can be mapped to the editor ids the factory creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LORNEREX.Runtime.StateMachine.Data;
using LORNEREX.Runtime.StateMachine.FsmConvertor;
using LORNEREX.Runtime.StateMachine.HSM.Utilities;
using BRAMENEX.LogService;
using UnityEngine;
using ParseHelper = LORNEREX.Runtime.StateMachine.HSM.Utilities.ParseHelper;

namespace LORNEREX.Runtime.BehaviourEditor
{
    public sealed class GraphBuilder : IGraphBuilder
    {
        /// <summary>
        /// Maps a state-machine node id to the editor node created for it. SetupNodes fills it;
        /// SetupConnections and the entry placement read it.
        /// </summary>
        private readonly Dictionary<string, EditorNode> _nodes = new Dictionary<string, EditorNode>();
        /// <summary>
        /// Transitions of all created nodes. They are connected only after every node exists, so
        /// targets inside other groups are found.
        /// </summary>
        private readonly List<TransitionData> _connections = new List<TransitionData>();
        private readonly IGraphProvider _graphProvider;
        private readonly IEditorNodesController _nodesController;
        private readonly IEditorConnectionsController _connectionsController;
        private readonly IEditorNodesFactory _factory;
        private readonly EntryNodeController _entryNodeController;
        private readonly IActionVariantsProvider _actionVariantsProvider;

        private string _entryPointId;

        /// <summary>
        /// Vertical gap between the entry marker and its node when no saved marker position exists.
        /// </summary>
        private readonly Vector2 offset = new Vector2(0, 120);

        public GraphBuilder(IGraphProvider graphProvider, IEditorNodesController nodesController,
            IEditorConnectionsController connectionsController, IEditorNodesFactory factory,
            EntryNodeController entryNodeController, IActionVariantsProvider actionVariantsProvider)
        {
            _graphProvider = graphProvider;
            _nodesController = nodesController;
            _connectionsController = connectionsController;
            _factory = factory;
            _entryNodeController = entryNodeController;
            _actionVariantsProvider = actionVariantsProvider;
        }

        public void Build(HsmData hsm)
        {
            ClearCurrentGraph();
            _entryPointId = hsm.EnterNode;
            _entryNodeController.Build();
            SetupNodes(hsm, 0, string.Empty);
            SetupConnections();
            // A saved non-zero marker position wins. Otherwise the marker goes above the top-level
            // node holding the entry: a node at (200, 50) with height 80 puts it at (200, 50 + 120
            // + 40) = (200, 210).
            if (hsm.EntryNodePosition != Vector2.zero)
            {
                _entryNodeController.EntryView.PanelRect.anchoredPosition = hsm.EntryNodePosition;
            }
            else if (_entryPointId != string.Empty)
            {
                // Taking the part before the first "::" picks the top-level node of a nested entry
                // id.
                var firstId = _entryPointId.Split("::", StringSplitOptions.None).First();
                _entryNodeController.EntryView.PanelRect.anchoredPosition = _nodes[firstId].View.PanelRect.anchoredPosition + offset + _nodes[firstId].View.PanelRect.sizeDelta.y / 2 * Vector2.up;
            }
            _graphProvider.Graph.RequestUpdateDrawing();
        }

        private void ClearCurrentGraph()
        {
            _entryNodeController.Clear();
            _connectionsController.Clear();
            _nodesController.ClearGraph();
            _nodes.Clear();
            _connections.Clear();
        }

        private void SetupNodes(HsmData hsm, int level, string parent)
        {
            // Levels 0 to 4 are built; anything nested deeper is logged as an error and not
            // created.
            if (level >= 5)
            {
                LogService.Log<GraphBuilder>($"Reached max recursion depth in FSM setup. Aborting!", LogLevel.Error);
                return;
            }

            if (hsm?.Nodes == null || hsm.Nodes.Count == 0)
            {
                return;
            }

            foreach (var hsmNode in hsm.Nodes)
            {
                ProcessNode(hsmNode, level, parent);
            }
        }

        private void ProcessNode(StateData hsmNode, int level, string parent)
        {
            // A group whose sub-machine is missing or empty gets no child nodes.
            bool hasSubHSM = hsmNode.IsGroup && hsmNode.SubHsmData?.Nodes != null && hsmNode.SubHsmData.Nodes.Count > 0;
            var info = _factory.CreateFromStateWithParent(hsmNode, parent);
            if (hasSubHSM)
            {
                // Children are created before this node is stored and resized, so they already
                // exist when RefreshSize runs.
                SetupNodes(hsmNode.SubHsmData, level + 1, info.Id);
            }

            _nodes[hsmNode.ID] = info;
            _connections.AddRange(hsmNode.Lines);
            _nodesController.RefreshSize(info.Id);
            // The entry link is matched on the full id, so an entry at any nesting level gets
            // connected.
            if (hsmNode.ID == _entryPointId)
            {
                _entryNodeController.ConnectedPoint = info.Id;
                _connectionsController.Connect(_entryNodeController.EntryID, info.Id);
            }
        }

        private void SetupConnections()
        {
            foreach (var hsmConnection in _connections)
            {
                string id1 = hsmConnection.FromNode;
                string id2 = hsmConnection.ToNode;

                // A transition is dropped with no connection when either end was not created, for
                // example because it lies beyond the depth limit.
                if (_nodes.ContainsKey(id1) && _nodes.ContainsKey(id2))
                {
                    var from = _nodes[id1];
                    var to = _nodes[id2];

                    string fromId = from.Id;
                    string toId = to.Id;
                    ConnectionModel connection = _connectionsController.Connect(fromId, toId);

                    // An unknown event leaves this transition's connection with no event; later
                    // transitions are still built.
                    if (!_actionVariantsProvider.HasEvent(hsmConnection.EventName))
                    {
                        continue;
                    }
                    connection.EventName = hsmConnection.EventName;

                    // The condition is kept only if every space-separated token passes
                    // HasVariable; otherwise the connection keeps no condition.
                    if (hsmConnection.Condition.Split(' ').All(variable => _actionVariantsProvider.HasVariable(variable)))
                    {
                        connection.Condition = hsmConnection.Condition;
                    }

                    // Commands that HasCommand rejects are filtered out one by one, and the rest
                    // keep their order.
                    connection.Commands.AddRange(hsmConnection.Commands.Where((ParseHelper.CommandData command) => _actionVariantsProvider.HasCommand(command)));
                }
            }
        }
    }
}
