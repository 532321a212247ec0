/*
 * Gives access to the RuntimeNodeEditor signal system and to a node graph that can be replaced.
 */
using RuntimeNodeEditor;

namespace LORNEREX.Runtime.BehaviourEditor
{
    public interface IGraphProvider
    {
        SignalSystem Events { get; }
        NodeGraph Graph { get; set; }
    }
}
