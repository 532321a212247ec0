/*
 * Maintains the nesting of editor nodes: parent and child links, hierarchy levels, parent view
 * sizes that enclose their children, node commands, deletion and a cache of each node's ancestor
 * views. Node data lives in IEditorNodesDatabase and views are reached through each node's View.
 * Most size changes are queued and applied on the next FixedTick, where each queued id is resolved
 * to its root and that whole tree is resized from the leaves up. Moving a node drags its
 * descendants along, resizes its ancestors and raises the moved subtree above other views.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LORNEREX.Runtime.Extensions;
using LORNEREX.Runtime.UI.Panels;
using LORNEREX.Runtime.Music.Services;
using LORNEREX.Runtime.Sounds;
using LORNEREX.Runtime.StateMachine.HSM.Utilities;
using LORNEREX.Runtime.TranslatorService;
using BRAMENEX.LogService;
using BRAMENEX.WindowsService;
using JetBrains.Annotations;
using RuntimeNodeEditor;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;
using ParseHelper = LORNEREX.Runtime.StateMachine.HSM.Utilities.ParseHelper;

namespace LORNEREX.Runtime.BehaviourEditor
{
	[UsedImplicitly]
	public sealed class EditorNodesController : IEditorNodesController, IInitializable, IFixedTickable, IDisposable
	{
		private readonly BehaviourEditorSettings _settings;
		private readonly ISoundService _soundService;
		private readonly INodeIdProvider _idProvider;
		private readonly ITranslator _translator;
		private readonly IGraphProvider _graphProvider;
		private readonly IEditorNodesDatabase _database;
		private readonly IEditorConnectionsController _connectionsController;
		private readonly ISchemeChangedProvider _schemeChangedProvider;
		private readonly IPanelsService _panelsService;
		private readonly IEditorNodeSelectionController _selectionController;
		private readonly IIconsBlocksBuilder _iconsBlocksBuilder;
		private readonly EntryNodeController _entryNodeController;
		private readonly CommandInitializer _commandInitializer;
		private readonly IActionVariantsProvider _actionVariantsProvider;

		/// <summary>
		/// Ids whose tree needs resizing on the next FixedTick; the set merges repeated requests
		/// made within one tick.
		/// </summary>
		private readonly HashSet<string> _nodesToRefreshOnNextFrame = new();

		/// <summary>
		/// Maps a view's GraphInternalId to the set of views of all its ancestors, filled lazily by
		/// GetParentsByInternalId.
		/// </summary>
		private readonly Dictionary<string, HashSet<Node>> _parentsCache = new();

		public EditorNodesController(BehaviourEditorSettings settings, ISoundService soundService, INodeIdProvider idProvider, ITranslator translator, IGraphProvider graphProvider,
			IEditorNodesDatabase database, IEditorConnectionsController connectionsController, ISchemeChangedProvider schemeChangedProvider, IPanelsService panelsService,
			IEditorNodeSelectionController selectionController, IIconsBlocksBuilder iconsBlocksBuilder, EntryNodeController entryNodeController,
			CommandInitializer commandInitializer, IActionVariantsProvider actionVariantsProvider)
		{
			_settings = settings;
			_soundService = soundService;
			_idProvider = idProvider;
			_translator = translator;
			_graphProvider = graphProvider;
			_database = database;
			_connectionsController = connectionsController;
			_schemeChangedProvider = schemeChangedProvider;
			_panelsService = panelsService;
			_selectionController = selectionController;
			_iconsBlocksBuilder = iconsBlocksBuilder;
			_entryNodeController = entryNodeController;
			_commandInitializer = commandInitializer;
			_actionVariantsProvider = actionVariantsProvider;
		}

		public void Initialize()
		{
			_graphProvider.Events.OnNodeMovedEvent += OnNodeMoved;
		}

		public void FixedTick()
		{
			if (_nodesToRefreshOnNextFrame.Count == 0)
				return;

			// Two queued ids under the same root resize that root's tree twice.
			foreach (string id in _nodesToRefreshOnNextFrame)
				RefreshSize(id);

			_nodesToRefreshOnNextFrame.Clear();
		}

		public void RemoveParent(string nodeId)
		{
			// An empty parent id means the node becomes a root.
			SetParent(nodeId, string.Empty);
		}

		public void SetParent(string nodeId, string newParentId)
		{
			var node = _database.Get(nodeId);
			var nodeView = node.View as EditorNodeView;
			string prevParentId = node.ParentId;

			// remove old parent and child
			if (node.HasParent())
			{
				RemoveChild(prevParentId, nodeId);
				_nodesToRefreshOnNextFrame.Add(prevParentId);
				// Reset to 0 as a root; overwritten below when a new parent exists, for example a
				// parent at level 2 gives 3.
				node.HierarchyLevel = 0;
			}

			// set new parent and set child to parent
			node.ParentId = newParentId;
			if (node.HasParent())
			{
				AddChild(newParentId, nodeId);
				_nodesToRefreshOnNextFrame.Add(newParentId);
				EditorNode parent = _database.Get(newParentId);
				node.HierarchyLevel = (ushort)(parent.HierarchyLevel + 1);
			}
			else
			{
				// Without a parent the node is its own root, so its own tree is queued for
				// resizing.
				_nodesToRefreshOnNextFrame.Add(nodeId);
			}

			var parentId = newParentId;
			// Walks up from the new parent to the root and removes connections between the node
			// and each of these ancestors.
			while (!parentId.IsNullOrEmpty())
			{
				_connectionsController.DeleteConnections(nodeId, parentId);
				parentId = _database.Get(parentId).ParentId;
			}

			nodeView.Refresh();
			UpdateChildHierarchyLevel(node);

			// All three entries are rebuilt because the node's ancestor chain changed. Deeper
			// descendants' entries are dropped in UpdateChildHierarchyLevel and rebuilt on their next
			// query.
			UpdateParentsCache(prevParentId);
			UpdateParentsCache(newParentId);
			UpdateParentsCache(nodeId);

			_schemeChangedProvider.SetChangedFlag();
			_selectionController.ResetSelection();
		}

		private void RemoveChild(string parentId, string childId)
		{
			var parent = _database.Get(parentId);
			var parentView = parent.View as EditorNodeView;
			if (!parent.Children.Contains(childId))
			{
				LogService.Log<EditorNodesController>($"Can't remove node with id `{childId}` from parent node `{parentId}`. Parent doesn't contains this child", LogLevel.Error);
				return;
			}

			parent.Children.Remove(childId);

			// The cover toggle is hidden once the last child leaves.
			if (!parent.HasChildren())
				parentView.SetToggleCoverButtonState(false);
		}

		private void AddChild(string parentId, string childId)
		{
			var parent = _database.Get(parentId);
			var parentView = parent.View as EditorNodeView;
			if (parent.Children.Contains(childId))
			{
				LogService.Log<EditorNodesController>($"Can't add node with id `{childId}` as child of `{parentId}`. Parent already contains this child", LogLevel.Error);
				return;
			}

			parent.Children.Add(childId);
			parentView.SetToggleCoverButtonState(true);
			// On the first child only, the entry controller is asked for a new entry point with
			// this parent's id.
			if (parent.Children.Count == 1)
				_entryNodeController.FindNewEntryPoint(parent.Id);
		}

		private void UpdateChildHierarchyLevel(EditorNode node)
		{
			foreach (EditorNode child in _database.GetChildren(node.Id))
			{
				// Recursing depth first, each descendant ends one level below its own parent, e.g.
				// a node at 1 gives children 2 and grandchildren 3.
				child.HierarchyLevel = (ushort)(node.HierarchyLevel + 1);
				_parentsCache.Remove(child.View.GraphInternalId);
				UpdateChildHierarchyLevel(child);
			}
		}

		public void RefreshSizeForced(string nodeId)
		{
			// The node is both resized now and queued, so the size is applied again on the next
			// FixedTick.
			_nodesToRefreshOnNextFrame.Add(nodeId);
			_schemeChangedProvider.SetChangedFlag();
			RefreshSize(nodeId);
			var nodeView = _database.Get(nodeId).View as EditorNodeView;
			nodeView.Refresh();
		}

		public void RefreshSize(string nodeId)
		{
			// An empty id, such as the ParentId of a root, is ignored.
			if (string.IsNullOrEmpty(nodeId))
				return;

			EditorNode node = _database.Get(nodeId);
			// Climbs to the root because a child's size change can grow every ancestor.
			while (!node.IsRoot())
				node = _database.Get(node.ParentId);

			RefreshSizeInternal(node.Id);
		}

		private void RefreshSizeInternal(string nodeId)
		{
			var node = _database.Get(nodeId);
			var nodeView = node.View as EditorNodeView;
			// Each node is raised before its children are visited, so the children end up drawn
			// above their parent.
			nodeView.SetAsLastSibling();

			if (!node.HasChildren())
			{
				// A leaf's children holder keeps the name width and zero height.
				nodeView.UpdateChildrenHolderSize(new Vector2(nodeView.NodeNameWidth, 0));
				return;
			}

			// Children are sized first so their PanelRect values are current when measured below.
			foreach (string childId in node.Children)
				RefreshSizeInternal(childId);

			EditorNodeSizeUtils.GetAllRectsSize(
				_database.GetChildrenViews(nodeId).Select(childView => childView.PanelRect),
				_settings.OffsetSize, out Vector3 localPosition,
				out Vector2 sizeDelta);

			// The holder is never narrower than the node's name.
			sizeDelta = new Vector2(Math.Max(sizeDelta.x, nodeView.NodeNameWidth), sizeDelta.y);

			nodeView.UpdateChildrenHolderSize(sizeDelta);
			// Vector3.down times the holder's y subtracts it from the box center: a center y of
			// -25 with a holder y of -40 places the node at y 15.
			localPosition += Vector3.down * nodeView.ChildrenHolderPosition.y;
			nodeView.SetPosition(localPosition);
		}

		private void OnNodeMoved(NodeMovedEventData eventData)
		{
			Node node = eventData.Node;

			// The entry node has no children to move or resize; it is only raised, selected and
			// flagged as changed.
			if (_entryNodeController.IsEntry(node))
			{
				node.SetAsLastSibling();
				_selectionController.SelectNode(_entryNodeController.EntryData);
				_schemeChangedProvider.SetChangedFlag();
				return;
			}

			if (node is not EditorNodeView nodeView)
				return;

			// Descendants are moved by the same drag delta so the subtree keeps its layout, then
			// the ancestors' tree is resized; a root's empty ParentId makes that a no-op.
			UpdateNodeChildrenPositions(nodeView, eventData.Diff);
			RefreshSize(nodeView.Data.ParentId);

			// The node is raised first, then its descendants, so they stay above it.
			nodeView.SetAsLastSibling();
			MoveChildrenOnTopOfParent(nodeView);
			_selectionController.SelectNode(nodeView.Data);
			_schemeChangedProvider.SetChangedFlag();
		}

		private void UpdateNodeChildrenPositions(EditorNodeView node, Vector2 positionDiff)
		{
			foreach (EditorNodeView child in _database.GetChildrenViews(node.Id))
			{
				// Each descendant is reached once through its own parent, so it shifts exactly
				// once: a child at (10, 5) moved by (3, -2) lands at (13, 3).
				child.SetPosition(child.Position + positionDiff);
				UpdateNodeChildrenPositions(child, positionDiff);
			}
		}

		private void MoveChildrenOnTopOfParent(EditorNodeView node)
		{
			foreach (EditorNodeView child in _database.GetChildrenViews(node.Id))
			{
				child.SetAsLastSibling();
				MoveChildrenOnTopOfParent(child);
			}
		}

		public void RenameNode(string nodeId)
		{
			EditorNode node = _database.Get(nodeId);
			var nodeView = node.View as EditorNodeView;
			_soundService.PlayShotSound(SoundsID.UIButtonClick);
			
			_panelsService.Show<PanelInputPopUp, PanelInputPopUp.OpenModel>(new PanelInputPopUp.OpenModel()
			{
				InputValue = node.Label, ContentType = PanelInputPopUp.InputType.Alphabet, Title = _translator.Get("InputPopUp.NodeNewName"),
				MaxLength = (int)_settings.NodeNameMaxLength,
				OnConfirm = (string newName) =>
				{
					// An empty name falls back to the translated default state label; the tree is
					// queued because the name width sets the minimum holder width.
					node.Label = newName.IsNullOrEmpty() ? _translator.Get("WindowsBehaviourEditor.State") : newName;
					nodeView.Refresh();
					_nodesToRefreshOnNextFrame.Add(nodeId);
				}
			});
		}

		public void ToggleCoveredMode(string nodeId)
		{
			var view = _database.Get(nodeId).View as EditorNodeView;
			bool isCovered = !view.IsCovered;
			view.SetCoveredState(isCovered);
			// Only direct children are shown or hidden here.
			foreach (EditorNodeView childView in _database.GetChildrenViews(nodeId))
				childView.SetActive(!isCovered);
		}

		public void AddCommand(string nodeId, CommandModel model)
		{
			// Models whose event or command is unknown to the variants provider are dropped
			// without any message.
			if (!_actionVariantsProvider.HasEvent(model) || !_actionVariantsProvider.HasCommand(model.Data))
				return;

			EditorNode node = _database.Get(nodeId);
			var nodeView = node.View as EditorNodeView;
			// The node's command list returns the position the command was stored at, which is
			// written into the data.
			int commandIndex = node.Commands.AddCommandAsModel(model);
			model.Data.Index = commandIndex;
			EventBlock eventBlock = nodeView.GetBlockForEvent(model.EventName);
			// The first command in an event block also builds that block's event icons.
			if (eventBlock.CommandsAmount == 0)
			{
				(string group, string name) = NameHelper.Split(model.EventName);
				_iconsBlocksBuilder.InitializeEvent(group, name, eventBlock.Event, false);
			}

			CommandView commandView = _iconsBlocksBuilder.GetForCommand(eventBlock.CommandsParent, model.Data);
			_commandInitializer.InitCommandView(commandView);
			_selectionController.ResetCommandSelection();
			commandView.Node = node;
			commandView.ParentEvent = eventBlock;
			commandView.CommandModel = model;
			eventBlock.RefreshSize();
			node.CommandsViews.Add(model, commandView);
			RefreshSizeForced(node.Id);
		}

		public void ReplaceCommand(string nodeId, CommandModel oldModel, CommandModel newModel, int index)
		{
			// A change of type or event moves the command to another list, so it is removed and
			// added again, ending up appended rather than at index.
			if (oldModel.Type != newModel.Type || oldModel.EventName != newModel.EventName)
			{
				RemoveCommand(nodeId, oldModel);
				AddCommand(nodeId, newModel);
				return;
			}

			EditorNode node = _database.Get(nodeId);
			var nodeView = node.View as EditorNodeView;
			EventBlock oldEventBlock = nodeView.GetBlockForEvent(oldModel.EventName);
			EventBlock newEventBlock = nodeView.GetBlockForEvent(newModel.EventName);

			List<ParseHelper.CommandData> commandList = node.Commands.GetCommandsListForType(oldModel.Type, oldModel.EventName);
			// Same type and event: the data is replaced in place, so index must lie within the
			// list or the List indexer throws.
			commandList[index] = newModel.Data;
			// The existing view is reused and re-keyed under the new model, since CommandsViews is
			// keyed by model.
			node.CommandsViews.Remove(oldModel, out CommandView commandView);
			_iconsBlocksBuilder.InitializeCommand(newModel.Data, commandView);
			node.CommandsViews.Add(newModel, commandView);
			commandView.CommandModel = newModel;
			newEventBlock.RefreshSize();
			oldEventBlock.RefreshSize();
			_nodesToRefreshOnNextFrame.Add(nodeId);
			_schemeChangedProvider.SetChangedFlag();
		}

		public void RemoveCommand(string nodeId, CommandModel model)
		{
			EditorNode node = _database.Get(nodeId);
			var nodeView = node.View as EditorNodeView;
			// The block is looked up before CleanBlockFor runs on the event.
			EventBlock eventBlock = nodeView.GetBlockForEvent(model.EventName);
			node.Commands.RemoveCommandAsModel(model);
			node.CommandsViews.Remove(model, out CommandView commandView);
			_iconsBlocksBuilder.Release(commandView);
			nodeView.CleanBlockFor(model.EventName);
			eventBlock.RefreshSize();
			nodeView.Refresh();
			_nodesToRefreshOnNextFrame.Add(nodeId);
			_schemeChangedProvider.SetChangedFlag();
		}

		public void DeleteNode(string nodeId)
		{
			if (!_database.Has(nodeId))
				return;

			EditorNode node = _database.Get(nodeId);
			Node graphNode = node.View;

			if (node.HasChildren())
			{
				// Children are deleted from a copy, because each child's RemoveParent removes it
				// from this node's Children during the loop.
				foreach (string childId in node.Children.ToArray())
					DeleteNode(childId);
				
				node.Children.Clear();
			}

			if (_entryNodeController.IsConnected(nodeId))
				_entryNodeController.ConnectedPoint = string.Empty;

			RemoveParent(nodeId);
			_connectionsController.DeleteConnectionsOf(nodeId);
			_database.Remove(nodeId);
			// RemoveParent queued this id as a new root; it is dropped so FixedTick does not look
			// up a removed node.
			_nodesToRefreshOnNextFrame.Remove(nodeId);

			_graphProvider.Graph.Delete(graphNode);
			_parentsCache.Remove(graphNode.GraphInternalId);
			Object.Destroy(graphNode);
			_entryNodeController.FindNewEntryPoint(string.Empty);
			_selectionController.ResetSelection();
		}

		public HashSet<Node> GetParentsByInternalId(string internalNodeId)
		{
			if (_parentsCache.TryGetValue(internalNodeId, out HashSet<Node> cachedParents))
				return cachedParents;

			// The entry node is resolved through the entry controller, as GetNode does, rather
			// than by searching the database.
			if (internalNodeId == _entryNodeController.EntryInternalID)
				UpdateParentsCache(_entryNodeController.EntryID);
			else
			{
				// Linear search over all nodes; First throws if no view has this internal id.
				var nodeId = _database.All.First(node => node.View.GraphInternalId == internalNodeId).Id;
				UpdateParentsCache(nodeId);
			}

			// The returned set is the cached instance itself.
			return _parentsCache[internalNodeId];
		}

		private void UpdateParentsCache(string nodeId)
		{
			if (nodeId.IsNullOrEmpty()) return;
			EditorNode node = GetNode(nodeId);
			var cacheKey = node.View.GraphInternalId;

			// TryAdd keeps an existing set, which is cleared and refilled from the current parent
			// chain so it lists no former parents after a re-parent.
			_parentsCache.TryAdd(cacheKey, new HashSet<Node>());
			_parentsCache[cacheKey].Clear();
			// The walk ends when GetNode returns null, which the database gives for the empty
			// ParentId of a root.
			node = GetNode(node.ParentId);

			while (node != null)
			{
				_parentsCache[cacheKey].Add(node.View);
				node = GetNode(node.ParentId);
			}
		}

		/// <summary>
		/// The entry node's id resolves to the entry controller's data instead of the database.
		/// </summary>
		private EditorNode GetNode(string nodeId) => nodeId == _entryNodeController.EntryID ? _entryNodeController.EntryData : _database.Get(nodeId);

		public void ClearGraph()
		{
			_graphProvider.Graph.Clear();
			_database.Clear();
			_idProvider.Clear();
			_parentsCache.Clear();
		}

		public void Dispose()
		{
			_graphProvider.Events.OnNodeMovedEvent -= OnNodeMoved;
		}
	}
}
