/*
 * Shows or hides a button on every node selection change. The result depends on whether the
 * selected node is an editor node and, when the flags ask for it, on the node's place in the group
 * hierarchy.
 */
using RuntimeNodeEditor;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.BehaviourEditor
{
    public sealed class EditorSelectedNodeButton : MonoBehaviour
    {
        [SerializeField] private bool andCanBeUnlinked = false;
        [SerializeField] private bool andCanBeEntry = false;
        [Inject] private readonly IEditorNodeSelectionController _selectionController;

        private void Start()
        {
            _selectionController.OnSelectedNodeChanged += UpdateActiveStatus;
        }

        private void OnDestroy()
        {
            _selectionController.OnSelectedNodeChanged -= UpdateActiveStatus;
        }

        private void UpdateActiveStatus(Node view)
        {
            var nodeView = view as EditorNodeView;
            bool isActive = _selectionController.HasSelectedNode && nodeView != null;
            // Requires the node to sit inside a parent group.
            if (andCanBeUnlinked && isActive)
            {
                isActive &= nodeView.Data.HasParent();
            }

            // Requires a node that has no children and is not already the entry node. When both
            // flags are set, both checks must pass.
            if (andCanBeEntry && isActive)
            {
                isActive &= (!nodeView.Data.HasChildren() && !nodeView.Data.IsEntry);
            }

            gameObject.SetActive(isActive);
        }
    }
}
