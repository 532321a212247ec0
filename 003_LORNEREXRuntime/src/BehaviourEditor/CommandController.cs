/*
 * Turns pointer events from command views and the graph into selection and reordering of commands
 * inside their parent event. Initialize subscribes the handlers and Dispose removes the same ones,
 * so the two calls bracket the controller's life. A click selects a command and records its
 * sibling index. Each move event recomputes the nearest slot, and pointer up commits that slot and
 * flags the scheme as changed when the slot differs from the recorded one. A click or drag on the
 * graph finishes any pending move and clears selection.
 */
using UnityEngine;
using System;
using UnityEngine.EventSystems;

namespace LORNEREX.Runtime.BehaviourEditor
{
    using Zenject;
    using static LORNEREX.Runtime.BehaviourEditor.CommandSignalSystem;
    
    public sealed class CommandController : IInitializable, IDisposable
    {
        // Controllers
        private readonly IGraphProvider _graphProvider;
        private readonly CommandInitializer _commandInitializer;
        private readonly ISchemeChangedProvider _schemeChangedProvider;
        private readonly IEditorNodeSelectionController _selectionController;
        
        //Model helper fields
        private CommandView _movingCommand;
        /// <summary>
        /// Sibling index when the command was last selected, compared on drop to decide whether the
        /// order changed.
        /// </summary>
        private int _commandInitialPlace;
        /// <summary>
        /// Slot the command would take if dropped now; it starts equal to the initial place and is
        /// updated on each move.
        /// </summary>
        private int _movingCommandPlace;

        public CommandController(
            IGraphProvider graphProvider, 
            ISchemeChangedProvider schemeChangedProvider, 
            IEditorNodeSelectionController selectionController,
            CommandInitializer commandInitializer)
        {
            _graphProvider = graphProvider;
            _schemeChangedProvider = schemeChangedProvider;
            _selectionController = selectionController;
            _commandInitializer = commandInitializer;
        }
        
        public void Initialize()
        {
            _commandInitializer.Events.OnCommandPointerClickEvent += OnCommandClick;
            _commandInitializer.Events.OnCommandMovedEvent += OnCommandMoved;
            _commandInitializer.Events.OnCommandPointerUpEvent += OnCommandUp;

            _graphProvider.Events.OnGraphPointerClickEvent += ResetCommand;
            _graphProvider.Events.OnGraphPointerDragEvent += ResetCommand;
        }
        
        public void Dispose()
        {
            _commandInitializer.Events.OnCommandPointerClickEvent -= OnCommandClick;
            _commandInitializer.Events.OnCommandMovedEvent -= OnCommandMoved;
            _commandInitializer.Events.OnCommandPointerUpEvent -= OnCommandUp;

            _graphProvider.Events.OnGraphPointerClickEvent -= ResetCommand;
            _graphProvider.Events.OnGraphPointerDragEvent -= ResetCommand;
        }

        //COMMANDS
        private void OnCommandClick(CommandView command, PointerEventData eventData)
        {
            // A null view counts as a click on empty space: it finishes any pending move and
            // clears selection.
            if (command == null)
            {
                ResetCommand(eventData);
                return;
            }
            
            SelectCommand(command);
        }

        private void SelectCommand(CommandView command)
        {
            // Both places start at the current index, so a drop with no move counts as no change.
            _commandInitialPlace = command.transform.GetSiblingIndex();
            _movingCommandPlace = _commandInitialPlace;
            
            _selectionController.SelectModule(command.Node, command, command.CommandModel, command.CommandModel.Data.Index);
        }
        
        private void OnCommandMoved(CommandMovedEventData eventData, Vector2 pointerPosition)
        {
            var command = eventData.Command;
            
            if (command is null) return;

            _movingCommand = command;

            command.ParentEvent.CommandAddAt(_movingCommandPlace);
            
            _movingCommandPlace = FindPlaceInEvent(command, pointerPosition);

            command.ParentEvent.CommandAddAt(_movingCommandPlace);
        }

        private void OnCommandUp(CommandView command, PointerEventData eventData)
        {
            // Pointer up without a move event does nothing, so plain taps leave the order alone.
            if (_movingCommand == null) return;
            
            command.RectTransform.SetParent(command.ParentEvent.CommandsParent);
            
            // The index is set after reparenting so the view ends at the chosen slot among the
            // event's commands.
            command.transform.SetSiblingIndex(_movingCommandPlace);
            command.ParentEvent.CommandReset();

            // Example: picked at index 2 and dropped at 0 sets the flag; dropped back at 2 does
            // not.
            if (_movingCommandPlace != _commandInitialPlace)
            {
                _schemeChangedProvider.SetChangedFlag();
            }
            
            _selectionController.SelectNode(command.Node);
            // Reselecting stores the new index as the initial place for the next drag.
            SelectCommand(command);

            _movingCommand = null;
        }

        /// <summary>
        /// Picks the active sibling nearest the point by squared distance and skips the dragged
        /// view itself; with no candidate it returns 0. Example: siblings at squared distances 100
        /// and 9 give the second one's index.
        /// </summary>
        private int FindPlaceInEvent(CommandView command, Vector2 point)
        {
            var siblingIndex = 0;

            var distance = float.MaxValue;

            foreach (RectTransform sibling in command.ParentEvent.CommandsParent)
            {
                var sqrt = (point - (Vector2)sibling.position).sqrMagnitude;

                if (sibling != command.RectTransform && sibling.gameObject.activeSelf && sqrt < distance)
                {
                    distance = sqrt;
                    siblingIndex = sibling.GetSiblingIndex();
                }
            }
            
            return siblingIndex;
        }
        
        private void ResetCommand(PointerEventData eventData)
        {
            // A pending drag is committed first and selection is cleared afterwards, which also
            // drops the selection that the commit just made.
            if (_movingCommand != null) OnCommandUp(_movingCommand, eventData);

            _selectionController.ResetSelection();
        }
        
        //PUBLIC
        public bool IsMovingCommand()
        {
            return _movingCommand != null;
        }
    }
}
