// Stand-in for RuntimeNodeEditor (customised fork): NodeGraph, Connection, NodeEditorSettings. Not the real library.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace RuntimeNodeEditor
{
    /// <summary>Zoom limits and pointer tuning of a graph.</summary>
    public class NodeEditorSettings : ScriptableObject
    {
        public float ZoomMin = 0.3f;
        public float ZoomMax = 2f;
        /// <summary>Zoom change per scroll unit in OnGraphPointerScrolled.</summary>
        public float ZoomStep = 0.1f;
        /// <summary>A graph click this close (line-container units) to a connection clicks the connection.</summary>
        public float ConnectionClickRadius = 25f;
    }

    /// <summary>A link from an output socket to an input socket.</summary>
    public class Connection
    {
        public string connId;
        public IInput input;
        public IOutput output;
        /// <summary>Start time of the drag that made it (or the time passed to Connect).</summary>
        public float DraggingStartTime;
    }

    /// <summary>
    /// Holds the nodes and connections of one editor graph. Layout (created on first use when not
    /// assigned): this object → GraphContainer (panned and scaled) → the drawer's line container,
    /// nodeContainer, screensContainer.
    /// </summary>
    public class NodeGraph : MonoBehaviour, IPointerClickHandler, IDragHandler, IEndDragHandler
    {
        private RectTransform _graphContainer;
        private RectTransform _nodeContainer;
        private RectTransform _screensContainer;
        private BezierCurveDrawer _drawer;
        private NodeEditorSettings _settings;
        private Func<string, HashSet<Node>> _getParentsByInternalId;
        private readonly HashSet<Node> _ownedNodes = new HashSet<Node>();
        private Socket _draggedSocket;
        private bool _redrawRequested;

        public List<Node> nodes { get; } = new List<Node>();
        public List<Connection> connections { get; } = new List<Connection>();
        public SignalSystem Signal { get; private set; }
        /// <summary>When the current (or last) connection drag started; distinct per drag.</summary>
        public float DraggingStartTime { get; private set; } = -1f;

        public NodeEditorSettings Settings
        {
            get
            {
                if (_settings == null) _settings = ScriptableObject.CreateInstance<NodeEditorSettings>();
                return _settings;
            }
        }

        public RectTransform GraphContainer
        {
            get { EnsureLayout(); return _graphContainer; }
            set => _graphContainer = value;
        }

        public RectTransform nodeContainer
        {
            get { EnsureLayout(); return _nodeContainer; }
            set => _nodeContainer = value;
        }

        public RectTransform screensContainer
        {
            get { EnsureLayout(); return _screensContainer; }
            set => _screensContainer = value;
        }

        public BezierCurveDrawer drawer
        {
            get { EnsureLayout(); return _drawer; }
            set { _drawer = value; if (value != null) value.Attach(this); }
        }

        public float Zoom => GraphContainer.localScale.x;

        /// <summary>Side of a GraphContainer created here: the area nodes live (and are clamped) in.</summary>
        public const float DefaultGraphSize = 10000f;

        private void EnsureLayout()
        {
            if (!RneUtil.Usable(_graphContainer, transform))
            {
                _graphContainer = RneUtil.Child<RectTransform>(transform, "GraphContainer");
                _graphContainer.sizeDelta = new Vector2(DefaultGraphSize, DefaultGraphSize);
            }
            if (!RneUtil.Usable(_drawer, transform))
            {
                _drawer = RneUtil.Child<BezierCurveDrawer>(_graphContainer, "Connections");
                RneUtil.Stretch(RneUtil.Rect(_drawer));
                _drawer.Attach(this);
            }
            if (!RneUtil.Usable(_nodeContainer, transform))
                _nodeContainer = RneUtil.Stretch(RneUtil.Child<RectTransform>(_graphContainer, "Nodes"));
            if (!RneUtil.Usable(_screensContainer, transform))
                _screensContainer = RneUtil.Stretch(RneUtil.Child<RectTransform>(_graphContainer, "Screens"));
        }

        public void Init(SignalSystem signal, NodeEditorSettings settings, Func<string, HashSet<Node>> getParentsByInternalId)
        {
            Signal = signal;
            _settings = settings;
            _getParentsByInternalId = getParentsByInternalId;
            EnsureLayout();
            _drawer.Attach(this);
        }

        #region Nodes

        /// <summary>Instantiates the prefab under nodeContainer at pos and registers it.</summary>
        public Node CreateFromPrototype(Node prototype, Vector2 pos)
        {
            Node node = Instantiate(prototype, nodeContainer);
            node.GraphInternalId = null;
            node.SetPosition(pos);
            InitNode(node);
            _ownedNodes.Add(node);
            return node;
        }

        /// <summary>Registers a node (also one that already sits in the scene); idempotent.</summary>
        public void InitNode(Node node)
        {
            string id = node.GraphInternalId;
            if (string.IsNullOrEmpty(id) || nodes.Exists(n => n != node && n.GraphInternalId == id))
                id = Guid.NewGuid().ToString("N");
            node.AttachTo(this, id);
            if (!nodes.Contains(node)) nodes.Add(node);
            RequestUpdateDrawing();
        }

        /// <summary>Removes the node's connections, unregisters and destroys it.</summary>
        public void Delete(Node node)
        {
            if (node == null) return;
            foreach (Connection c in connections.ToArray())
                if (OwnerOf(c.input) == node || OwnerOf(c.output) == node)
                    Disconnect(c.connId);
            nodes.Remove(node);
            _ownedNodes.Remove(node);
            node.Detach();
            Destroy(node.gameObject);
            RequestUpdateDrawing();
        }

        /// <summary>Drops every connection and node; nodes made by CreateFromPrototype are destroyed, others only forgotten.</summary>
        public void Clear()
        {
            foreach (Connection c in connections.ToArray())
                Disconnect(c.connId);
            foreach (Node node in nodes.ToArray())
            {
                node.Detach();
                if (_ownedNodes.Contains(node) && node != null) Destroy(node.gameObject);
            }
            nodes.Clear();
            _ownedNodes.Clear();
            drawer.Clear();
            CancelConnecting();
        }

        /// <summary>Keeps the node inside nodeContainer's rect (axes where the container has a size).</summary>
        public void ClampNodePosition(Node node)
        {
            if (node == null) return;
            Rect area = nodeContainer.rect;
            Vector2 size = node.PanelRect.rect.size;
            Vector2 p = node.Position;
            if (area.width > 0f)
                p.x = area.width > size.x ? Mathf.Clamp(p.x, area.xMin + size.x / 2f, area.xMax - size.x / 2f) : area.center.x;
            if (area.height > 0f)
                p.y = area.height > size.y ? Mathf.Clamp(p.y, area.yMin + size.y / 2f, area.yMax - size.y / 2f) : area.center.y;
            if (p != node.Position) node.SetPosition(p);
        }

        #endregion

        #region Connections

        /// <summary>
        /// Links output → input. silent = true (the game's own Connect) does not raise OnSocketConnect;
        /// connections made by a drag (OnDragEnd) raise it.
        /// </summary>
        public Connection Connect(SocketInput input, SocketOutput output, float draggingStartTime = 0f, bool silent = false)
        {
            var connection = new Connection
            {
                connId = Guid.NewGuid().ToString("N"),
                input = input,
                output = output,
                DraggingStartTime = draggingStartTime
            };
            connections.Add(connection);
            drawer.Add(connection);
            RequestUpdateDrawing();
            if (!silent) Signal?.InvokeSocketConnect(connection);
            return connection;
        }

        public void Disconnect(Connection connection)
        {
            if (connection != null) Disconnect(connection.connId);
        }

        public void Disconnect(string id)
        {
            int index = connections.FindIndex(c => c.connId == id);
            if (index < 0) return;
            connections.RemoveAt(index);
            drawer.Remove(id);
            RequestUpdateDrawing();
        }

        /// <summary>Starts dragging a new connection out of socket (an input socket when isStart).</summary>
        public void StartConnectionCreating(Socket socket, bool isStart)
        {
            if (socket == null) return;
            _draggedSocket = socket;
            // Each drag gets its own start time, even when the clock has not moved since the last one.
            DraggingStartTime = Mathf.Max(Time.realtimeSinceStartup, DraggingStartTime + 0.02f);
            drawer.BeginConnecting(socket);
        }

        /// <summary>
        /// Ends a connection drag: over a node (its socket, or its panel; the node it started from too,
        /// whose refusal is the game's) the two are connected (OnSocketConnect is raised); over
        /// nothing OnDragCancelled is raised.
        /// </summary>
        public void OnDragEnd(PointerEventData eventData)
        {
            Socket from = _draggedSocket;
            if (from == null) return;
            CancelConnecting();

            Node target = eventData != null ? FindTargetNode(eventData, null) : null;
            if (target == null)
            {
                Signal?.InvokeDragCancelled();
                return;
            }

            if (from is SocketInput input)
                Connect(input, target.Output, DraggingStartTime);
            else
                Connect(target.Input, (SocketOutput)from, DraggingStartTime);
        }

        private void CancelConnecting()
        {
            _draggedSocket = null;
            if (_drawer != null) _drawer.EndConnecting();
        }

        private static Node OwnerOf(object socket) => socket is Socket s ? s.OwnerNode : null;

        private Node FindTargetNode(PointerEventData eventData, Node exclude)
        {
            GameObject hit = eventData.pointerCurrentRaycast.gameObject != null
                ? eventData.pointerCurrentRaycast.gameObject
                : eventData.pointerEnter;
            if (hit != null)
            {
                Socket socket = hit.GetComponentInParent<Socket>();
                Node node = socket != null ? socket.OwnerNode : hit.GetComponentInParent<Node>();
                if (node != null && node != exclude && nodes.Contains(node)) return node;
            }

            Node best = null;
            float bestArea = float.MaxValue;
            foreach (Node node in nodes)
            {
                if (node == null || node == exclude || !node.gameObject.activeInHierarchy) continue;
                bool over = RectTransformUtility.RectangleContainsScreenPoint(node.Input.transform as RectTransform, eventData.position)
                            || RectTransformUtility.RectangleContainsScreenPoint(node.Output.transform as RectTransform, eventData.position)
                            || RectTransformUtility.RectangleContainsScreenPoint(node.PanelRect, eventData.position);
                if (!over) continue;
                Rect r = node.PanelRect.rect;
                float area = r.width * r.height;
                // Innermost wins: a nested child over its ancestor, else the smaller (later on ties) panel.
                if (best == null || IsAncestor(best, node) || (!IsAncestor(node, best) && area <= bestArea))
                {
                    best = node;
                    bestArea = area;
                }
            }
            return best;
        }

        private bool IsAncestor(Node ancestor, Node node)
        {
            if (_getParentsByInternalId == null || string.IsNullOrEmpty(node.GraphInternalId)) return false;
            try
            {
                HashSet<Node> parents = _getParentsByInternalId(node.GraphInternalId);
                return parents != null && parents.Contains(ancestor);
            }
            catch (InvalidOperationException) { return false; }
            catch (KeyNotFoundException) { return false; }
        }

        #endregion

        #region Zoom and pan

        private Transform Viewport => GraphContainer.parent != null ? GraphContainer.parent : transform;

        private static Vector2 CenterOf(Transform t) => t is RectTransform rt ? rt.rect.center : Vector2.zero;

        public void ZoomMultiply(float factor) => ZoomFromCenter(Zoom * factor);

        /// <summary>Sets the zoom (clamped to ZoomMin..ZoomMax), keeping the content under the view centre in place.</summary>
        public void ZoomFromCenter(float zoom)
        {
            RectTransform content = GraphContainer;
            Transform viewport = Viewport;
            if (Mathf.Abs(content.localScale.x) < 1e-6f) content.localScale = Vector3.one;
            zoom = Mathf.Clamp(zoom, Settings.ZoomMin, Settings.ZoomMax);

            Vector2 center = CenterOf(viewport);
            Vector3 anchor = content.InverseTransformPoint(viewport.TransformPoint(center));
            content.localScale = new Vector3(zoom, zoom, 1f);
            Vector3 after = viewport.InverseTransformPoint(content.TransformPoint(anchor));
            Shift(content, center - (Vector2)after);
            RequestUpdateDrawing();
        }

        public void OnGraphPointerScrolled(float delta) => ZoomMultiply(Mathf.Max(0.01f, 1f + delta * Settings.ZoomStep));

        /// <summary>Pans by a screen-space delta.</summary>
        public void MoveGraph(Vector2 delta)
        {
            Shift(GraphContainer, delta / RneUtil.ScaleOf(Viewport));
            RequestUpdateDrawing();
        }

        /// <summary>Pans so that pos (in nodeContainer space) sits at the view centre.</summary>
        public void LookAtPosition(Vector3 pos)
        {
            Transform viewport = Viewport;
            Vector3 seen = viewport.InverseTransformPoint(nodeContainer.TransformPoint(pos));
            Shift(GraphContainer, CenterOf(viewport) - (Vector2)seen);
            RequestUpdateDrawing();
        }

        private static void Shift(Transform t, Vector2 by)
        {
            Vector3 p = t.localPosition;
            t.localPosition = new Vector3(p.x + by.x, p.y + by.y, p.z);
        }

        #endregion

        #region Drawing and graph pointer

        public void RequestUpdateDrawing() => _redrawRequested = true;

        private void LateUpdate()
        {
            if (!_redrawRequested) return;
            _redrawRequested = false;
            drawer.UpdateDraw();
        }

        /// <summary>A click near a connection clicks it; elsewhere it is a click on the empty graph.</summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            RectTransformUtility.ScreenPointToLocalPointInRectangle(drawer.lineContainer, eventData.position, null, out Vector2 local);
            (string connId, float distance, bool _) = drawer.GetNearestConnection(local);
            if (!string.IsNullOrEmpty(connId) && distance <= Settings.ConnectionClickRadius)
                Signal?.InvokeConnectionPointerClick(connId, eventData);
            else
                Signal?.InvokeGraphPointerClick(eventData);
        }

        public void OnDrag(PointerEventData eventData) => Signal?.InvokeGraphPointerDrag(eventData);

        /// <summary>
        /// The pointer that dragged over the graph is released: a connection drag started without a
        /// handle (the game's moving of a link's end) ends here, over the node it is dropped on.
        /// </summary>
        public void OnEndDrag(PointerEventData eventData) => OnDragEnd(eventData);

        #endregion
    }
}
