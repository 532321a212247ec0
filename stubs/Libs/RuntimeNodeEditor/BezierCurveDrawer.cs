// Stand-in for RuntimeNodeEditor (customised fork): BezierCurveDrawer (connection geometry and views), Drawers, EditorDrawerSettings. Not the real library.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace RuntimeNodeEditor
{
    /// <summary>Line styles the drawer can use (only remembered: nothing is rendered).</summary>
    public enum Drawers
    {
        Bezier,
        Straight,
        Angled
    }

    public static class EditorDrawerSettings
    {
        public static Drawers CurrentDrawer { get; set; } = Drawers.Bezier;
    }

    /// <summary>The end-point circles of one drawn connection.</summary>
    public class ConnectionView : MonoBehaviour
    {
        public RectTransform StartPointCircleTransform { get; set; }
        public RectTransform EndPointCircleTransform { get; set; }
    }

    /// <summary>A UI line through Points (line-container space); state only.</summary>
    public class UILineRenderer : MaskableGraphic
    {
        public Vector2[] Points { get; set; } = new Vector2[0];
        public float LineThickness { get; set; } = 6f;
    }

    /// <summary>What the drawer keeps per connection.</summary>
    public class ConnectionData
    {
        public string Id;
        public Connection Connection;
        public ConnectionView View;
        public UILineRenderer LineRenderer;
        public Color Color = Color.white;
        public bool IsSelected;
        /// <summary>Output socket point and input socket point, in line-container space (as of the last query or draw).</summary>
        public Vector2 Start;
        public Vector2 End;
    }

    /// <summary>
    /// Keeps one view per connection under lineContainer. Geometry is the segment from the output
    /// socket's position to the input socket's position, in lineContainer's local space.
    /// </summary>
    public class BezierCurveDrawer : MonoBehaviour
    {
        public float LineThickness = 6f;
        public float SelectedLineThickness = 10f;

        private readonly List<ConnectionData> _connections = new List<ConnectionData>();
        private RectTransform _lineContainer;
        private NodeGraph _graph;

        public RectTransform lineContainer
        {
            get
            {
                if (!RneUtil.Usable(_lineContainer, transform)) _lineContainer = RneUtil.Rect(this);
                return _lineContainer;
            }
            set => _lineContainer = value;
        }

        /// <summary>True while a connection is being dragged out of a socket.</summary>
        public bool IsConnecting => ConnectingSocket != null;
        public Socket ConnectingSocket { get; private set; }
        public NodeGraph Graph => _graph;

        internal void Attach(NodeGraph graph) => _graph = graph;
        internal void BeginConnecting(Socket socket) => ConnectingSocket = socket;
        internal void EndConnecting() => ConnectingSocket = null;

        private ConnectionData Find(string id)
        {
            if (string.IsNullOrEmpty(id)) return null;
            foreach (ConnectionData d in _connections)
                if (d.Id == id) return d;
            return null;
        }

        public void Add(Connection connection)
        {
            if (connection == null || Find(connection.connId) != null) return;
            var data = new ConnectionData { Id = connection.connId, Connection = connection };
            Transform root = RneUtil.Child<RectTransform>(lineContainer, "Connection " + connection.connId);
            data.View = root.gameObject.AddComponent<ConnectionView>();
            data.View.StartPointCircleTransform = RneUtil.Child<RectTransform>(root, "StartPoint");
            data.View.EndPointCircleTransform = RneUtil.Child<RectTransform>(root, "EndPoint");
            data.LineRenderer = RneUtil.Child<UILineRenderer>(root, "Line");
            _connections.Add(data);
            Draw(data);
        }

        public void Remove(string id)
        {
            ConnectionData data = Find(id);
            if (data == null) return;
            _connections.Remove(data);
            if (data.View != null) Destroy(data.View.gameObject);
        }

        public void Clear()
        {
            foreach (ConnectionData data in _connections.ToArray())
                Remove(data.Id);
        }

        private Vector2 PointOf(object socket)
        {
            if (!(socket is Socket s) || s == null) return Vector2.zero;
            return lineContainer.InverseTransformPoint(s.transform.position);
        }

        private void Measure(ConnectionData data)
        {
            data.Start = PointOf(data.Connection.output);
            data.End = PointOf(data.Connection.input);
        }

        /// <summary>
        /// The connection nearest to point (lineContainer space): its id, the distance to its segment,
        /// and whether the point is nearer the output end (the "right" socket of the source node).
        /// No connection gives an empty id and float.MaxValue.
        /// </summary>
        public (string connId, float distance, bool isClickOnRight) GetNearestConnection(Vector2 point)
        {
            string bestId = string.Empty;
            float bestDistance = float.MaxValue;
            bool bestOnRight = false;
            foreach (ConnectionData data in _connections)
            {
                Measure(data);
                Vector2 ab = data.End - data.Start;
                float lengthSq = ab.sqrMagnitude;
                float t = lengthSq > 1e-6f ? Mathf.Clamp01(Vector2.Dot(point - data.Start, ab) / lengthSq) : 0f;
                float distance = (point - (data.Start + ab * t)).magnitude;
                if (distance >= bestDistance) continue;
                bestId = data.Id;
                bestDistance = distance;
                bestOnRight = (point - data.Start).sqrMagnitude < (point - data.End).sqrMagnitude;
            }
            return (bestId, bestDistance, bestOnRight);
        }

        /// <summary>Midpoint of the connection in lineContainer space (zero for an unknown id).</summary>
        public Vector3 GetConnectionCenter(string id)
        {
            ConnectionData data = Find(id);
            if (data == null) return Vector3.zero;
            Measure(data);
            return (data.Start + data.End) / 2f;
        }

        /// <summary>The connection's data with its views placed for the current geometry; an empty one for an unknown id.</summary>
        public ConnectionData GetConnectionData(string id)
        {
            ConnectionData data = Find(id);
            if (data == null) return new ConnectionData { Id = id };
            Draw(data);
            return data;
        }

        public void SetConnectionColor(string id, Color color)
        {
            ConnectionData data = Find(id);
            if (data == null) return;
            data.Color = color;
            if (data.LineRenderer != null) data.LineRenderer.color = color;
        }

        public void SetConnectionSelectStatus(string id, bool isSelected)
        {
            ConnectionData data = Find(id);
            if (data == null) return;
            data.IsSelected = isSelected;
            Draw(data);
        }

        /// <summary>Places every connection's views at its current geometry.</summary>
        public void UpdateDraw()
        {
            foreach (ConnectionData data in _connections)
                Draw(data);
        }

        private void Draw(ConnectionData data)
        {
            Measure(data);
            float thickness = data.IsSelected ? SelectedLineThickness : LineThickness;
            if (data.View != null)
            {
                Place(data.View.StartPointCircleTransform, data.Start, new Vector2(thickness * 2f, thickness * 2f));
                Place(data.View.EndPointCircleTransform, data.End, new Vector2(thickness * 2f, thickness * 2f));
            }
            if (data.LineRenderer != null)
            {
                Vector2 d = data.End - data.Start;
                Place(data.LineRenderer.rectTransform, (data.Start + data.End) / 2f,
                    new Vector2(Mathf.Abs(d.x) + thickness, Mathf.Abs(d.y) + thickness));
                data.LineRenderer.Points = new[] { data.Start, data.End };
                data.LineRenderer.LineThickness = thickness;
                data.LineRenderer.color = data.Color;
            }
        }

        /// <summary>Positions a view (whose parent shares lineContainer's space) centred on point.</summary>
        private void Place(RectTransform rect, Vector2 point, Vector2 size)
        {
            if (rect == null) return;
            Transform parent = rect.parent;
            Vector3 local = parent != null && parent != lineContainer
                ? parent.InverseTransformPoint(lineContainer.TransformPoint(point))
                : (Vector3)point;
            rect.localPosition = new Vector3(local.x, local.y, 0f);
            rect.sizeDelta = size;
        }
    }
}
