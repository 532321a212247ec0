/*
 * Forwards drag events from a UI element to callbacks set by Subscribe, and Unsubscribe clears
 * them so later drags do nothing. SetActive shows or hides the graphic and the click area
 * together.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace LORNEREX.Runtime.BehaviourEditor
{
    public sealed class DraggableButton : MonoBehaviour, IDragHandler, IEndDragHandler
    {
        [SerializeField]
        private Image _graphics;

        [SerializeField]
        private Image _clickArea;

        private Action _onDragStart;
        private Action<PointerEventData> _onDragEnd;

        public void Subscribe(Action onDragStart, Action<PointerEventData> onDragEnd)
        {
            _onDragStart = onDragStart;
            _onDragEnd = onDragEnd;
        }

        public void Unsubscribe()
        {
            _onDragStart = null;
            _onDragEnd = null;
        }

        public void SetActive(bool isActive)
        {
            _graphics.enabled = isActive;
            _clickArea.enabled = isActive;
        }

        /// <summary>
        /// OnDrag runs for each pointer move during a drag, so the start callback can fire many
        /// times in one drag rather than once.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
            _onDragStart?.Invoke();
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            _onDragEnd?.Invoke(eventData);
        }
    }
}
