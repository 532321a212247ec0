/*
 * UI block that shows an event and the row of commands under it. A placeholder child marks where a
 * dragged command would drop. The row's width follows the command count, capped at the maximum per
 * row. CommandAddAt shows and moves the placeholder, and CommandReset hides it and removes the
 * block once it has no commands left.
 */
using RuntimeNodeEditor;
using UnityEngine;
using UnityEngine.UI;

namespace LORNEREX.Runtime.BehaviourEditor
{
    public sealed class EventBlock : MonoBehaviour
    {
        [field: SerializeField]
        public IconsBlockView Event { get; private set; }

        [field: SerializeField]
        public RectTransform CommandsParent { get; private set; }

        [SerializeField]
        private GameObject commandNextPlace;

        [SerializeField]
        private bool _isDestructible;
        
        [SerializeField]
        public float _commandWidth;
        
        [SerializeField]
        public int _maxCommandsInRow;
        
        /// <summary>
        /// The placeholder counts as a command while it is active. With 5 children, the result is 4
        /// when the placeholder is active and 3 when it is hidden.
        /// </summary>
        public int CommandsAmount => CommandsParent.childCount - 1 - (commandNextPlace.activeSelf ? 0 : 1);

        public void RefreshSize()
        {
            if (CommandsParent == null)
                return;
            
            // The width is capped at one row: 7 commands with a maximum of 5 per row gives 5 ×
            // _commandWidth.
            int columnsAmount = CommandsAmount > _maxCommandsInRow ? _maxCommandsInRow : CommandsAmount;
            CommandsParent.sizeDelta = new Vector2(_commandWidth * columnsAmount, CommandsParent.sizeDelta.y);
            LayoutRebuilder.ForceRebuildLayoutImmediate(CommandsParent);
        }
        
        public void CommandAddAt(int index)
        {
            // Returns early when the placeholder already sits at that index, which avoids a layout
            // rebuild on every drag frame over the same spot.
            if (commandNextPlace.activeSelf && index == commandNextPlace.transform.GetSiblingIndex())
                return;
            
            commandNextPlace.SetActive(true);
            commandNextPlace.transform.SetSiblingIndex(index);
            
            RefreshSize();
        }

        public void CommandReset()
        {
            commandNextPlace.SetActive(false);
            // The placeholder is hidden and moved back to sibling index 1 before the count is
            // read, so CommandsAmount no longer includes it.
            commandNextPlace.transform.SetSiblingIndex(1);
            RefreshSize();
            // An empty block is destroyed or only hidden, depending on _isDestructible.
            if (CommandsAmount <= 0)
            {
                if(_isDestructible)
                    Destroy(gameObject);
                else
                    gameObject.SetActive(false);
            }
        }
    }
}
