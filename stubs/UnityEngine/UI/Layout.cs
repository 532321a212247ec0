// Stand-in for Unity UGUI (UnityEngine.UI): layout groups, LayoutElement, ContentSizeFitter, LayoutRebuilder, CanvasScaler, GraphicRaycaster, AspectRatioFitter. Not the real library.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Something that reports a size to layout. A value below 0 means "not set".</summary>
    public interface ILayoutElement
    {
        void CalculateLayoutInputHorizontal();
        void CalculateLayoutInputVertical();
        float minWidth { get; }
        float preferredWidth { get; }
        float flexibleWidth { get; }
        float minHeight { get; }
        float preferredHeight { get; }
        float flexibleHeight { get; }
        int layoutPriority { get; }
    }

    public interface ILayoutIgnorer { bool ignoreLayout { get; } }

    public class LayoutElement : UIBehaviour, ILayoutElement, ILayoutIgnorer
    {
        public virtual bool ignoreLayout { get; set; }
        public virtual float minWidth { get; set; } = -1f;
        public virtual float minHeight { get; set; } = -1f;
        public virtual float preferredWidth { get; set; } = -1f;
        public virtual float preferredHeight { get; set; } = -1f;
        public virtual float flexibleWidth { get; set; } = -1f;
        public virtual float flexibleHeight { get; set; } = -1f;
        public virtual int layoutPriority { get; set; } = 1;
        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
    }

    /// <summary>
    /// Base of the layout groups. The stand-in lays out its active children when LayoutRebuilder runs: children are
    /// placed from the top-left (anchors set to the top-left corner), sized to their preferred size where the group
    /// controls child size, and the group's own size becomes the children's total (see LayoutRebuilder).
    /// </summary>
    public abstract class LayoutGroup : UIBehaviour, ILayoutElement
    {
        private Vector2 m_Total;
        protected RectTransform rectTransform => transform as RectTransform;

        public virtual float minWidth => m_Total.x;
        public virtual float preferredWidth => m_Total.x;
        public virtual float flexibleWidth => -1f;
        public virtual float minHeight => m_Total.y;
        public virtual float preferredHeight => m_Total.y;
        public virtual float flexibleHeight => -1f;
        public virtual int layoutPriority => 0;
        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }

        /// <summary>Children that take part in layout: active, not ignoring layout.</summary>
        protected List<RectTransform> rectChildren
        {
            get
            {
                var list = new List<RectTransform>();
                if (rectTransform == null) return list;
                for (int i = 0; i < rectTransform.childCount; i++)
                {
                    if (!(rectTransform.GetChild(i) is RectTransform child) || !child.gameObject.activeInHierarchy) continue;
                    bool ignore = false;
                    foreach (var c in child.GetComponents<Component>())
                        if (c is ILayoutIgnorer ig && (!(c is Behaviour b) || b.enabled) && ig.ignoreLayout) ignore = true;
                    if (!ignore) list.Add(child);
                }
                return list;
            }
        }

        /// <summary>Whether the group sets its own size on this axis when no ContentSizeFitter decides.</summary>
        internal virtual bool SetsOwnSize(int axis) => true;

        /// <summary>Positions and sizes the children; returns the total size they need.</summary>
        internal abstract Vector2 Arrange(List<RectTransform> children);

        internal void ApplyLayout() => m_Total = Arrange(rectChildren);

        protected static void Place(RectTransform child, float x, float y, float w, float h, bool setW, bool setH)
        {
            var current = child.rect.size;
            var top = new Vector2(0f, 1f);
            child.anchorMin = top;
            child.anchorMax = top;
            child.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, setW ? w : current.x);
            child.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, setH ? h : current.y);
            var size = child.rect.size;
            var pivot = child.pivot;
            child.anchoredPosition = new Vector2(x + size.x * pivot.x, -y - size.y * (1f - pivot.y));
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }
        public bool childForceExpandWidth { get; set; } = true;
        public bool childForceExpandHeight { get; set; } = true;
        public bool childControlWidth { get; set; } = true;
        public bool childControlHeight { get; set; } = true;
        public bool childScaleWidth { get; set; }
        public bool childScaleHeight { get; set; }
        public bool reverseArrangement { get; set; }

        /// <summary>
        /// Padding, child alignment, childForceExpand, childScale and flexible sizes play no part
        /// here: each controlled child gets its preferred size, whereas Unity shares out the
        /// group's current size by min, preferred and flexible values.
        /// </summary>
        protected Vector2 ArrangeAlong(List<RectTransform> children, int axis)
        {
            if (reverseArrangement) children.Reverse();
            float pos = 0f, cross = 0f;
            for (int i = 0; i < children.Count; i++)
            {
                var c = children[i];
                float w = LayoutUtility.GetPreferredWidth(c), h = LayoutUtility.GetPreferredHeight(c);
                if (axis == 0) Place(c, pos, 0f, w, h, childControlWidth, childControlHeight);
                else Place(c, 0f, pos, w, h, childControlWidth, childControlHeight);
                var size = c.rect.size;
                pos += (axis == 0 ? size.x : size.y) + (i < children.Count - 1 ? spacing : 0f);
                cross = Mathf.Max(cross, axis == 0 ? size.y : size.x);
            }
            return axis == 0 ? new Vector2(pos, cross) : new Vector2(cross, pos);
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        internal override Vector2 Arrange(List<RectTransform> children) => ArrangeAlong(children, 0);
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        internal override Vector2 Arrange(List<RectTransform> children) => ArrangeAlong(children, 1);
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Corner { UpperLeft, UpperRight, LowerLeft, LowerRight }
        public enum Axis { Horizontal, Vertical }
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }

        private int m_ConstraintCount = 2;
        public Corner startCorner { get; set; } = Corner.UpperLeft;
        public Axis startAxis { get; set; } = Axis.Horizontal;
        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
        public Vector2 spacing { get; set; } = Vector2.zero;
        public Constraint constraint { get; set; } = Constraint.Flexible;
        public int constraintCount { get => m_ConstraintCount; set => m_ConstraintCount = Mathf.Max(1, value); }

        // A flexible grid fits its columns to its current width, so it only sets its height.
        internal override bool SetsOwnSize(int axis) => constraint != Constraint.Flexible || axis == 1;

        internal override Vector2 Arrange(List<RectTransform> children)
        {
            int n = children.Count;
            if (n == 0) return Vector2.zero;
            int cols;
            if (constraint == Constraint.FixedColumnCount) cols = constraintCount;
            else if (constraint == Constraint.FixedRowCount) cols = Mathf.CeilToInt(n / (float)constraintCount);
            else
            {
                float width = rectTransform != null ? rectTransform.rect.width : 0f;
                cols = Mathf.Max(1, Mathf.FloorToInt((width + spacing.x + 0.001f) / (cellSize.x + spacing.x)));
            }
            cols = Mathf.Max(1, Mathf.Min(cols, n));
            int rows = Mathf.CeilToInt(n / (float)cols);
            if (startAxis == Axis.Vertical && constraint == Constraint.FixedRowCount) { rows = Mathf.Min(constraintCount, n); cols = Mathf.CeilToInt(n / (float)rows); }
            for (int i = 0; i < n; i++)
            {
                int col = startAxis == Axis.Horizontal ? i % cols : i / rows;
                int row = startAxis == Axis.Horizontal ? i / cols : i % rows;
                if (startCorner == Corner.UpperRight || startCorner == Corner.LowerRight) col = cols - 1 - col;
                if (startCorner == Corner.LowerLeft || startCorner == Corner.LowerRight) row = rows - 1 - row;
                Place(children[i], col * (cellSize.x + spacing.x), row * (cellSize.y + spacing.y), cellSize.x, cellSize.y, true, true);
            }
            return new Vector2(cols * cellSize.x + (cols - 1) * spacing.x, rows * cellSize.y + (rows - 1) * spacing.y);
        }
    }

    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }
        public FitMode horizontalFit { get; set; } = FitMode.Unconstrained;
        public FitMode verticalFit { get; set; } = FitMode.Unconstrained;
        /// <summary>
        /// Each of these two fits both axes at once, whereas Unity's sets only the width or only
        /// the height.
        /// </summary>
        public virtual void SetLayoutHorizontal() => LayoutRebuilder.ApplySizeFitting(transform as RectTransform);
        public virtual void SetLayoutVertical() => LayoutRebuilder.ApplySizeFitting(transform as RectTransform);
    }

    public class AspectRatioFitter : UIBehaviour
    {
        public enum AspectMode { None, WidthControlsHeight, HeightControlsWidth, FitInParent, EnvelopeParent }

        private AspectMode m_AspectMode;
        private float m_AspectRatio = 1f;

        public AspectMode aspectMode { get => m_AspectMode; set { m_AspectMode = value; UpdateRect(); } }
        public float aspectRatio { get => m_AspectRatio; set { m_AspectRatio = Mathf.Max(0.001f, value); UpdateRect(); } }

        protected override void OnEnable() { base.OnEnable(); UpdateRect(); }

        /// <summary>Sizes the RectTransform to the aspect ratio (real maths over the parent's rect for Fit/Envelope).</summary>
        public void UpdateRect()
        {
            var rt = transform as RectTransform;
            if (rt == null || !isActiveAndEnabled) return;
            switch (m_AspectMode)
            {
                case AspectMode.WidthControlsHeight:
                    rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, rt.rect.width / m_AspectRatio);
                    break;
                case AspectMode.HeightControlsWidth:
                    rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, rt.rect.height * m_AspectRatio);
                    break;
                case AspectMode.FitInParent:
                case AspectMode.EnvelopeParent:
                    var parent = rt.parent as RectTransform;
                    if (parent == null) break;
                    var ps = parent.rect.size;
                    float w = ps.x, h = w / m_AspectRatio;
                    bool tooTall = h > ps.y;
                    if (m_AspectMode == AspectMode.FitInParent ? tooTall : !tooTall) { h = ps.y; w = h * m_AspectRatio; }
                    rt.anchorMin = Vector2.zero;
                    rt.anchorMax = Vector2.one;
                    rt.anchoredPosition = Vector2.zero;
                    rt.sizeDelta = new Vector2(w - ps.x, h - ps.y);
                    break;
            }
        }
    }

    /// <summary>
    /// Settings only: nothing here changes the Canvas's scaleFactor, which Unity's CanvasScaler
    /// recomputes from these values and sets on its Canvas.
    /// </summary>
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public enum ScreenMatchMode { MatchWidthOrHeight = 0, Expand = 1, Shrink = 2 }

        public ScaleMode uiScaleMode { get; set; } = ScaleMode.ConstantPixelSize;
        public float scaleFactor { get; set; } = 1f;
        public float referencePixelsPerUnit { get; set; } = 100f;
        public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
        public ScreenMatchMode screenMatchMode { get; set; } = ScreenMatchMode.MatchWidthOrHeight;
        public float matchWidthOrHeight { get; set; }
    }

    public class GraphicRaycaster : BaseRaycaster
    {
        public enum BlockingObjects { None, TwoD, ThreeD, All }
        public bool ignoreReversedGraphics { get; set; } = true;
        public BlockingObjects blockingObjects { get; set; } = BlockingObjects.None;

        /// <summary>Headless: nothing is hit.</summary>
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList) { }
    }

    public static class LayoutUtility
    {
        public static float GetMinWidth(RectTransform rect) => GetLayoutProperty(rect, e => e.minWidth, 0f);
        public static float GetMinHeight(RectTransform rect) => GetLayoutProperty(rect, e => e.minHeight, 0f);

        /// <summary>The preferred width: the highest-priority ILayoutElement that sets it (at least its min); otherwise the current width.</summary>
        public static float GetPreferredWidth(RectTransform rect)
            => Mathf.Max(GetMinWidth(rect), GetLayoutProperty(rect, e => e.preferredWidth, rect != null ? rect.rect.width : 0f));

        /// <summary>
        /// Falls back to the current height, as the width getter falls back to the current width;
        /// Unity's LayoutUtility uses 0 when no element sets a preferred size.
        /// </summary>
        public static float GetPreferredHeight(RectTransform rect)
            => Mathf.Max(GetMinHeight(rect), GetLayoutProperty(rect, e => e.preferredHeight, rect != null ? rect.rect.height : 0f));

        public static float GetPreferredSize(RectTransform rect, int axis) => axis == 0 ? GetPreferredWidth(rect) : GetPreferredHeight(rect);
        public static float GetMinSize(RectTransform rect, int axis) => axis == 0 ? GetMinWidth(rect) : GetMinHeight(rect);

        public static float GetLayoutProperty(RectTransform rect, System.Func<ILayoutElement, float> property, float defaultValue)
        {
            if (rect == null) return defaultValue;
            float best = defaultValue;
            int bestPriority = int.MinValue;
            foreach (var c in rect.GetComponents<Component>())
            {
                if (!(c is ILayoutElement e)) continue;
                if (c is Behaviour b && !b.isActiveAndEnabled) continue;
                float v = property(e);
                if (v < 0f) continue;
                if (e.layoutPriority > bestPriority) { best = v; bestPriority = e.layoutPriority; }
                else if (e.layoutPriority == bestPriority && v > best) best = v;
            }
            return best;
        }
    }

    /// <summary>
    /// Immediate layout. ForceRebuildLayoutImmediate(root) works bottom-up over root's subtree: each layout group
    /// arranges its active children, then an object's size is set from what it contains: on each axis by its
    /// ContentSizeFitter when it has one, otherwise by its layout group (main and cross axis; a flexible grid only
    /// its height). So code reading sizeDelta right after sees the new size.
    /// </summary>
    public class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            if (layoutRoot == null) return;
            Rebuild(layoutRoot);
        }

        /// <summary>
        /// Rebuilds at once, rooted at rect itself; Unity only queues a rebuild, rooted at the
        /// topmost enclosing layout group, for the next canvas update.
        /// </summary>
        public static void MarkLayoutForRebuild(RectTransform rect) => ForceRebuildLayoutImmediate(rect);

        private static void Rebuild(RectTransform rt)
        {
            for (int i = 0; i < rt.childCount; i++)
                if (rt.GetChild(i) is RectTransform child && child.gameObject.activeInHierarchy) Rebuild(child);
            foreach (var c in rt.GetComponents<Component>())
                if (c is ILayoutElement e && (!(c is Behaviour b) || b.isActiveAndEnabled)) { e.CalculateLayoutInputHorizontal(); e.CalculateLayoutInputVertical(); }
            // Everything runs in one bottom-up pass per object; Unity runs a horizontal pass over
            // the whole tree, inputs bottom-up and then sizes top-down, before a vertical one.
            var group = ActiveGroup(rt);
            if (group != null) group.ApplyLayout();
            ApplySizeFitting(rt);
            var aspect = rt.GetComponent<AspectRatioFitter>();
            if (aspect != null) aspect.UpdateRect();
        }

        private static LayoutGroup ActiveGroup(RectTransform rt)
        {
            var group = rt.GetComponent<LayoutGroup>();
            return group != null && group.isActiveAndEnabled ? group : null;
        }

        internal static void ApplySizeFitting(RectTransform rt)
        {
            if (rt == null) return;
            var fitter = rt.GetComponent<ContentSizeFitter>();
            if (fitter != null && !fitter.isActiveAndEnabled) fitter = null;
            // Without a ContentSizeFitter, a layout group here sizes its own object; in Unity a
            // layout group never changes its own size, which is left to a ContentSizeFitter or a
            // parent layout.
            var group = ActiveGroup(rt);
            for (int axis = 0; axis < 2; axis++)
            {
                ContentSizeFitter.FitMode mode;
                if (fitter != null) mode = axis == 0 ? fitter.horizontalFit : fitter.verticalFit;
                else if (group != null && group.SetsOwnSize(axis)) mode = ContentSizeFitter.FitMode.PreferredSize;
                else continue;
                if (mode == ContentSizeFitter.FitMode.Unconstrained) continue;
                float size = mode == ContentSizeFitter.FitMode.MinSize ? LayoutUtility.GetMinSize(rt, axis) : LayoutUtility.GetPreferredSize(rt, axis);
                rt.SetSizeWithCurrentAnchors(axis == 0 ? RectTransform.Axis.Horizontal : RectTransform.Axis.Vertical, size);
            }
        }
    }
}
