/*
 * Owns a CommandSignalSystem shared by command views and uses its pointer events to drag views
 * around the node graph. Views join through InitCommandView. A pointer-down on a selected view
 * records where inside the view it was grabbed. Each drag then converts the pointer into the
 * parent event's commands area, subtracts that grab offset and clamps the result. It then
 * reparents the view to the graph container, raises a moved event and redraws the graph. The grab
 * offset lives in a field between calls, so it only matches the current drag when pointer-down ran
 * first.
 */
using LORNEREX.Runtime.BehaviourEditor;
using UnityEngine;
using UnityEngine.EventSystems;

namespace LORNEREX.Runtime
{
    public class CommandInitializer
    {
        public CommandSignalSystem Events;

        /// <summary>
        /// Pointer position inside the command's own rect at press time; keeps its previous value
        /// (zero initially) when pointer-down is rejected.
        /// </summary>
        private Vector2 _pointerOffset;
        private Vector2 _localPointerPos;
        private readonly IGraphProvider _graph;
        /// <summary>
        /// Reused buffer for GetLocalCorners, where index 0 is the bottom-left corner and index 2
        /// the top-right.
        /// </summary>
        private readonly Vector3[] _canvasCorners = new Vector3[4];

        public CommandInitializer(IGraphProvider graph)
        {
            _graph = graph;
            Events = new CommandSignalSystem();
            
            Events.OnCommandPointerDownEvent += OnCommandPointerDown;
            Events.OnCommandPointerDragEvent += OnCommandPointerDrag;
        }

        public void InitCommandView(CommandView command)
        {
            command.Init(Events);
        }

        protected virtual void OnCommandPointerDown(CommandView command, PointerEventData eventData)
        {
            if (command.IsSelected == false)
            {
                return;
            }

            if (RectTransformUtility.RectangleContainsScreenPoint(command.RectTransform, eventData.position) == false)
            {
                return;
            }

            RectTransformUtility.ScreenPointToLocalPointInRectangle(command.RectTransform, eventData.position, eventData.pressEventCamera, out _pointerOffset);
        }

        protected virtual void OnCommandPointerDrag(CommandView command, PointerEventData eventData)
        {
            DragCommand(command, eventData);
        }

        private void DragCommand(CommandView command, PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }

            Vector2 screenPoint = eventData.position;

            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(command.ParentEvent.CommandsParent, screenPoint, eventData.pressEventCamera, out _localPointerPos) == false)
            {
                return;
            }

            // prevPos, newPos and delta are all world positions, since RectTransform.position and
            // TransformPoint both give world space.
            Vector2 prevPos = command.RectTransform.position;
            Vector2 newPos = ClampPositionForCommand(command, _localPointerPos - _pointerOffset);
            Vector2 delta = newPos - prevPos;
            command.RectTransform.SetParent(_graph.Graph.GraphContainer);
            command.SetPosition(newPos);
            command.SetAsLastSibling();

            Events.InvokeCommandMoved(new CommandMovedEventData(command, prevPos, newPos, delta), command.ParentEvent.CommandsParent.TransformPoint(_localPointerPos));

            _graph.Graph.drawer.UpdateDraw();
        }

        private Vector2 ClampPositionForCommand(CommandView command, Vector2 pos)
        {
            command.ParentEvent.CommandsParent.GetLocalCorners(_canvasCorners);
            Rect commandRect = command.RectTransform.rect;
            
            float halfWidth = commandRect.width * 0.5f;
            float halfHeight = commandRect.height * 0.5f;

            // Bounds reach half the command's size past each edge, so a command may hang half
            // outside; e.g. corners at x -500 and 500 with width 200 allow x from -600 to 600.
            float clampedX = Mathf.Clamp(pos.x, _canvasCorners[0].x - halfWidth, _canvasCorners[2].x + halfWidth);
            float clampedY = Mathf.Clamp(pos.y, _canvasCorners[0].y - halfHeight, _canvasCorners[2].y + halfHeight);

            Vector2 clampedPos = new Vector2(clampedX, clampedY);

            return command.ParentEvent.CommandsParent.TransformPoint(clampedPos);
        }
    }
}
