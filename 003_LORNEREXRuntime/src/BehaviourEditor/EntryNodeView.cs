/*
 * Graph view for the entry node. It shows selection by swapping its background sprite and lets the
 * user drag a connection out of the node through its draggable buttons. Dependencies arrive
 * through Zenject method injection, and Init must follow it because the callbacks Init builds call
 * the connections controller.
 */
using System;
using RuntimeNodeEditor;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace LORNEREX.Runtime.BehaviourEditor
{
	public sealed class EntryNodeView : Node
	{
		[SerializeField] private DraggableButton[] _addConnectionButtons;

		private Action<string> _onAddCommandPressed;
		private Action<PointerEventData> _onAddCommandDragFinished;
		private readonly Action<string> _onConnectToNode;

		private IEditorNodesController _nodesController;
		private IEditorConnectionsController _connectionsController;
		private EditorHelper _editorHelper;

		[Inject]
		public void ConstructEntryNodeView(
			IEditorNodesController nodesController,
			IEditorConnectionsController connectionsController,
			EditorHelper editorHelper)
		{
			_editorHelper = editorHelper;
			_nodesController = nodesController;
			_connectionsController = connectionsController;
		}

		private void Awake()
		{
			foreach (DraggableButton btn in _addConnectionButtons)
				btn.Subscribe(OnAddConnectionDragStart, OnAddConnectionDragEnd);

			// Caches the normal sprite so SetSelection can restore it.
			_backgroundSprite = _background.sprite;
		}

		public void Init(string id)
		{
			Id = id;
			
			// Drag start begins a connection from this node without a window; drag end passes the
			// pointer data to StopConnecting.
			_onAddCommandPressed = nodeId =>
			{
				_connectionsController.StartConnectingWithoutWindow(nodeId, false);
			};
			
			_onAddCommandDragFinished = _connectionsController.StopConnecting;

			SetSelection(false);
		}

		public override void SetSelection(bool isSelected)
		{
			_background.sprite = isSelected ? _selectBackgroundSprite : _backgroundSprite;
			foreach (DraggableButton btn in _addConnectionButtons)
				btn.SetActive(isSelected);

			IsSelected = isSelected;
		}

		/// <summary>
		/// Connects from this node's Id to the given node through the connections controller.
		/// </summary>
		public void Connect(string toID) => _connectionsController.Connect(Id, toID);


		#region Make Connection

		/// <summary>
		/// Both drag handlers do nothing while the radial menu is open or the graph is being moved.
		/// </summary>
		private void OnAddConnectionDragStart()
		{
			if (_editorHelper.IsRadialMenuOpened) return;
			if (_editorHelper.IsGraphMoved) return;
			_onAddCommandPressed?.Invoke(Id);
		}

		private void OnAddConnectionDragEnd(PointerEventData eventData)
		{
			if (_editorHelper.IsRadialMenuOpened) return;
			if (_editorHelper.IsGraphMoved) return;
			_onAddCommandDragFinished?.Invoke(eventData);
		}

		#endregion
	}
}
