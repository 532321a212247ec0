// Stand-in for RuntimeNodeEditor (customised fork): SignalSystem, INodeEvents, NodeMovedEventData. Not the real library.
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace RuntimeNodeEditor
{
    /// <summary>What a node moved by (Diff, in the node container's space) during one drag step.</summary>
    public class NodeMovedEventData
    {
        public Node Node { get; set; }
        public Vector2 Diff { get; set; }

        public NodeMovedEventData() { }

        public NodeMovedEventData(Node node, Vector2 diff)
        {
            Node = node;
            Diff = diff;
        }
    }

    /// <summary>The node-side events, as the game reads them through an interface.</summary>
    public interface INodeEvents
    {
        event Action<Node, PointerEventData> OnNodePointerClickEvent;
        event Action<Node, PointerEventData> OnNodePointerDownEvent;
        event Action<Node, PointerEventData> OnNodePointerUpEvent;
        event Action<Node, PointerEventData> OnNodePointerDragEvent;
        event Action<Node, PointerEventData> OnNodeBeginDragEvent;
        event Action<NodeMovedEventData> OnNodeMovedEvent;
        event Action<Node, PointerEventData> OnOpenRadialMenuEvent;
        event Action OnCloseRadialMenuEvent;

        void InvokeOpenMenu(Node node, PointerEventData eventData);
        void InvokeCloseMenu();
    }

    /// <summary>
    /// The event hub shared by a graph, its nodes and the game. Nodes and the graph raise the
    /// events through the Invoke* methods; the game subscribes.
    /// </summary>
    public class SignalSystem : INodeEvents
    {
        public event Action<Node, PointerEventData> OnNodePointerClickEvent;
        public event Action<Node, PointerEventData> OnNodePointerDownEvent;
        public event Action<Node, PointerEventData> OnNodePointerUpEvent;
        public event Action<Node, PointerEventData> OnNodePointerDragEvent;
        public event Action<Node, PointerEventData> OnNodeBeginDragEvent;
        public event Action<NodeMovedEventData> OnNodeMovedEvent;
        public event Action<Node, PointerEventData> OnOpenRadialMenuEvent;
        public event Action OnCloseRadialMenuEvent;

        public event Action<PointerEventData> OnGraphPointerClickEvent;
        public event Action<PointerEventData> OnGraphPointerDragEvent;
        public event Action<string, PointerEventData> OnConnectionPointerClickEvent;
        public event Action<Connection> OnSocketConnect;
        /// <summary>A connection drag ended over no other node.</summary>
        public event Action OnDragCancelled;

        public void InvokeNodePointerClick(Node node, PointerEventData eventData) => OnNodePointerClickEvent?.Invoke(node, eventData);
        public void InvokeNodePointerDown(Node node, PointerEventData eventData) => OnNodePointerDownEvent?.Invoke(node, eventData);
        public void InvokeNodePointerUp(Node node, PointerEventData eventData) => OnNodePointerUpEvent?.Invoke(node, eventData);
        public void InvokeNodePointerDrag(Node node, PointerEventData eventData) => OnNodePointerDragEvent?.Invoke(node, eventData);
        public void InvokeNodeBeginDrag(Node node, PointerEventData eventData) => OnNodeBeginDragEvent?.Invoke(node, eventData);
        public void InvokeNodeMoved(NodeMovedEventData data) => OnNodeMovedEvent?.Invoke(data);
        public void InvokeOpenMenu(Node node, PointerEventData eventData) => OnOpenRadialMenuEvent?.Invoke(node, eventData);
        public void InvokeCloseMenu() => OnCloseRadialMenuEvent?.Invoke();

        public void InvokeGraphPointerClick(PointerEventData eventData) => OnGraphPointerClickEvent?.Invoke(eventData);
        public void InvokeGraphPointerDrag(PointerEventData eventData) => OnGraphPointerDragEvent?.Invoke(eventData);
        public void InvokeConnectionPointerClick(string connId, PointerEventData eventData) => OnConnectionPointerClickEvent?.Invoke(connId, eventData);
        public void InvokeSocketConnect(Connection connection) => OnSocketConnect?.Invoke(connection);
        public void InvokeDragCancelled() => OnDragCancelled?.Invoke();
    }
}
