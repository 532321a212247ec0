/*
 * Tests whether two UI rects overlap on screen by turning each one's four world corners into an
 * axis-aligned Rect and comparing those Rects.
 */
using UnityEngine;

namespace LORNEREX.Runtime.BehaviourEditor
{
    public static class RectTransformExtensions
    {
        /// <summary>
        /// Scratch buffers that GetWorldCorners fills on each call, so an overlap check allocates
        /// no arrays.
        /// </summary>
        private static readonly Vector3[] CornersA = new Vector3[4];
        private static readonly Vector3[] CornersB = new Vector3[4];

        /// <summary>
        /// True when the two rects' world-space bounds (x, y) intersect; rects that only touch
        /// at an edge do not overlap.
        /// </summary>
        public static bool IsRectTransformOverlap(this RectTransform rect, RectTransform other)
        {
            if (rect == null || other == null)
            {
                return false;
            }

            Rect a = WorldBounds(rect, CornersA);
            Rect b = WorldBounds(other, CornersB);
            return a.Overlaps(b);
        }

        /// <summary>
        /// Takes the min and max over all four corners, so a rotated rect gets its enclosing box,
        /// and z is dropped; corners (0,1), (1,0), (2,1), (1,2) give the box (0,0) to (2,2).
        /// </summary>
        private static Rect WorldBounds(RectTransform rect, Vector3[] corners)
        {
            rect.GetWorldCorners(corners);
            Vector2 min = corners[0];
            Vector2 max = corners[0];
            for (int i = 1; i < corners.Length; i++)
            {
                min = Vector2.Min(min, corners[i]);
                max = Vector2.Max(max, corners[i]);
            }

            return Rect.MinMaxRect(min.x, min.y, max.x, max.y);
        }
    }
}
