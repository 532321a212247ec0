/*
 * Holds editor nodes in a dictionary keyed by id and answers child and ancestor queries on top of
 * it; Get gives null for a null or empty id but throws KeyNotFoundException for an unknown one,
 * and Add throws on a duplicate id.
 */
using System;
using System.Collections.Generic;
using LORNEREX.Runtime.Extensions;
using JetBrains.Annotations;

namespace LORNEREX.Runtime.BehaviourEditor
{
	public sealed class EditorNodesDatabase : IEditorNodesDatabase
	{
		private const int MaxRecursionDepth = 5;

		private readonly Dictionary<string, EditorNode> _nodes = new();

		public IEnumerable<EditorNode> All => _nodes.Values;

		[CanBeNull]
		public EditorNode Get(string id)
		{
			return id.IsNullOrEmpty() ? null : _nodes[id];
		}

		public void Add(string id, EditorNode node)
		{
			_nodes.Add(id, node);
		}

		public IEnumerable<EditorNode> GetChildren(string id)
		{
			// Enumeration is lazy, and an empty id yields no children.
			if (Get(id) is not { } node)
				yield break;

			foreach (var childId in node.Children)
			{
				EditorNode child = Get(childId);
				yield return child;
			}
		}

		public IEnumerable<EditorNodeView> GetChildrenViews(string id)
		{
			foreach (EditorNode child in GetChildren(id))
				yield return child.View as EditorNodeView;
		}

		public bool IsChildren(string parent, string child)
		{
			int deathCounter = MaxRecursionDepth;

			// The post-decrement lets the loop run six times, from 5 down to 0, so IsChildren
			// checks up to six ancestors and returns true for any of them, not only the direct
			// parent, before throwing.
			while (deathCounter-- >= 0)
			{
				EditorNode childNode = Get(child);

				if (childNode == null)
					return false;

				if (childNode.ParentId.IsNullOrEmpty())
					return false;

				if (childNode.ParentId == parent)
					return true;

				child = childNode.ParentId;
			}

			throw new ArgumentException($"Max recursion death ({MaxRecursionDepth}) reached when checking node relations.");
		}

		public bool Has(string id) => _nodes.ContainsKey(id);
		public void Remove(string id) => _nodes.Remove(id);
		public void Clear() => _nodes.Clear();
	}
}
