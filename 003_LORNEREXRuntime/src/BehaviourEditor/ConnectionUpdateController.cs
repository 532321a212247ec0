/*
 * Lets the user drag an existing connection to re-attach it while keeping its event, condition and
 * commands. On a qualifying finger drag, the connection is stored in _updatableModel and deleted,
 * and a new connection drag starts from one of its nodes. When the connection created by that same
 * drag appears, the stored data is copied onto it, and its screen is refreshed and pushed apart.
 * If the drag is cancelled, the original from and to nodes are reconnected with the stored data.
 * Only one re-attach runs at a time.
 */
using System;
using LORNEREX.Runtime.Extensions;
using LORNEREX.Runtime.StateMachine.HSM.Utilities;
using Lean.Touch;
using RuntimeNodeEditor;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.BehaviourEditor
{
    public sealed class ConnectionUpdateController : IInitializable, IDisposable
    {
        private readonly BehaviourEditorSettings _settings;
        private readonly EditorHelper _editorHelper;
        private readonly IGraphProvider _graphProvider;
        private readonly IConnectionScreenBuilder _connectionScreenBuilder;
        private readonly IEditorConnectionsController _connectionsController;
        private readonly IEditorNodeSelectionController _selectionController;
        private readonly CommandController _commandController;

        /// <summary>
        /// Non-null only while a re-attach drag is in progress, which blocks starting another.
        /// </summary>
        private ConnectionModel _updatableModel;
        /// <summary>
        /// The graph's DraggingStartTime when the re-attach began, used to recognise the connection
        /// this drag creates.
        /// </summary>
        private float _updatableConnectionDraggingStart;

        public ConnectionUpdateController(BehaviourEditorSettings settings, 
            EditorHelper editorHelper, IGraphProvider graphProvider, IConnectionScreenBuilder connectionScreenBuilder, 
            IEditorConnectionsController connectionsController, IEditorNodeSelectionController selectionController, CommandController commandController)
        {
            _settings = settings;
            _editorHelper = editorHelper;
            _graphProvider = graphProvider;
            _connectionScreenBuilder = connectionScreenBuilder;
            _connectionsController = connectionsController;
            _selectionController = selectionController;
            _commandController = commandController;
        }

        public void Initialize()
        {
            LeanTouch.OnFingerUpdate += OnFingerUpdate;
            _connectionsController.OnConnectionCreated += OnConnectionCreated;
            _graphProvider.Events.OnDragCancelled += OnDragCancelled;
        }

        /// <summary>
        /// Every check must pass: editor on top, no drag already held, exactly one finger that is
        /// not Old and has moved at least ConnectionStartDragThreshold this frame. The nearest
        /// connection must be within ConnectionDragRadius, no command may be moving, the finger
        /// must not be over the selected node's panel, and a condition must be selected.
        /// </summary>
        private void OnFingerUpdate(LeanFinger finger)
        {
            if (!_editorHelper.IsEditorOnTop())
                return;
            
            if (_updatableModel != null)
                return;

            if (LeanTouch.Fingers.Count != 1)
                return;
            
            if (finger.Old)
                return;

            if (finger.ScreenDelta.magnitude < _settings.ConnectionStartDragThreshold)
                return;

            var pointerPos = finger.ScreenPosition;
            // A null camera is what Unity expects for a screen-space overlay canvas.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(
                _graphProvider.Graph.drawer.lineContainer, pointerPos, null,
                out var localPos);

            var (connId, distanceToConnection, isClickOnRight) = _graphProvider.Graph.drawer.GetNearestConnection(localPos);
            if (connId.IsNullOrEmpty())
                return;

            if (distanceToConnection > _settings.ConnectionDragRadius)
                return;

            if (_commandController.IsMovingCommand())
                return;
            
            bool isBehindSelectedNode = _selectionController.HasSelectedNode
                                        && RectTransformUtility.RectangleContainsScreenPoint(_selectionController.SelectedNode.PanelRect, finger.ScreenPosition);
            if (isBehindSelectedNode)
                return;
            
            if (_connectionsController.SelectedCondition == null)
                return;
            
            _updatableModel = _connectionsController.Get(connId);
            _connectionsController.Delete(connId);
            _connectionsController.StartConnectingWithoutWindow(isClickOnRight ? _updatableModel.ToNodeId : _updatableModel.FromNodeId, isClickOnRight);
            _updatableConnectionDraggingStart = _graphProvider.Graph.DraggingStartTime;
        }

        private void OnConnectionCreated(string connId)
        {
            if (_updatableModel == null)
                return;

            // Accepts only the connection whose drag started within 0.01 s of the recorded time. A
            // recorded 12.50 matches 12.50; 12.53 is ignored and the stored data stays pending.
            if (Mathf.Abs(_graphProvider.Graph.connections
                    .Find(conn => conn.connId == connId).DraggingStartTime - _updatableConnectionDraggingStart) > 0.01f)
            {
                return;
            }
            
            var model = _connectionsController.Get(connId);
            model.Commands.AddRange(_updatableModel.Commands);
            model.Condition = _updatableModel.Condition;
            model.EventName = _updatableModel.EventName;
            
            _connectionScreenBuilder.RefreshIcons(model);
            _connectionScreenBuilder.RequestPushApart(model);
            
            _updatableModel = null;
            _updatableConnectionDraggingStart = 0;
        }

        /// <summary>
        /// Restores the original endpoints so a cancelled drag does not lose the connection, then
        /// resets state as on success.
        /// </summary>
        private void OnDragCancelled()
        {
            if (_updatableModel == null)
                return;

            var model = _connectionsController.Connect(_updatableModel.FromNodeId, _updatableModel.ToNodeId);
            model.Commands.AddRange(_updatableModel.Commands);
            model.Condition = _updatableModel.Condition;
            model.EventName = _updatableModel.EventName;
            
            _updatableModel = null;
            _updatableConnectionDraggingStart = 0;
        }

        public void Dispose()
        {
            LeanTouch.OnFingerUpdate -= OnFingerUpdate;
            _connectionsController.OnConnectionCreated -= OnConnectionCreated;
            _graphProvider.Events.OnDragCancelled -= OnDragCancelled;
        }
    }
}
