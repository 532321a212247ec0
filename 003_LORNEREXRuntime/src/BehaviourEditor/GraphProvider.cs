/*
 * Holds the loaded graph, which may be null, and one SignalSystem that is created once and serves
 * as the graph event hub.
 */
using RuntimeNodeEditor;

namespace LORNEREX.Runtime.BehaviourEditor
{
  public sealed class GraphProvider : IGraphProvider
  {
    public SignalSystem Events { get; }
    public NodeGraph Graph { get; set; }

    public GraphProvider()
    {
      Events = new SignalSystem();
    }
  }
}
