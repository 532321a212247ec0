/*
 * Forwards pointer input on a command view to its ICommandEvents, with the view as sender; Init
 * must run before any input, because every handler uses the stored events.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Lean.Touch;

namespace LORNEREX.Runtime.BehaviourEditor
{
    using static LORNEREX.Runtime.BehaviourEditor.CommandSignalSystem;
    
    public class CommandDraggablePanel : MonoBehaviour, IPointerClickHandler, 
        IPointerUpHandler, IBeginDragHandler, IDragHandler, IPointerDownHandler
    {
        private CommandView _owner;
        private ICommandEvents _events;
        
        //INITIALIZE
        public void Init(CommandView owner, ICommandEvents events)
        {
            _owner = owner;
            _events = events;
        }
        
        //INPUT
        public void OnPointerClick(PointerEventData eventData)
        {
            // Click, up, begin-drag and drag are ignored unless exactly one Lean Touch finger is
            // down; a click is also dropped when that finger is flagged Old.
            if (LeanTouch.Fingers.Count != 1) return;
            if (LeanTouch.Fingers[0].Old) return;
        
            _events.InvokeCommandPointerClick(_owner, eventData);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (LeanTouch.Fingers.Count != 1) return;
            
            _events.InvokeCommandPointerUp(_owner, eventData);
        }
        
        public void OnBeginDrag(PointerEventData eventData)
        {
            if (LeanTouch.Fingers.Count != 1) return;
            
            //Если не выделена, не даем попорать
            if (!_owner.IsSelected)
            {
                return;
            }
        
            // Starting a drag raises the pointer-down event, and only for a view that is already
            // selected.
            _events.InvokeCommandPointerDown(_owner, eventData);
        }
        
        public void OnDrag(PointerEventData eventData)
        {
            if (LeanTouch.Fingers.Count != 1) return;
            
            //Если не выделена, не даем попорать
            if (!_owner.IsSelected)
            {
                return;
            }
            
            _events.InvokeCommandPointerDrag(_owner, eventData);
        }
        
        public void OnPointerDown(PointerEventData eventData)
        {
            // Raised for every press, with no finger-count or selection check.
            _events.InvokeAnyCommandPointerDown(_owner, eventData);
        }
    }
}
