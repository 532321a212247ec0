/*
 * Adds shorthand checks on an EditorNode: whether ParentId is non-empty, whether the node is a
 * root at hierarchy level 0, and whether Children is non-empty.
 */
using LORNEREX.Runtime.Extensions;

namespace LORNEREX.Runtime.BehaviourEditor
{
    public static class EditorNodeExtensions
    {
        public static bool HasParent(this EditorNode node)
        {
            return !node.ParentId.IsNullOrEmpty();
        }

        public static bool IsRoot(this EditorNode node)
        {
            return node.HierarchyLevel == 0;
        }

        public static bool HasChildren(this EditorNode node)
        {
            return node.Children.Count > 0;
        }
    }
}
