using System.Collections.Generic;

namespace LORNEREX.Runtime.BehaviourEditor
{
    /// <summary>
    /// Служит как обычная база нод. Содержит в себе связь между id ноды и ее моделью
    /// </summary>
    public interface IEditorNodesDatabase
    {
        /// <summary>
        /// All nodes currently stored.
        /// </summary>
        IEnumerable<EditorNode> All { get; }
        
        void Add(string id, EditorNode node);
        bool Has(string id);
        EditorNode Get(string id);
        IEnumerable<EditorNode> GetChildren(string id);
        IEnumerable<EditorNodeView> GetChildrenViews(string id);
        /// <summary>
        /// Checks whether the child id is a child of the parent id.
        /// </summary>
        bool IsChildren(string parent, string child);
        void Remove(string id);
        void Clear();
    }
}
