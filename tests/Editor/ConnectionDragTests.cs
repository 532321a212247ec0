/*
 * Builds three nodes in the behaviour editor, links the first to the second, then drags the
 * selected link's end onto the third with simulated touches and UI drag events. It checks that the
 * link now ends on the third node, that the drawer has left its connecting state, and that a later
 * one-finger drag pans the graph container.
 */
using System.Linq;
using Lean.Touch;
using LORNEREX.Runtime.BehaviourEditor;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests.Editor
{
    /// <summary>A selected link's end held by one finger and dropped on another node.</summary>
    public class ConnectionDragTests : EditorTest
    {
        [Fact]
        public void ALinksEndDroppedOnAnotherNodeMovesTheLink()
        {
            OpenEditor();
            Click(Editor, "_createNodeButton");
            Click(Editor, "_createNodeButton");
            // The editor opens with one node and the two clicks add two more; placing the others
            // 600 apart on different axes keeps the drop from landing on the wrong node.
            var (from, to, other) = (Nodes[0], Nodes[1], Nodes[2]);
            to.View.SetPosition(from.View.Position + new Vector2(600, 0));
            other.View.SetPosition(from.View.Position + new Vector2(0, -600));
            Connect(from, to);
            var link = Connections.All.Single(connection => connection.FromNodeId == from.Id);
            ClickConnection(link);
            var graph = Level.Resolve<IGraphProvider>().Graph;

            // The finger holds the line near its end on `to`, slides, and lifts over `other`.
            Vector2 held = Vector2.Lerp(graph.drawer.lineContainer.TransformPoint(graph.drawer.GetConnectionCenter(link.Id)), Where(to.View.Input), 0.5f);
            LeanTouch.SimulateFingerDown(held);
            LeanTouch.SimulateFingerMove(0, held + new Vector2(-10, 0));
            // The drag event follows a 10-unit finger move, so the drag has begun before the
            // finger reaches the other node.
            Send(graph, At(held + new Vector2(-10, 0)), ExecuteEvents.dragHandler);
            LeanTouch.SimulateFingerMove(0, Where(other.View));
            Send(graph, At(Where(other.View), other.View.gameObject), ExecuteEvents.endDragHandler);
            LeanTouch.SimulateFingerUp(0);
            Frames(1);

            var moved = Connections.All.Single(connection => connection.FromNodeId == from.Id);
            Assert.Equal(other.Id, moved.ToNodeId);
            Assert.False(graph.drawer.IsConnecting);
            Vector3 position = graph.GraphContainer.localPosition;
            LeanTouch.SimulateFingerDown(new Vector2(100, 100));
            LeanTouch.SimulateFingerMove(0, new Vector2(160, 70));
            LeanTouch.SimulateFingerUp(0);
            // The finger moves from (100,100) to (160,70), a change of (60,-30), and the container
            // must move by exactly that.
            Assert.Equal(position + new Vector3(60, -30), graph.GraphContainer.localPosition);
        }
    }
}
