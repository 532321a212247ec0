/*
 * Keeps a button in step with command selection. Any node selection change switches it off, and a
 * command selection change switches it on only while a command is selected.
 */
using RuntimeNodeEditor;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace LORNEREX.Runtime.BehaviourEditor
{
    public sealed class EditorCommandSelectedButton : MonoBehaviour
    {
        [SerializeField] private Button _button;
        /// <summary>
        /// When set, the whole button is hidden or shown instead of only changing whether it is
        /// interactable.
        /// </summary>
        [SerializeField] private bool isLegacy;
        [Inject] private readonly IEditorNodeSelectionController _selectionController;

        private void Start()
        {
            _selectionController.OnSelectedNodeChanged += UpdateActiveStatus;
            _selectionController.OnCommandSelectionChanged += OnCommandSelected;
        }

        private void OnDestroy()
        {
            _selectionController.OnSelectedNodeChanged -= UpdateActiveStatus;
           _selectionController.OnCommandSelectionChanged -= OnCommandSelected;
        }

        /// <summary>
        /// Changing the selected node always switches the button off; only a later command
        /// selection can switch it back on.
        /// </summary>
        private void UpdateActiveStatus(Node nodeView)
        {
            if (isLegacy)
            {
                gameObject.SetActive(false);
                return;
            }
            _button.interactable = false;
        }

        private void OnCommandSelected()
        {
            bool hasSelectedCommand = _selectionController.SelectedCommand != null;
            if (isLegacy)
            {
                gameObject.SetActive(hasSelectedCommand);
                return;
            }
            _button.interactable = hasSelectedCommand;
        }
    }
}
