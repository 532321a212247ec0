/*
 * A pooled icons block that stands for one command in the editor, with references to its node, its
 * parent event block and its model. Init adds a CommandDraggablePanel wired to the shared event
 * hub; every call adds another component, so it belongs to one-time setup.
 */
using CR.PoolService;
using UnityEngine;
using UnityEngine.UI;

namespace LORNEREX.Runtime.BehaviourEditor
{
    public sealed class CommandView : IconsBlockView, IPoolElement<CommandView>
    {
        public EditorNode Node;
        public EventBlock ParentEvent;
        public CommandModel CommandModel;
        public LayoutElement LayoutElement;
        public bool IsSelected;

        private CommandDraggablePanel _dragPanel;
        public RectTransform RectTransform;

        public void Init(CommandSignalSystem.ICommandEvents events)
        {
            _dragPanel = gameObject.AddComponent<CommandDraggablePanel>();
            _dragPanel.Init(this, events);
        }

        public void SetPosition(Vector3 position)
        {
            RectTransform.position = position;
        }

        public void SetAsLastSibling()
        {
            RectTransform.SetAsLastSibling();
        }

        public override void SetSelectionState(bool isSelected)
        {
            // The public flag is updated before the highlight is toggled, so the flag and the
            // highlight always agree.
            IsSelected = isSelected;
            base.SetSelectionState(isSelected);
        }

        /// <summary>
        /// The pool reference is not stored; release goes through IconsBlocksBuilder.Release
        /// instead.
        /// </summary>
        void IPoolElement<CommandView>.SetPool(IGameObjectPool<CommandView> pool)
        {
        }
    }
}
