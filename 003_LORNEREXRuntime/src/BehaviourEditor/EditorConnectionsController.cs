/*
 * Keeps the editor's connection models in step with the node graph and tracks which connection is
 * selected. It listens for clicks and new socket connections from the graph, checks each new
 * connection against the entry and node-hierarchy rules, and stores a model for it. It tells
 * listeners through three events when a connection is created, deleted or changes, including
 * selection changes. Initialize must run before graph events are handled, and Dispose removes the
 * same handlers. When a selection is cleared or deleted, its endpoints are remembered so that a
 * new connection sharing either endpoint can be selected automatically.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LORNEREX.Runtime.Music.Services;
using LORNEREX.Runtime.Sounds;
using LORNEREX.Runtime.StateMachine.HSM.Utilities;
using LORNEREX.Runtime.Statistics;
using RuntimeNodeEditor;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;
using ParseHelper = LORNEREX.Runtime.StateMachine.HSM.Utilities.ParseHelper;

namespace LORNEREX.Runtime.BehaviourEditor
{
    public sealed class EditorConnectionsController : IEditorConnectionsController, IInitializable, IDisposable
    {
        public event Action<string> OnConnectionDeleted;
        public event Action<string> OnConnectionCreated;
        public event Action<string> OnConnectionChanged;

        private readonly IGraphProvider _graphProvider;
        private readonly ISoundService _soundService;
        private readonly IStatistics _statistics;
        private readonly IEditorNodeSelectionController _selectionController;
        private readonly IEditorNodesDatabase _nodesDatabase;
        private readonly EntryNodeController _entryNodeController;
        /// <summary>
        /// Models keyed by the graph's connection id; All exposes its values and Get throws on an
        /// unknown id.
        /// </summary>
        private readonly Dictionary<string, ConnectionModel> _connectionModels;
        /// <summary>
        /// Scratch list shared by the bulk delete methods: ids are collected first because Delete
        /// removes entries from _connectionModels, which must not change while it is being
        /// enumerated; it is cleared after each use.
        /// </summary>
        private readonly List<string> _connectionForRemoving;
        /// <summary>
        /// Drag start time stored by StartConnectingWithoutWindow; OnSocketConnected compares
        /// against it to skip selecting a connection made by that drag.
        /// </summary>
        private float _connectingStartTimeForWindowSkip;

        /// <summary>
        /// Endpoints of the last selection that was cleared or deleted; used to pick up a
        /// connection that replaces it.
        /// </summary>
        private string _previousFrom;
        private string _previousTo;

        public EditorConnectionsController(IGraphProvider graphProvider, ISoundService soundService,
            IStatistics statistics, IEditorNodeSelectionController selectionController, IEditorNodesDatabase nodesDatabase,
            EntryNodeController entryNodeController)
        {
            _graphProvider = graphProvider;
            _soundService = soundService;
            _statistics = statistics;
            _selectionController = selectionController;
            _nodesDatabase = nodesDatabase;
            _entryNodeController = entryNodeController;
            _connectionModels = new Dictionary<string, ConnectionModel>();
            _connectionForRemoving = new List<string>();
        }

        /// <inheritdoc cref="IInitializable.Initialize"/>
        public void Initialize()
        {
            // Each subscription here has a matching removal in Dispose; the two lists must be kept
            // identical.
            _graphProvider.Events.OnConnectionPointerClickEvent += OnConnectionClick;
            _graphProvider.Events.OnSocketConnect += OnSocketConnected;

            // A selection change, a click on the empty graph or a click on a node all clear the
            // current connection selection.
            _selectionController.OnCommandSelectionChanged += TryRemoveSelectedConnection;
            _graphProvider.Events.OnGraphPointerClickEvent += TryRemoveSelectedConnection;
            _graphProvider.Events.OnNodePointerClickEvent += TryRemoveSelectedConnection;
        }

        /// <inheritdoc cref="IEditorConnectionsController.SelectedCondition" />
        public ConnectionModel SelectedCondition { get; private set; }

        /// <inheritdoc cref="IEditorConnectionsController.All"/>
        public IEnumerable<ConnectionModel> All => _connectionModels.Values;

        /// <inheritdoc cref="IEditorConnectionsController.Connect"/>
        public ConnectionModel Connect(string fromNodeId, string toNodeId)
        {
            EditorNode from = GetNode(fromNodeId);
            EditorNode to = GetNode(toNodeId);

            // The graph takes the target's input socket first and the source's output socket
            // second; the returned connId becomes the model key.
            Connection connection = _graphProvider.Graph.Connect(to.View.Input, from.View.Output, Time.realtimeSinceStartup, true);
            ConnectionModel newCondition = RegisterNewConnection(connection.connId, fromNodeId, toNodeId);

            // Example: after connection A→B is deselected, _previousFrom is A, so a later
            // Connect(A, C) with nothing selected becomes the selection.
            if (SelectedCondition == null && (_previousFrom == fromNodeId || _previousTo == toNodeId))
            {
                SelectedCondition = Get(connection.connId);
                OnConnectionChanged?.Invoke(connection.connId);
            }

            return newCondition;
        }

        /// <inheritdoc cref="IEditorConnectionsController.Get"/>
        public ConnectionModel Get(string guid) => _connectionModels[guid];

        /// <inheritdoc cref="IEditorConnectionsController.StartConnecting" />
        public void StartConnecting(string fromNodeId, bool isStart)
        {
            EditorNode fromNode = GetNode(fromNodeId);
            // isStart drags from the node's input socket, otherwise from its output socket.
            _graphProvider.Graph.StartConnectionCreating(isStart ? fromNode.View.Input : fromNode.View.Output, isStart);
            _selectionController.ResetSelection();
        }

        /// <inheritdoc cref="IEditorConnectionsController.StartConnectingWithoutWindow" />
        public void StartConnectingWithoutWindow(string fromNodeId, bool isStart = false)
        {
            StartConnecting(fromNodeId, isStart);
            // OnSocketConnected compares a finished connection's DraggingStartTime with this
            // value; within 0.01 seconds it does not select the connection.
            _connectingStartTimeForWindowSkip = _graphProvider.Graph.DraggingStartTime;
        }

        /// <inheritdoc cref="IEditorConnectionsController.StopConnecting" />
        public void StopConnecting(PointerEventData eventData)
        {
            _graphProvider.Graph.OnDragEnd(eventData);
        }

        /// <inheritdoc cref="IEditorConnectionsController.DeleteConnectionsOf"/>
        public void DeleteConnectionsOf(string nodeId)
        {
            foreach (var condition in All)
            {
                if (condition.FromNodeId == nodeId)
                {
                    _connectionForRemoving.Add(condition.Id);
                }

                // Checked separately from the FromNodeId test, so a connection whose ends are both
                // nodeId is queued twice.
                if (condition.ToNodeId == nodeId)
                {
                    _connectionForRemoving.Add(condition.Id);
                }
            }

            foreach (string id in _connectionForRemoving)
            {
                Delete(id);
            }

            _connectionForRemoving.Clear();
        }

        /// <inheritdoc cref="IEditorConnectionsController.DeleteConnections" />
        public void DeleteConnections(string fromNodeId, string toNodeId)
        {
            foreach (var condition in All)
            {
                if (condition.FromNodeId == fromNodeId && condition.ToNodeId == toNodeId)
                {
                    _connectionForRemoving.Add(condition.Id);
                }
            }

            foreach (string id in _connectionForRemoving)
            {
                Delete(id);
            }

            _connectionForRemoving.Clear();
        }

        /// <inheritdoc cref="IEditorConnectionsController.Delete"/>
        public void Delete(string id)
        {
            // The model is removed before the graph link; the selection is then cleared while
            // remembering its endpoints, so a replacement can be auto-selected.
            _connectionModels.Remove(id);
            _graphProvider.Graph.Disconnect(id);
            if (SelectedCondition != null && SelectedCondition.Id == id)
            {
                _previousFrom = SelectedCondition.FromNodeId;
                _previousTo = SelectedCondition.ToNodeId;
                SelectedCondition = null;
            }
            // OnConnectionChanged fires for every deletion, selected or not, and always before
            // OnConnectionDeleted.
            OnConnectionChanged?.Invoke(id);
            OnConnectionDeleted?.Invoke(id);
        }

        /// <inheritdoc cref="IEditorConnectionsController.Clear"/>
        public void Clear()
        {
            // ToArray takes a snapshot because Delete removes keys from the dictionary during the
            // loop.
            foreach (string id in _connectionModels.Keys.ToArray())
            {
                Delete(id);
            }
            _connectionModels.Clear();
        }

        /// <inheritdoc cref="IEditorConnectionsController.OnConnectionDataChanged"/>
        public void OnConnectionDataChanged()
        {
            if (SelectedCondition != null)
            {
                OnConnectionChanged?.Invoke(SelectedCondition.Id);
            }
        }

        /// <inheritdoc cref="IEditorConnectionsController.ClickOnConnection"/>
        public void ClickOnConnection(string id)
        {
            _soundService.PlayShotSound(SoundsID.UIButtonClick);
            OnConnectionClick(id, null);
        }

        /// <summary>
        /// Used both by graph click events and by ClickOnConnection; the pointer data is ignored.
        /// </summary>
        private void OnConnectionClick(string guid, PointerEventData eventData)
        {
            ConnectionModel condition = Get(guid);
            SelectedCondition = condition;

            // A connection leaving the entry node becomes selected without raising
            // OnConnectionChanged.
            if (!_entryNodeController.IsConnectionFromEntry(condition))
            {
                OnConnectionChanged?.Invoke(condition.Id);
            }
        }

        /// <summary>
        /// These overloads only match the event signatures of the graph and node click events.
        /// </summary>
        private void TryRemoveSelectedConnection(Node node, PointerEventData eventData) => TryRemoveSelectedConnection();
        private void TryRemoveSelectedConnection(PointerEventData eventData) => TryRemoveSelectedConnection();

        private void TryRemoveSelectedConnection()
        {
            if (SelectedCondition != null)
            {
                _previousFrom = SelectedCondition.FromNodeId;
                _previousTo = SelectedCondition.ToNodeId;
                SelectedCondition = null;
                // An empty id tells listeners that no connection is selected now.
                OnConnectionChanged?.Invoke(string.Empty);
            }
        }

        private void OnSocketConnected(Connection connection)
        {
            // The output socket belongs to the source node and the input socket to the target
            // node.
            Node fromView = ((Socket)connection.output).OwnerNode;
            Node toView = ((Socket)connection.input).OwnerNode;
            if (toView is null || fromView is null)
            {
                return;
            }

            if (!IsConnectionValid(fromView, toView))
            {
                // A rejected link is removed from the graph without a model, sound, event or
                // statistic.
                _graphProvider.Graph.Disconnect(connection);
                return;
            }

            RegisterNewConnection(connection.connId, fromView.Id, toView.Id);
            // Example: a drag started by StartConnectingWithoutWindow has a start time equal to
            // the stored one, a difference of 0, so it is not selected here.
            if (Math.Abs(connection.DraggingStartTime - _connectingStartTimeForWindowSkip) > 0.01f)
            {
                OnConnectionClick(connection.connId, null);
            }

            _soundService.PlayShotSound(SoundsID.NodeConnect);
            OnConnectionCreated?.Invoke(connection.connId);

            // Runs after the click selection above, so it only applies when that selection was
            // skipped.
            if (SelectedCondition == null && (_previousFrom == fromView.Id || _previousTo == toView.Id))
            {
                SelectedCondition = Get(connection.connId);
                OnConnectionChanged?.Invoke(connection.connId);
            }
            _statistics.IncrementSession("editor.connections_created");
        }

        private bool IsConnectionValid(Node fromView, Node toView)
        {
            string fromId = fromView.Id;
            string toId = toView.Id;

            // Self-loops and any link into the entry node are refused.
            if (fromId == toId || toId == _entryNodeController.EntryID)
            {
                return false;
            }

            if (fromId == _entryNodeController.EntryID)
            {
                // The entry node may only link to a node for which the database reports no
                // children.
                return !_nodesDatabase.GetChildren(toId).Any();
            }

            // Other links are refused when IsChildren reports true for the pair (toId, fromId).
            return !_nodesDatabase.IsChildren(toId, fromId);
        }

        /// <summary>
        /// The entry node is not in the nodes database, so its id resolves to
        /// EntryNodeController.EntryData.
        /// </summary>
        private EditorNode GetNode(string id) => _entryNodeController.EntryID == id ? _entryNodeController.EntryData : _nodesDatabase.Get(id);

        private ConnectionModel RegisterNewConnection(string connectionConnId, string fromId, string toId)
        {
            bool isConnectionFromEntry = fromId == _entryNodeController.EntryID;

            // New models start with the event "Navigation.MoveCompleted", an empty condition and
            // no commands.
            ConnectionModel newCondition = new ConnectionModel(
                connectionConnId,
                "Navigation.MoveCompleted",
                string.Empty,
                fromId,
                toId,
                new List<ParseHelper.CommandData>());

            if (isConnectionFromEntry)
            {
                // The entry node keeps one outgoing connection: every connection touching it is
                // deleted (raising delete events) before the new model is stored, so the new one
                // survives.
                DeleteConnectionsOf(fromId);
                _entryNodeController.ConnectedPoint = toId;
            }

            // The indexer overwrites any model already stored under the same id.
            _connectionModels[connectionConnId] = newCondition;

            return newCondition;
        }

        public void Dispose()
        {
            _graphProvider.Events.OnConnectionPointerClickEvent -= OnConnectionClick;
            _graphProvider.Events.OnSocketConnect -= OnSocketConnected;

            _selectionController.OnCommandSelectionChanged -= TryRemoveSelectedConnection;
            _graphProvider.Events.OnGraphPointerClickEvent -= TryRemoveSelectedConnection;
            _graphProvider.Events.OnNodePointerClickEvent -= TryRemoveSelectedConnection;
        }
    }
}
