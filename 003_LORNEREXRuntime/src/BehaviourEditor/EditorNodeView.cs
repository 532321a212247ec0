/*
 * Renders one behaviour-graph node in the runtime editor, switching between a root layout and a
 * child layout depending on whether its EditorNode has a parent. Init must run before any other
 * member, because hover, selection and Refresh all read Data. Input from the cover toggle, rename
 * and the draggable add-connection buttons is forwarded to callbacks supplied in Init, keyed by
 * the node Id. Event blocks are kept in EventBlocks by event name: the prebuilt Entry and Exit
 * blocks are only hidden and shown, while blocks for other events are cloned from a prototype on
 * demand and destroyed once they hold no commands.
 */
using System;
using System.Collections.Generic;
using LORNEREX.Runtime.Extensions;
using RuntimeNodeEditor;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace LORNEREX.Runtime.BehaviourEditor
{
	public sealed class EditorNodeView : Node
	{
		/// <summary>
		/// Widths added back to the right-hand header part after the name block width is
		/// subtracted; Refresh shows a worked example.
		/// </summary>
		private const float RootHeaderOffset = 23;
		private const float ChildHeaderOffset = 25;

		[SerializeField] private Image _childBackground;
		[SerializeField] private GameObject _selection;
		[SerializeField] private GameObject _childSelection;

		[SerializeField] private DraggableButton[] _addConnectionButtons;
		[SerializeField] private RectTransform _childrenHolder;
		[SerializeField] private GameObject[] _rootElements;
		[SerializeField] private GameObject[] _childElements;

		[Header("Headers")]
		[SerializeField] private TMP_Text _rootHeader;
		[SerializeField] private TMP_Text _childHeader;
		[SerializeField] private RectTransform _rootNameBlock;
		[SerializeField] private RectTransform _childNameBlock;

		[SerializeField] private RectTransform _rootHeaderRight;
		[SerializeField] private RectTransform _childHeaderRight;

		[Header("Commands")]
		[SerializeField] private EventBlock _enterBlock;
		[SerializeField] private EventBlock _exitBlock;
		[SerializeField] private EventBlock _otherEventsPrototype;
		[SerializeField] private RectTransform _eventBlocksContainer;
		public GameObject NewEventPlacement;

		[SerializeField]
		[Space(20)]
		[Header("Debug")]
		private Button _toggleCoverButton;

		/// <summary>
		/// Maps an event name to its block; Awake seeds it with the Entry and Exit blocks, and
		/// GetBlockForEvent adds the rest.
		/// </summary>
		public readonly Dictionary<string, EventBlock> EventBlocks = new();
		
		public Vector3 ChildrenHolderPosition => _childrenHolder.localPosition;
		/// <summary>
		/// A node counts as covered when its children holder GameObject is inactive;
		/// SetCoveredState toggles that object.
		/// </summary>
		public bool IsCovered => !_childrenHolder.gameObject.activeSelf;
		public EditorNode Data { get; private set; }
		public float NodeNameWidth => CurrentNameBlock.sizeDelta.x;

		private EditorHelper _editorHelper;
		private Action<string> _onToggleCoverClick;
		private Action<string> _onAddCommandPressed;
		private Action<string> _onRenameClicked;
		private Action<PointerEventData> _onAddCommandDragFinished;
		/// <summary>
		/// Child nodes size their header from the child name block, root nodes from the root one.
		/// </summary>
		private RectTransform CurrentNameBlock => Data.HasParent() ? _childNameBlock : _rootNameBlock;
		private uint HierarchyLevel => Data?.HierarchyLevel ?? 0;
		private string NodeId => Data?.Id;

		#region Unity Methods

		/// <summary>
		/// Entry and Exit start hidden and are registered here once, so GetBlockForEvent finds them
		/// instead of cloning the prototype for those names.
		/// </summary>
		private void Awake()
		{
			_toggleCoverButton?.onClick.AddListener(OnToggleCoverClick);
			foreach (DraggableButton btn in _addConnectionButtons)
				btn.Subscribe(OnAddConnectionDragStart, OnAddConnectionDragEnd);

			_enterBlock.Hide();
			_exitBlock.Hide();
			EventBlocks.Add("Entry", _enterBlock);
			EventBlocks.Add("Exit", _exitBlock);
		}

		private void OnDestroy()
		{
			_toggleCoverButton?.onClick.RemoveAllListeners();
			foreach (DraggableButton btn in _addConnectionButtons)
				btn.Unsubscribe();
		}

		#endregion

		public void Init(EditorNode data, Action<string> onToggleCoverClick, Action<string> onAddCommandPressed,
			Action<string> onRenameClicked, Action<PointerEventData> onAddCommandDragFinished,
			EditorHelper editorHelper)

		{
			_editorHelper = editorHelper;
			Data = data;
			Id = Data.Id;

			_onToggleCoverClick = onToggleCoverClick;
			_onAddCommandPressed = onAddCommandPressed;
			_onRenameClicked = onRenameClicked;
			_onAddCommandDragFinished = onAddCommandDragFinished;

			// Caches the base-class background sprite before any selection change can swap it.
			_backgroundSprite = _background.sprite;
			SetHovered(false);
			SetSelection(false);
			SetToggleCoverButtonState(false);
			
			Refresh();
		}

		/// <summary>
		/// Drives the same overlay objects as SetSelection without checking IsSelected, so
		/// SetHovered(false) also hides the selection overlay until SetSelection or Refresh runs
		/// again.
		/// </summary>
		public void SetHovered(bool isHovered)
		{
			bool hasParent = Data.HasParent();
			_childSelection.SetActive(isHovered && hasParent);
			_selection.SetActive(isHovered && !hasParent);
		}

		public override void SetSelection(bool isSelected)
		{
			bool hasParent = Data.HasParent();
			_childSelection.SetActive(isSelected && hasParent);
			_selection.SetActive(isSelected && !hasParent);
			foreach (DraggableButton btn in _addConnectionButtons)
				btn.SetActive(isSelected);
			IsSelected = isSelected;
		}

		public void OnRenameClick()
		{
			_onRenameClicked?.Invoke(Id);
		}

		public void Refresh()
		{
			_rootHeader.text = Data.Label;
			_childHeader.text = Data.Label;

			bool hierarchicalConnection = Data.HasParent();
			foreach (GameObject element in _rootElements)
				element.SetActive(!hierarchicalConnection);
			foreach (GameObject element in _childElements)
				element.SetActive(hierarchicalConnection);

			_childSelection.SetActive(IsSelected && hierarchicalConnection);
			_selection.SetActive(IsSelected && !hierarchicalConnection);

			// Moving to the last sibling draws this node above its siblings in the UI.
			SetAsLastSibling();

			// Layouts are rebuilt first so the sizeDelta values read below reflect the new label
			// and element visibility.
			LayoutRebuilder.ForceRebuildLayoutImmediate(PanelRect);
			LayoutRebuilder.ForceRebuildLayoutImmediate(CurrentNameBlock);

			// The right header width is panel width minus name width plus the offset; for example,
			// a panel of 300 and a root name block of 120 give 300 - 120 + 23 = 203.
			_rootHeaderRight.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,
				PanelRect.sizeDelta.x - _rootNameBlock.sizeDelta.x + RootHeaderOffset);

			_childHeaderRight.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,
				PanelRect.sizeDelta.x - _childNameBlock.sizeDelta.x + ChildHeaderOffset);
		}

		#region Make Connection

		/// <summary>
		/// Drag start and end are both ignored while the radial menu is open or the graph is being
		/// moved, so those gestures never reach the callbacks.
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

		private void OnToggleCoverClick()
		{
			_onToggleCoverClick?.Invoke(Id);
		}

		public void UpdateChildrenHolderSize(Vector2 size)
		{
			// A new children holder size changes the panel size, so both headers are resized the
			// same way Refresh does it, without rebuilding the name block.
			_childrenHolder.sizeDelta = size;

			LayoutRebuilder.ForceRebuildLayoutImmediate(PanelRect);

			_rootHeaderRight.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,
				PanelRect.sizeDelta.x - _rootNameBlock.sizeDelta.x + RootHeaderOffset);

			_childHeaderRight.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,
				PanelRect.sizeDelta.x - _childNameBlock.sizeDelta.x + ChildHeaderOffset);
		}

		#region Commands

		public void SetToggleCoverButtonState(bool isActive) =>
			_toggleCoverButton?.gameObject.SetActive(isActive);

		public void SetCoveredState(bool isCovered) => _childrenHolder.gameObject.SetActive(!isCovered);

		/// <summary>
		/// Returns the block for an event name and always shows it; an unknown name gets a new
		/// prototype clone under the events container, registered so that later calls reuse it.
		/// </summary>
		public EventBlock GetBlockForEvent(string eventName)
		{
			if (EventBlocks.TryGetValue(eventName, out var block))
			{
				block.Show();
				return block;
			}

			block = Instantiate(_otherEventsPrototype, _eventBlocksContainer);
			block.Show();
			EventBlocks.Add(eventName, block);

			return block;
		}

		public void CleanBlockFor(string eventName)
		{
			// Only an existing block with no commands is cleaned up; Entry and Exit are hidden but
			// stay registered, and any other block is removed from the map and destroyed at once.
			if (!EventBlocks.TryGetValue(eventName, out var block)) return;
			if (block.CommandsAmount > 0) return;
			if (block == _enterBlock || block == _exitBlock)
			{
				block.Hide();
				return;
			}

			EventBlocks.Remove(eventName);
			Object.DestroyImmediate(block.gameObject);
		}

		#endregion
	}
}
