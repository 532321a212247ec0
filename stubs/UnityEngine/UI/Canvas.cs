// Stand-in for Unity UGUI (UnityEngine namespace): Canvas, CanvasGroup, RenderMode, RectTransformUtility. Not the real library.
using System;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    /// <summary>State only: nothing is drawn. enabled comes from Behaviour.</summary>
    public sealed class Canvas : Behaviour
    {
        public static event Action willRenderCanvases;

        public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public float referencePixelsPerUnit { get; set; } = 100f;

        /// <summary>Raises willRenderCanvases (layout is applied immediately by LayoutRebuilder in the stand-in).</summary>
        public static void ForceUpdateCanvases() => willRenderCanvases?.Invoke();
    }

    public sealed class CanvasGroup : Behaviour
    {
        private float m_Alpha = 1f;
        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }

        /// <summary>True when this object and its parents' enabled CanvasGroups (up to one with ignoreParentGroups) allow interaction.</summary>
        internal static bool AllowsInteraction(Transform from)
        {
            for (var t = from; t != null; t = t.parent)
            {
                foreach (var group in t.GetComponents<CanvasGroup>())
                {
                    if (!group.enabled) continue;
                    if (!group.interactable) return false;
                    if (group.ignoreParentGroups) return true;
                }
            }
            return true;
        }
    }

    /// <summary>Screen/local conversions. With a null camera (overlay canvases) screen space equals world space.</summary>
    public static class RectTransformUtility
    {
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector3.zero;
            if (rect == null) return false;
            var origin = new Vector3(screenPoint.x, screenPoint.y, -100000f);
            if (cam != null)
            {
                var ray = cam.ScreenPointToRay(screenPoint);
                return IntersectPlane(rect, ray.origin, ray.direction, out worldPoint);
            }
            return IntersectPlane(rect, origin, Vector3.forward, out worldPoint);
        }

        private static bool IntersectPlane(RectTransform rect, Vector3 origin, Vector3 direction, out Vector3 point)
        {
            point = Vector3.zero;
            var normal = rect.rotation * Vector3.back;
            float denom = Vector3.Dot(direction, normal);
            if (Mathf.Abs(denom) < 1e-6f) return false;
            // A distance below zero, meaning a point behind the ray's origin, still gives true in
            // this stub, unlike Unity, where Plane.Raycast fails for it and the conversion returns
            // false.
            float distance = Vector3.Dot(rect.position - origin, normal) / denom;
            point = origin + direction * distance;
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out var world)) return false;
            var local = rect.InverseTransformPoint(world);
            localPoint = new Vector2(local.x, local.y);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) => RectangleContainsScreenPoint(rect, screenPoint, null);

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            if (!ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out var local)) return false;
            var r = rect.rect;
            return local.x >= r.xMin && local.x <= r.xMax && local.y >= r.yMin && local.y <= r.yMax;
        }
    }
}
