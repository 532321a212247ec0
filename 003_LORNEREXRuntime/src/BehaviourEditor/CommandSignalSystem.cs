/*
 * Central hub for pointer input on command views. Drag panels and other sources call the Invoke
 * methods, and editor logic subscribes to the matching events. The class keeps no state other than
 * the subscriber lists, so each Invoke simply forwards its arguments to whoever is listening at
 * that moment.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace LORNEREX.Runtime.BehaviourEditor
{
    using JetBrains.Annotations;

    public class CommandSignalSystem : CommandSignalSystem.ICommandEvents
    {
        /// <summary>
        /// CommandView.Init and the drag panel take this interface rather than the class, so a view
        /// can both raise and listen without knowing the concrete hub.
        /// </summary>
        public interface ICommandEvents
        {
            event Action<CommandView, PointerEventData> OnCommandPointerClickEvent;
            event Action<CommandView, PointerEventData> OnCommandPointerDownEvent;
            event Action<CommandView, PointerEventData> OnAnyCommandPointerDownEvent;
            event Action<CommandView, PointerEventData> OnCommandPointerUpEvent;
            event Action<CommandView, PointerEventData> OnCommandPointerDragEvent;
            /// <summary>
            /// Unlike the pointer events, the move event carries the move payload plus the pointer
            /// position, not the raw PointerEventData.
            /// </summary>
            event Action<CommandMovedEventData, Vector2> OnCommandMovedEvent;

            void InvokeCommandPointerClick(CommandView command, PointerEventData eventData);
            void InvokeCommandPointerDown(CommandView command, PointerEventData eventData);
            void InvokeAnyCommandPointerDown(CommandView command, PointerEventData eventData);
            void InvokeCommandPointerUp(CommandView command, PointerEventData eventData);
            void InvokeCommandPointerDrag(CommandView command, PointerEventData eventData);
            void InvokeCommandMoved(CommandMovedEventData eventData, Vector2 pointerPosition);
        }
        
        public event Action<CommandView, PointerEventData> OnCommandPointerClickEvent;
        public event Action<CommandView, PointerEventData> OnCommandPointerDownEvent;
        public event Action<CommandView, PointerEventData> OnAnyCommandPointerDownEvent;
        public event Action<CommandView, PointerEventData> OnCommandPointerUpEvent;
        public event Action<CommandView, PointerEventData> OnCommandPointerDragEvent;
        public event Action<CommandMovedEventData, Vector2> OnCommandMovedEvent;
        
        /// <summary>
        /// The command may be null, so click handlers must cope with a click that has no command
        /// view.
        /// </summary>
        public void InvokeCommandPointerClick([CanBeNull] CommandView command, PointerEventData eventData)
        {
            // The null-conditional call makes raising an event with no subscribers a no-op.
            // Handlers run one after another in the order they subscribed, and an exception in one
            // stops the rest.
            OnCommandPointerClickEvent?.Invoke(command, eventData);
        }

        public void InvokeCommandPointerDown(CommandView command, PointerEventData eventData)
        {
            OnCommandPointerDownEvent?.Invoke(command, eventData);
        }

        public void InvokeAnyCommandPointerDown(CommandView command, PointerEventData eventData)
        {
            OnAnyCommandPointerDownEvent?.Invoke(command, eventData);
        }

        public void InvokeCommandPointerUp(CommandView command, PointerEventData eventData)
        {
            OnCommandPointerUpEvent?.Invoke(command, eventData);
        }

        public void InvokeCommandPointerDrag(CommandView command, PointerEventData eventData)
        {
            OnCommandPointerDragEvent?.Invoke(command, eventData);
        }

        public void InvokeCommandMoved(CommandMovedEventData eventData, Vector2 pointerPosition)
        {
           // Forwards the move payload unchanged; the hub does not compute or check From, To or
           // Diff.
           OnCommandMovedEvent?.Invoke(eventData, pointerPosition);
        }
    }
}
