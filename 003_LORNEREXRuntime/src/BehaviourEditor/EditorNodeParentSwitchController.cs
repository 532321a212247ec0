/*
 * Lets a user drop a top-level node onto another node to make it that node's child. During a drag,
 * the smallest eligible node panel under the pointer becomes the candidate and is timestamped.
 * Tick highlights the candidate once it has stayed under the pointer long enough. Pointer-up
 * commits the link through IEditorNodesController only if the same node is still dragged over a
 * candidate held that long. The dragged node, candidate and timestamp are shared state that
 * ResetSavedData clears. Initialize subscribes to the graph events and Dispose unsubscribes.
 */
using System;
using LORNEREX.Runtime.Music.Services;
using LORNEREX.Runtime.Sounds;
using JetBrains.Annotations;
using RuntimeNodeEditor;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace LORNEREX.Runtime.BehaviourEditor
{
    public sealed class EditorNodeParentSwitchController : ITickable, IInitializable, IDisposable
    {
        /// <summary>
        /// Seconds a candidate must stay under the pointer before it is highlighted and before a
        /// drop on it is accepted.
        /// </summary>
        private const float TimeToLink = 0.5f;

        private readonly BehaviourEditorSettings _settings;
        private readonly ISoundService _soundService;
        private readonly IEditorNodesDatabase _database;
        private readonly IEditorNodesController _editorNodesController;
        private readonly IGraphProvider _graphProvider;

        private EditorNodeView _currentDraggableNode;
        private EditorNodeView _potentialParent;
        /// <summary>
        /// Time.time when the current pair of dragged node and candidate was first seen. It
        /// restarts only when either of them changes.
        /// </summary>
        private float _timeWhenNodeHovered;

        private bool IsEnoughTimeSinceNodeHovered => Time.time - _timeWhenNodeHovered > TimeToLink;

        public EditorNodeParentSwitchController(
            BehaviourEditorSettings settings,
            ISoundService soundService,
            IEditorNodesDatabase database,
            IEditorNodesController editorNodesController,
            IGraphProvider graphProvider
        )
        {
            _settings = settings;
            _soundService = soundService;
            _database = database;
            _editorNodesController = editorNodesController;
            _graphProvider = graphProvider;
        }

        public void Initialize()
        {
            _graphProvider.Events.OnNodePointerDragEvent += OnNodeDrag;
            _graphProvider.Events.OnNodePointerUpEvent += OnNodePointerUp;
        }

        /// <summary>
        /// Runs every frame. The highlight is switched on here rather than in the drag handler, so
        /// it appears after the delay even when the pointer stops moving.
        /// </summary>
        public void Tick()
        {
            if (_potentialParent != null && IsEnoughTimeSinceNodeHovered)
                _potentialParent.SetHovered(true);
        }

        private void OnNodeDrag(Node draggableNode, PointerEventData eventData)
        {
            UpdatePotentialParent(draggableNode, eventData);
        }

        private void OnNodePointerUp(Node node, PointerEventData eventData)
        {
            TrySelectNewParentFor(node, eventData);
        }

        /// <summary>
        /// Clears the highlight, then recomputes the candidate at the release point. An unchanged
        /// pair keeps its timestamp, so the hold time checked below covers the whole hover, not
        /// just the release.
        /// </summary>
        private void TrySelectNewParentFor(Node node, PointerEventData eventData)
        {
            _potentialParent?.SetHovered(false);
            UpdatePotentialParent(node, eventData);

            // Rejects the release when there is no candidate, or when the released node is not the
            // one being tracked.
            if (_currentDraggableNode == null || _potentialParent == null || _currentDraggableNode != node)
            {
                ResetSavedData();
                return;
            }

            if (!IsEnoughTimeSinceNodeHovered)
            {
                ResetSavedData();
                return;
            }

            _soundService.PlayShotSound(SoundsID.NodeConnect);

            _editorNodesController.SetParent(_currentDraggableNode.Id, _potentialParent.Id);
            ResetSavedData();
        }

        /// <summary>
        /// Only root nodes (hierarchy level 0) can be reparented. Dragging any other node, or a
        /// view that is not an EditorNodeView, drops the tracked state.
        /// </summary>
        private void UpdatePotentialParent(Node draggableNode, PointerEventData eventData)
        {
            if (draggableNode is not EditorNodeView draggableNodeView || !draggableNodeView.Data.IsRoot())
            {
                ResetSavedData();

                return;
            }

            var potentialParent = GetOtherNodeUnderPoint(draggableNodeView, eventData.position);
            // The same dragged node over the same candidate, including no candidate twice in a
            // row, keeps the timestamp so the hold keeps counting.
            if (potentialParent == _potentialParent && draggableNodeView == _currentDraggableNode)
                return;

            ResetSavedData();

            _currentDraggableNode = draggableNodeView;
            _potentialParent = potentialParent;
            _timeWhenNodeHovered = Time.time;
        }

        [CanBeNull]
        private EditorNodeView GetOtherNodeUnderPoint(EditorNodeView draggableNode, Vector2 point)
        {
            EditorNodeView result = null;
            var rectWithMinSquare = float.MaxValue;

            var draggableNodeMaxHierarchyLevel = GetMaxHierarchyLevel(draggableNode.Data);
            // A dragged subtree already exactly as deep as the limit cannot go under any node.
            if (draggableNodeMaxHierarchyLevel == _settings.MaxHierarchyLevel)
                return null;

            foreach (var node in _database.All)
            {
                if (node.View is not EditorNodeView editorNodeView
                    || editorNodeView == null
                    || editorNodeView == draggableNode
                    || editorNodeView.Data.HierarchyLevel + draggableNodeMaxHierarchyLevel >= _settings.MaxHierarchyLevel
                    || editorNodeView.IsCovered)
                    continue;

                var panelRect = editorNodeView.PanelRect;
                // Converts the pointer position into the panel's local space, because rect is
                // expressed in local coordinates.
                var localPoint = panelRect.InverseTransformPoint(point);

                var rect = panelRect.rect;
                if (!rect.Contains(localPoint))
                    continue;

                var square = rect.width * rect.height;
                if (square > rectWithMinSquare)
                    continue;

                result = editorNodeView;
                rectWithMinSquare = square;
            }

            return result;
        }

        /// <summary>
        /// Walks the subtree through the database and returns the largest HierarchyLevel it finds.
        /// A leaf returns its own level. A node with children returns the maximum found among its
        /// descendants. Example: a root at 0 with a child at 1, which has a child at 2, returns 2.
        /// </summary>
        private uint GetMaxHierarchyLevel(EditorNode node)
        {
            if (!node.HasChildren())
                return node.HierarchyLevel;

            var maxLevel = (uint)0;
            foreach (var child in _database.GetChildren(node.Id))
                maxLevel = Math.Max(GetMaxHierarchyLevel(child), maxLevel);

            return maxLevel;
        }

        /// <summary>
        /// Turns off any highlight before forgetting the candidate, so no node stays highlighted
        /// after the drag ends or the candidate changes.
        /// </summary>
        private void ResetSavedData()
        {
            _potentialParent?.SetHovered(false);
            _currentDraggableNode = null;
            _potentialParent = null;
            _timeWhenNodeHovered = 0;
        }

        /// <summary>
        /// Clears the tracked state and highlight before unsubscribing from the graph events.
        /// </summary>
        public void Dispose()
        {
            ResetSavedData();

            _graphProvider.Events.OnNodePointerDragEvent -= OnNodeDrag;
            _graphProvider.Events.OnNodePointerUpEvent -= OnNodePointerUp;
        }
    }
}
