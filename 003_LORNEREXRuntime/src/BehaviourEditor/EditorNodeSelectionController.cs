/*
 * Keeps the editor's current node selection and, within that node, the selected command block, and
 * mirrors both onto the views through SetSelection and SetSelectionState. Initialize subscribes to
 * the graph's pointer events and Dispose removes the same handlers. A node click plays a sound and
 * selects the node, while a click on empty graph, a graph drag or a connection click clears
 * everything. Selecting any node also clears the command selection, so SelectModule first selects
 * the node and then sets the command.
 */
using LORNEREX.Runtime.Music.Services;
using LORNEREX.Runtime.Sounds;
using JetBrains.Annotations;
using RuntimeNodeEditor;
using UnityEngine.EventSystems;
using Zenject;

namespace LORNEREX.Runtime.BehaviourEditor
{
	[UsedImplicitly]
	public sealed class EditorNodeSelectionController : IEditorNodeSelectionController, IInitializable, System.IDisposable
	{
		private readonly IGraphProvider _graphProvider;
		private readonly ISoundService _soundService;

		public Node SelectedNode { get; private set; }
		public bool HasSelectedNode => SelectedNode is not null;

		public IconsBlockView SelectedCommand { get; private set; }
		/// <summary>
		/// A command only counts as selected while a node is selected as well.
		/// </summary>
		public bool HasSelectedCommand => HasSelectedNode && SelectedCommand != null;

		public CommandModel SelectedCommandModel { get; private set; }
		public int SelectedCommandIndex { get; private set; }

		public event System.Action<Node> OnSelectedNodeChanged;
		public event System.Action OnCommandSelectionChanged;

		public EditorNodeSelectionController(IGraphProvider graphProvider, ISoundService soundService)
		{
			_graphProvider = graphProvider;
			_soundService = soundService;
		}

		public void Initialize()
		{
			_graphProvider.Events.OnNodePointerClickEvent += OnNodeClick;
			_graphProvider.Events.OnGraphPointerClickEvent += ResetNode;
			_graphProvider.Events.OnGraphPointerDragEvent += ResetNode;
			_graphProvider.Events.OnConnectionPointerClickEvent += ResetNode;
		}

		public void Dispose()
		{
			_graphProvider.Events.OnNodePointerClickEvent -= OnNodeClick;
			_graphProvider.Events.OnGraphPointerClickEvent -= ResetNode;
			_graphProvider.Events.OnGraphPointerDragEvent -= ResetNode;
			_graphProvider.Events.OnConnectionPointerClickEvent -= ResetNode;
		}

		/// <summary>
		/// The two overloads match the two event signatures in use; both ignore their arguments and
		/// just clear the selection.
		/// </summary>
		private void ResetNode(string id, PointerEventData eventData)
		{
			ResetSelection();
		}

		private void ResetNode(PointerEventData eventData)
		{
			ResetSelection();
		}

		private void OnNodeClick(Node node, PointerEventData eventData)
		{
			_soundService.PlayShotSound(SoundsID.NodeSelect);
			SelectNodeInternal(node);
		}

		private void SelectNodeInternal(Node nodeView)
		{
			if (SelectedNode != null)
				SelectedNode.SetSelection(false);
			
			SelectedNode = nodeView;
			// Subscribers are notified before the new node is highlighted and while the previous
			// command selection is still held; that selection is cleared only afterwards.
			OnSelectedNodeChanged?.Invoke(SelectedNode);
			
			if (SelectedNode != null)
				SelectedNode.SetSelection(true);
			ResetCommandSelection();
		}

		public void SelectNode(EditorNode node) => SelectNodeInternal(node.View);
		
		public void SelectNode(Node node) => SelectNodeInternal(node);

		public void SelectModule(EditorNode node, IconsBlockView view, CommandModel commandModel, int commandIndex)
		{
			_soundService.PlayShotSound(SoundsID.NodeSelect);
			// Through SelectNode this clears the previous command first, so
			// OnCommandSelectionChanged fires twice: once for the reset and once after the new
			// command is set below.
			SelectNode(node);
			
			if (SelectedCommand != null)
				SelectedCommand.SetSelectionState(false);
			
			SelectedCommand = view;
			SelectedCommandModel = commandModel;
			SelectedCommandIndex = commandIndex;
			
			if (SelectedCommand != null)
				SelectedCommand.SetSelectionState(true);
			
			OnCommandSelectionChanged?.Invoke();
		}

		public void ResetSelection()
		{
			ResetCommandSelection();
			
			if (SelectedNode != null)
				SelectedNode.SetSelection(false);
			
			SelectedNode = null;
			OnSelectedNodeChanged?.Invoke(SelectedNode);
		}

		public void ResetCommandSelection()
		{
			if (SelectedCommand != null)
				SelectedCommand.SetSelectionState(false);
			
			SelectedCommand = null;
			SelectedCommandModel = null;
			// Zero is also a valid command index, so callers should test HasSelectedCommand rather
			// than the index.
			SelectedCommandIndex = 0;
			OnCommandSelectionChanged?.Invoke();
		}
	}
}
