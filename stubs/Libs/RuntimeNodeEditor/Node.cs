// Stand-in for RuntimeNodeEditor (customised fork): Node, Socket, SocketInput, SocketOutput. Not the real library.
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace RuntimeNodeEditor
{
    public interface IInput { Node OwnerNode { get; } }
    public interface IOutput { Node OwnerNode { get; } }

    /// <summary>A connection end point on a node; its position is its transform's position.</summary>
    public class Socket : MonoBehaviour
    {
        private Node _owner;

        /// <summary>The node this socket belongs to (set by the node, else the nearest Node above it).</summary>
        public Node OwnerNode
        {
            get
            {
                if (_owner == null) _owner = GetComponentInParent<Node>();
                return _owner;
            }
            set => _owner = value;
        }
    }

    public class SocketInput : Socket, IInput { }

    public class SocketOutput : Socket, IOutput { }

    /// <summary>
    /// A graph node. Its panel is its own RectTransform; Position is that rect's anchoredPosition in
    /// the graph's node container. The sockets, background image and header text are created as
    /// children on first use when nothing was assigned, so a blank prefab works.
    /// </summary>
    public class Node : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler,
        IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public TMP_Text headerText;

        [SerializeField] protected Sprite _backgroundSprite;
        [SerializeField] protected Sprite _selectBackgroundSprite;

        private Image _backgroundImage;
        private SocketInput _input;
        private SocketOutput _output;

        /// <summary>The game's id for the node (set by the subclasses).</summary>
        public string Id { get; protected set; }
        /// <summary>Unique id the graph gives the node in InitNode.</summary>
        public string GraphInternalId { get; internal set; }
        public bool IsSelected { get; set; }
        /// <summary>True while a radial menu is open for this node: drags then neither move it nor raise events.</summary>
        public bool IsInvokedMenu { get; set; }
        public NodeGraph Graph { get; private set; }

        protected SignalSystem Signal => Graph != null ? Graph.Signal : null;

        protected Image _background
        {
            get
            {
                if (_backgroundImage == null || !RneUtil.IsInside(_backgroundImage.transform, transform))
                    _backgroundImage = RneUtil.Child<Image>(transform, "Background");
                return _backgroundImage;
            }
            set => _backgroundImage = value;
        }

        public RectTransform PanelRect => RneUtil.Rect(this);

        public Vector2 Position => PanelRect.anchoredPosition;

        public SocketInput Input
        {
            get
            {
                if (_input == null || !RneUtil.IsInside(_input.transform, transform))
                    _input = RneUtil.Child<SocketInput>(transform, "Input", new Vector2(0f, 0.5f));
                _input.OwnerNode = this;
                return _input;
            }
            set => _input = value;
        }

        public SocketOutput Output
        {
            get
            {
                if (_output == null || !RneUtil.IsInside(_output.transform, transform))
                    _output = RneUtil.Child<SocketOutput>(transform, "Output", new Vector2(1f, 0.5f));
                _output.OwnerNode = this;
                return _output;
            }
            set => _output = value;
        }

        internal void AttachTo(NodeGraph graph, string internalId)
        {
            Graph = graph;
            GraphInternalId = internalId;
            _ = Input;
            _ = Output;
            if (headerText == null)
                headerText = RneUtil.Child<TextMeshProUGUI>(transform, "Header");
        }

        internal void Detach() => Graph = null;

        public void SetPosition(Vector2 position)
        {
            PanelRect.anchoredPosition = position;
            if (Graph != null) Graph.RequestUpdateDrawing();
        }

        public void SetAsLastSibling() => transform.SetAsLastSibling();

        /// <summary>Default look: the background swaps to the selected sprite.</summary>
        public virtual void SetSelection(bool isSelected)
        {
            _background.sprite = isSelected ? _selectBackgroundSprite : _backgroundSprite;
            IsSelected = isSelected;
        }

        public virtual void OnPointerClick(PointerEventData eventData) => Signal?.InvokeNodePointerClick(this, eventData);

        public virtual void OnPointerDown(PointerEventData eventData) => Signal?.InvokeNodePointerDown(this, eventData);

        public virtual void OnPointerUp(PointerEventData eventData) => Signal?.InvokeNodePointerUp(this, eventData);

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (IsInvokedMenu) return;
            Signal?.InvokeNodeBeginDrag(this, eventData);
        }

        /// <summary>Moves the node by the pointer delta (screen pixels turned into container units).</summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (IsInvokedMenu) return;
            float scale = RneUtil.ScaleOf(PanelRect.parent);
            Vector2 diff = eventData.delta / scale;
            if (diff != Vector2.zero)
            {
                SetPosition(Position + diff);
                Signal?.InvokeNodeMoved(new NodeMovedEventData(this, diff));
            }
            Signal?.InvokeNodePointerDrag(this, eventData);
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (IsInvokedMenu) return;
            if (Graph != null) Graph.RequestUpdateDrawing();
        }
    }

    internal static class RneUtil
    {
        public static bool IsInside(Transform t, Transform root)
        {
            for (Transform p = t; p != null; p = p.parent)
                if (p == root) return true;
            return false;
        }

        /// <summary>A reference is kept if it lives under the owner or is a live (non-asset) object.</summary>
        public static bool Usable(Component c, Transform owner) =>
            c != null && (IsInside(c.transform, owner) || !c.gameObject.IsAsset);

        public static RectTransform Rect(Component c)
        {
            if (c.transform is RectTransform rt) return rt;
            rt = c.GetComponent<RectTransform>();
            return rt != null ? rt : c.gameObject.AddComponent<RectTransform>();
        }

        /// <summary>The named child carrying T, created (with a RectTransform) when absent.</summary>
        public static T Child<T>(Transform parent, string name, Vector2? anchor = null) where T : Component
        {
            Transform existing = parent.Find(name);
            if (existing != null)
            {
                T found = existing.GetComponent<T>();
                if (found != null) return found;
            }

            var go = new GameObject(name, typeof(RectTransform));
            RectTransform rt = Rect(go.transform);
            rt.SetParent(parent, false);
            if (anchor.HasValue)
            {
                rt.anchorMin = anchor.Value;
                rt.anchorMax = anchor.Value;
                rt.anchoredPosition = Vector2.zero;
            }
            T comp = go.GetComponent<T>();
            return comp != null ? comp : go.AddComponent<T>();
        }

        /// <summary>Fills the parent (anchors 0..1, no extra size).</summary>
        public static RectTransform Stretch(RectTransform rt)
        {
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;
            rt.sizeDelta = Vector2.zero;
            rt.anchoredPosition = Vector2.zero;
            return rt;
        }

        public static float ScaleOf(Transform t)
        {
            float s = t != null ? t.lossyScale.x : 1f;
            return Mathf.Abs(s) < 1e-6f ? 1f : s;
        }
    }
}
