/*
 * Keeps one pooled ConnectionScreenView per editor connection, keyed by connection id, showing the
 * connection's event, condition and commands at the center of its curve. Spawn and RefreshIcons
 * create or redraw screens. Tick repositions them every frame and creates missing ones. The
 * OnConnectionDeleted handler returns screens to the pool. RequestPushApart waits one frame, then
 * moves the two connected nodes apart when the screen covers either of them. While the debug flag
 * is off, no screen exists and all of these return early.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BRAMENEX.CoroutineRunnerService;
using BRAMENEX.IconsService;
using CR.PoolService;
using RuntimeNodeEditor;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.BehaviourEditor
{
    public sealed class ConnectionScreenBuilder : IConnectionScreenBuilder, IDebugConnectionScreenBuilder, IInitializable, ITickable, IDisposable
    {
        /// <summary>
        /// Each node moves by this fraction of the screen's world size times the direction, in
        /// opposite directions, so the gap between them grows by 1.2 times that product.
        /// </summary>
        private const float NodePushApartCoefficient = 0.6f;

        private readonly IGameObjectPool<ConnectionScreenView> _pool;
        private readonly IEditorConnectionsController _connectionsController;
        private readonly IGraphProvider _graphProvider;
        private readonly IIconsProvider _iconsProvider;
        private readonly IEditorNodesDatabase _nodesDatabase;
        private readonly IEditorNodesController _nodesController;
        private readonly ICoroutineRunner _coroutineRunner;
        private readonly IIconsBlocksBuilder _iconsBlocksBuilder;
        private readonly EntryNodeController _entryNodeController;
        
        private readonly Dictionary<string, ConnectionScreenView> _screens = new Dictionary<string, ConnectionScreenView>();
        /// <summary>
        /// RefreshIcons marks connections it has just redrawn, and Tick then skips them once. Tick
        /// also marks each connection it positions and empties the set at the end of the frame.
        /// </summary>
        private readonly HashSet<string> _checked = new HashSet<string>();
        /// <summary>
        /// When false, Spawn, RefreshIcons, RequestPushApart, PushNodesApart, DeleteScreen and Tick
        /// all return immediately.
        /// </summary>
        private bool _isScreensEnabled = true;

        public ConnectionScreenBuilder(IGameObjectPool<ConnectionScreenView> pool, 
            IEditorConnectionsController connectionsController, IGraphProvider graphProvider, IIconsProvider iconsProvider,
            IEditorNodesDatabase nodesDatabase, IEditorNodesController nodesController, ICoroutineRunner coroutineRunner,
            IIconsBlocksBuilder iconsBlocksBuilder, EntryNodeController entryNodeController)
        {
            _pool = pool;
            _connectionsController = connectionsController;
            _graphProvider = graphProvider;
            _iconsProvider = iconsProvider;
            _nodesDatabase = nodesDatabase;
            _nodesController = nodesController;
            _coroutineRunner = coroutineRunner;
            _iconsBlocksBuilder = iconsBlocksBuilder;
            _entryNodeController = entryNodeController;
        }

        public void Initialize()
        {
            _connectionsController.OnConnectionDeleted += DeleteScreen;
        }

        /// <summary>
        /// The caller must ensure the id has no screen yet, because Dictionary.Add throws on a
        /// duplicate key. The scale is reset after reparenting so each screen takes the container's
        /// scale.
        /// </summary>
        public void Spawn(ConnectionModel model)
        {
            if (!_isScreensEnabled) return;

            var screen = _pool.Get(Vector3.zero, Quaternion.identity);
            screen.Init(_iconsProvider, _iconsBlocksBuilder);
            // DeleteScreen clears this callback through Unsubscribe before the screen goes back to
            // the pool.
            screen.Subscribe(() =>
            {
                _connectionsController.ClickOnConnection(model.Id);
            });
            screen.transform.SetParent(_graphProvider.Graph.screensContainer);
            screen.transform.localScale = Vector3.one;
            _screens.Add(model.Id, screen);
            screen.UpdateModel(model);
        }

        /// <summary>
        /// A missing screen is created by Spawn, which already calls UpdateModel, so that path
        /// returns without marking the id. An existing screen is redrawn and marked in _checked.
        /// </summary>
        public void RefreshIcons(ConnectionModel model)
        {
            if (!_isScreensEnabled)
                return;
            
            if (_entryNodeController.IsConnectionFromEntry(model))
                return;

            var id = model.Id;
            if (!_screens.ContainsKey(id))
            {
                Spawn(model);
                return;
            }

            var view = _screens[id];
            view.UpdateModel(model);
            _checked.Add(id);
        }

        /// <summary>
        /// PushNodesApart checks the flag again after the one-frame wait, because screens may have
        /// been disabled in between.
        /// </summary>
        public void RequestPushApart(ConnectionModel model)
        {
            if (!_isScreensEnabled)
                return;

            if (_entryNodeController.IsConnectionFromEntry(model))
                return;
            
            _coroutineRunner.StartCoroutine(PushNodesApartDelayed(model));
        }

        private IEnumerator PushNodesApartDelayed(ConnectionModel model)
        {
            yield return null;
            PushNodesApart(model);
        }
        
        /// <summary>
        /// Needs a screen for the connection to exist. Nodes in a parent-child relation are left
        /// alone. Example: a 200 by 100 screen at lossy scale 1 with the from node directly right
        /// of the to node gives dir (1, 0) and offset (120, 0), so the from node moves 120 right
        /// and the to node 120 left.
        /// </summary>
        private void PushNodesApart(ConnectionModel model)
        {
            if (!_isScreensEnabled)
                return;

            var connId = model.Id;
            var screen = _screens[connId];
            var fromNode = model.FromNodeId;
            var toNode = model.ToNodeId;
            
            if (_nodesDatabase.IsChildren(fromNode, toNode) || _nodesDatabase.IsChildren(toNode, fromNode))
                return;

            var from = _nodesDatabase.Get(fromNode);
            var to = _nodesDatabase.Get(toNode);
            var fromRect = from.View.PanelRect;
            var toRect = to.View.PanelRect;
            var screenRect = screen.Rect;
            
            var isOverlap = fromRect.IsRectTransformOverlap(screenRect) || toRect.IsRectTransformOverlap(screenRect);
            if (!isOverlap)
                return;
            
            var dir = (fromRect.position - toRect.position).normalized;

            var size = screenRect.rect.size * (Vector2)screenRect.lossyScale;
            var offset = (Vector3)(size * NodePushApartCoefficient * (Vector2)dir);
            fromRect.position += offset;
            toRect.position += -offset;
            
            _nodesController.RefreshSize(fromNode);
            _nodesController.RefreshSize(toNode);

            _graphProvider.Graph.ClampNodePosition(from.View);
            _graphProvider.Graph.ClampNodePosition(to.View);
        }
        
        /// <summary>
        /// Ids without a screen are ignored. The click callback is cleared and the screen is
        /// reparented to the pool's parent before release.
        /// </summary>
        private void DeleteScreen(string connectionId)
        {
            if (!_isScreensEnabled)
                return;
            
            if (!_screens.ContainsKey(connectionId))
                return;

            _screens.Remove(connectionId, out var screen);
            screen.Unsubscribe();
            screen.transform.SetParent(_pool.Parent);
            _pool.Release(screen);
        }

        /// <summary>
        /// Puts each non-entry connection's screen at the curve center reported by the drawer,
        /// creating missing screens through RefreshIcons first.
        /// </summary>
        public void Tick()
        {
            if (!_isScreensEnabled)
                return;
            
            foreach (var connection in _connectionsController.All)
            {
                var id = connection.Id;
                if (_checked.Contains(id) || _entryNodeController.IsConnectionFromEntry(connection))
                    continue;

                if (!_screens.ContainsKey(id))
                    RefreshIcons(connection);
                
                _checked.Add(id);
                var screen = _screens[id];
                var screenPos = _graphProvider.Graph.drawer.GetConnectionCenter(id);
                screen.transform.localPosition = screenPos;
            }

            foreach (var id in _screens.Keys)
            {
                _checked.Remove(id);
            }

            foreach (var id in _checked)
            {
                DeleteScreen(id);
            }
            
            _checked.Clear();
        }

        /// <summary>
        /// Enabling sets the flag before spawning, because Spawn returns while it is false.
        /// Disabling deletes before clearing the flag for the same reason in DeleteScreen. Setting
        /// the current value again does nothing, so no id is spawned twice.
        /// </summary>
        bool IDebugConnectionScreenBuilder.IsScreensEnabled
        {
            get
            {
                return _isScreensEnabled;
            }
            set
            {
                if (_isScreensEnabled == value)
                    return;

                if (value)
                {
                    _isScreensEnabled = true;

                    foreach (var conn in _connectionsController.All)
                    {
                        Spawn(conn);
                    }
                }
                else
                {
                    foreach (var conn in _connectionsController.All)
                    {
                        DeleteScreen(conn.Id);
                    }
                    _isScreensEnabled = false;
                }
            }
        }

        public void Dispose()
        {
            _connectionsController.OnConnectionDeleted -= DeleteScreen;
        }
    }
}
