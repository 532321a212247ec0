/*
 * Contract for tracking the selected node and, inside it, the selected command block with its
 * model and index. Separate events fire for node selection and for command selection.
 */
using System;
using RuntimeNodeEditor;

namespace LORNEREX.Runtime.BehaviourEditor
{
    public interface IEditorNodeSelectionController
    {
        RuntimeNodeEditor.Node SelectedNode { get; }
        bool HasSelectedNode { get; }
        
        IconsBlockView SelectedCommand { get; }
        
        bool HasSelectedCommand { get; }
        
        CommandModel SelectedCommandModel { get; }
        
        int SelectedCommandIndex { get; }

        event Action<RuntimeNodeEditor.Node> OnSelectedNodeChanged;
        event Action OnCommandSelectionChanged;
        
        void SelectModule(EditorNode node, IconsBlockView view, CommandModel commandModel, int commandIndex);

        void ResetSelection();
        void ResetCommandSelection();
        void SelectNode(EditorNode node);
        /// <summary>
        /// These overloads accept either the editor's own node model or a RuntimeNodeEditor node.
        /// </summary>
        void SelectNode(RuntimeNodeEditor.Node node);
    }
}
