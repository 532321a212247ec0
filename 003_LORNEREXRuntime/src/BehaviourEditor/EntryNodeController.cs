/*
 * Owns the graph's single entry node. Init attaches the view and fixes its id, Build registers it
 * with the graph and creates its EditorNode, and ConnectedPoint records which node the entry
 * currently points to. Changing the target keeps the IsEntry flag in the node database in step and
 * marks the scheme as changed.
 */
using System.Collections.Generic;
using System.Linq;
using LORNEREX.Runtime.StateMachine.HSM.Utilities;
using RuntimeNodeEditor;
using ParseHelper = LORNEREX.Runtime.StateMachine.HSM.Utilities.ParseHelper;

namespace LORNEREX.Runtime.BehaviourEditor
{
	public class EntryNodeController
	{
		private readonly ISchemeChangedProvider _schemeChangedProvider;
		private readonly IGraphProvider _graphProvider;
		private readonly IEditorNodesDatabase _database;

		private string _connectedPoint;

		public EditorNode EntryData { get; private set; }
		public string EntryID { get; private set; }
		public string EntryInternalID { get; private set; }
		public EntryNodeView EntryView { get; private set; }

		public EntryNodeController(ISchemeChangedProvider schemeChangedProvider, IGraphProvider graphProvider,
			IEditorNodesDatabase editorNodesDatabase)
		{
			_schemeChangedProvider = schemeChangedProvider;
			_graphProvider = graphProvider;
			_database = editorNodesDatabase;
		}
		
		public void Init(EntryNodeView view)
		{
			// The id is the constant -1 as text, "-1", which cannot collide with the ids from
			// NodeIdProvider because those all start with "n".
			EntryID = NodeIdProvider.EntryId.ToString();
			EntryView = view;
			EntryView.gameObject.SetActive(true);
		}

		/// <summary>
		/// Requires Init first, since it uses EntryView.
		/// </summary>
		public void Build()
		{
			_graphProvider.Graph.InitNode(EntryView);
			EntryInternalID = EntryView.GraphInternalId;

			EntryView.Init(EntryID);
			EntryData = new EditorNode(EntryID, string.Empty, "EntryNode", false, 0,
				new HashSet<string>(), new ParseHelper.InnerCommands(), EntryView);

			_schemeChangedProvider.SetChangedFlag();
		}
		
		public string ConnectedPoint
		{
			get => _connectedPoint;
			// Clears IsEntry on the previous target, then sets it on the new one; an empty value
			// leaves no node flagged. Any non-empty id must resolve through the database.
			set
			{
				if (HasEntryPoint())
					_database.Get(_connectedPoint).IsEntry = false;

				_connectedPoint = value;

				if (HasEntryPoint())
					_database.Get(_connectedPoint).IsEntry = true;

				_schemeChangedProvider.SetChangedFlag();
			}
		}

		/// <summary>
		/// Acts only when the given id was the entry target. It picks the first database node
		/// without children, or empty when there is none, and connects the view only if a node was
		/// found.
		/// </summary>
		public void FindNewEntryPoint(string oldID)
		{
			if (oldID != ConnectedPoint) return;

			string newConnectionNode = _database.All.FirstOrDefault(el => !el.HasChildren())?.Id ?? string.Empty;
			ConnectedPoint = newConnectionNode;

			if (HasEntryPoint())
				EntryView.Connect(newConnectionNode);
		}

		public void Clear() => ConnectedPoint = string.Empty;

		public bool IsConnectionFromEntry(ConnectionModel connection) => connection.FromNodeId == EntryID;
		public bool IsEntry(Node node) => node is EntryNodeView;
		public bool IsConnected(string id) => id == ConnectedPoint;
		public bool HasEntryPoint() => !string.IsNullOrEmpty(ConnectedPoint);
	}
}
