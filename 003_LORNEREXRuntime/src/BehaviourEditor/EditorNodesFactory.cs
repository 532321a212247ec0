/*
 * Builds editor nodes: blank ones, ones rebuilt from saved StateData, and copies of a node with
 * its whole subtree and the connections among the copied descendants. Every path goes through
 * CreateInternal, which takes a new id, spawns the view from the prefab, registers the node in the
 * database, wires the view's callbacks to the controllers and links the entry when it has no entry
 * point. Parents and commands are then applied through IEditorNodesController, so they follow its
 * checks and queued resizing.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.StateMachine.Data;
using LORNEREX.Runtime.TranslatorService;
using LORNEREX.Runtime.StateMachine.HSM.Utilities;
using RuntimeNodeEditor;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;
using ParseHelper = LORNEREX.Runtime.StateMachine.HSM.Utilities.ParseHelper;

namespace LORNEREX.Runtime.BehaviourEditor
{
	public sealed class EditorNodesFactory : IEditorNodesFactory
	{
		private readonly BehaviourEditorSettings _settings;
		private readonly IGraphProvider _graphProvider;
		private readonly INodeIdProvider _idProvider;
		private readonly IEditorNodesController _controller;
		private readonly ISchemeChangedProvider _schemeChangedProvider;
		private readonly IEditorConnectionsController _connectionsController;
		private readonly IEditorNodesDatabase _database;
		private readonly ITranslator _translator;
		private readonly EntryNodeController _entryNodeController;
		private readonly EditorHelper _editorHelper;

		/// <summary>
		/// Maps each copied descendant's source id to its copy's id while a duplication runs;
		/// cleared before and after.
		/// </summary>
		private readonly Dictionary<string, string> _duplicateIdMap = new();
		private readonly List<ConnectionModel> _connectionsToDuplicate = new();


		public EditorNodesFactory(BehaviourEditorSettings settings, IGraphProvider graphProvider, INodeIdProvider idProvider, IEditorNodesController controller,
			ISchemeChangedProvider schemeChangedProvider, IEditorConnectionsController connectionsController, IEditorNodesDatabase database, ITranslator translator,
			EntryNodeController entryNodeController, EditorHelper editorHelper)
		{
			_editorHelper = editorHelper;
			_settings = settings;
			_graphProvider = graphProvider;
			_idProvider = idProvider;
			_controller = controller;
			_schemeChangedProvider = schemeChangedProvider;
			_connectionsController = connectionsController;
			_database = database;
			_translator = translator;
			_entryNodeController = entryNodeController;
		}

		private EditorNodeView SpawnView(Vector2 position) => _graphProvider.Graph.CreateFromPrototype(_settings.InfoNodePrefab, position) as EditorNodeView;

		private EditorNode CreateInternal(Vector2 position, string label)
		{
			string id = _idProvider.GetId();
			var view = SpawnView(position);
			// A fresh node starts as a root at level 0 with no children and no commands.
			var node = new EditorNode(id, string.Empty, label, false, 0, new HashSet<string>(), new ParseHelper.InnerCommands(), view);
			// Registered before view.Init, which receives the node.
			_database.Add(id, node);

			view.Init(node, _controller.ToggleCoveredMode,StartConnectingFrom,
				_controller.RenameNode, _connectionsController.StopConnecting, _editorHelper);
			view.SetToggleCoverButtonState(false);
			
			// When the entry has no entry point, the entry node is connected to the new node.
			if (!_entryNodeController.HasEntryPoint())
				_connectionsController.Connect(_entryNodeController.EntryID, id);

			_schemeChangedProvider.SetChangedFlag();
			return node;

			void StartConnectingFrom(string nodeId) => _connectionsController.StartConnectingWithoutWindow(nodeId, false);
		}

		public EditorNode Create(Vector2 position) => CreateInternal(position, _translator.Get("WindowsBehaviourEditor.State"));

		public EditorNode CreateFromState(StateData data) => CreateFromStateWithParent(data, string.Empty);

		public EditorNode CreateFromStateWithParent(StateData data, string parent)
		{
			Vector2 position = data.MetaData.Position;
			EditorNode node = CreateInternal(position, data.Label);
			var id = node.Id;

			// An empty parent makes the node a root; commands are added after the parent is set.
			_controller.SetParent(id, parent);
			AddCommands(id, data.InnerCommands);
			return node;
		}


		public EditorNode DuplicateNode(EditorNode source, Vector2 position)
		{
			_duplicateIdMap.Clear();
			EditorNode copy = DuplicateNodeInternal(source, string.Empty, position);
			DuplicateConnections();
			// The copy is a root, so this resizes its own tree.
			_controller.RefreshSize(copy.Id);
			return copy;
		}

		private EditorNode DuplicateNodeInternal(EditorNode source, string parent, Vector2 position)
		{
			EditorNode copy = CreateInternal(position, source.Label);
			_controller.SetParent(copy.Id, parent);

			foreach (EditorNode child in _database.GetChildren(source.Id))
			{
				// Each child keeps its offset from its source parent: a child at (120, 80) under a
				// source at (100, 100) copied to (300, 300) lands at (320, 280).
				Vector2 relativePosition = child.View.Position - source.View.Position + position;
				EditorNode newChild = DuplicateNodeInternal(child, copy.Id, relativePosition);
				// Only descendants are mapped, so connections touching the copied root itself are
				// not recreated.
				_duplicateIdMap.Add(child.Id, newChild.Id);
				_controller.SetParent(newChild.Id, copy.Id);
			}

			AddCommands(copy.Id, source.Commands);
			return copy;
		}

		private void DuplicateConnections()
		{
			foreach (ConnectionModel connection in _connectionsController.All)
			{
				if (_duplicateIdMap.ContainsKey(connection.FromNodeId) && _duplicateIdMap.ContainsKey(connection.ToNodeId))
					_connectionsToDuplicate.Add(connection);
			}

			// Matches are gathered before any Connect call, so All is not enumerated while
			// connections are being created.
			foreach (ConnectionModel connection in _connectionsToDuplicate)
			{
				// The new connection joins the two copies and takes over the source's condition,
				// event name and commands.
				ConnectionModel newConnection = _connectionsController.Connect(_duplicateIdMap[connection.FromNodeId], _duplicateIdMap[connection.ToNodeId]);
				newConnection.Condition = connection.Condition;
				newConnection.EventName = connection.EventName;
				newConnection.Commands.AddRange(connection.Commands);
			}

			_duplicateIdMap.Clear();
			_connectionsToDuplicate.Clear();
		}

		private void AddCommands(string id, ParseHelper.InnerCommands commands)
		{
			// Commands are added in enter, event, exit order; AddCommand assigns each one's index.
			foreach (ParseHelper.CommandData command in commands.Enter)
				_controller.AddCommand(id, CommandModel.FromEnter(command));

			foreach ((string eventName, List<ParseHelper.CommandData> value) in commands.EventToCommandData)
			foreach (ParseHelper.CommandData command in value)
				_controller.AddCommand(id, CommandModel.FromEvent(command, eventName));

			foreach (ParseHelper.CommandData command in commands.Exit)
				_controller.AddCommand(id, CommandModel.FromExit(command));
		}
	}
}
