/*
 * Holds the graph name and the name recorded on load, with an event for name changes.
 */
using System;

namespace LORNEREX.Runtime.BehaviourEditor
{
    public interface IGraphNameProvider
    {
        string Name { get; set; }
        string NameOnLoad { get; set; }
        event Action OnNameChanged;
    }
}
