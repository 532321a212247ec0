/*
 * Read-only payload for a dragged command's move: the view, its start and end positions and the
 * offset between them, sent through InvokeCommandMoved.
 */
using UnityEngine;

namespace LORNEREX.Runtime.BehaviourEditor
{
    public readonly struct CommandMovedEventData
    {
        public readonly CommandView Command;
        public readonly Vector2 From;
        public readonly Vector2 To;
        public readonly Vector2 Diff;

        public CommandMovedEventData(CommandView command, Vector2 from, Vector2 to, Vector2 diff)
        {
            Command = command;
            From = from;
            To = to;
            Diff = diff;
        }
    }
}
