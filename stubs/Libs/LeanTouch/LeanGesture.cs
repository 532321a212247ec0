// Stand-in for Lean Touch (Lean.Touch): LeanGesture's multi-finger maths. Not the real library.
using System.Collections.Generic;
using UnityEngine;

namespace Lean.Touch
{
    public static class LeanGesture
    {
        /// <summary>Mean screen position of the fingers now (Vector2.zero for none).</summary>
        public static Vector2 GetScreenCenter(List<LeanFinger> fingers) => Center(fingers, last: false);

        /// <summary>
        /// Previous-frame spread over current spread (mean finger distance from the centre): below 1 when the fingers
        /// move apart, above 1 when they pinch together, 1 with fewer than two fingers or no spread.
        /// The mouse wheel is not simulated, so wheelSensitivity has no effect.
        /// </summary>
        public static float GetPinchRatio(List<LeanFinger> fingers, float wheelSensitivity = 0f)
        {
            if (fingers == null || fingers.Count < 2)
                return 1f;

            float current = Spread(fingers, last: false);
            float previous = Spread(fingers, last: true);
            if (current <= 0f || previous <= 0f)
                return 1f;
            return previous / current;
        }

        private static Vector2 Center(List<LeanFinger> fingers, bool last)
        {
            if (fingers == null || fingers.Count == 0)
                return Vector2.zero;
            float x = 0f, y = 0f;
            foreach (LeanFinger f in fingers)
            {
                Vector2 p = last ? f.LastScreenPosition : f.ScreenPosition;
                x += p.x;
                y += p.y;
            }
            return new Vector2(x / fingers.Count, y / fingers.Count);
        }

        private static float Spread(List<LeanFinger> fingers, bool last)
        {
            Vector2 center = Center(fingers, last);
            float sum = 0f;
            foreach (LeanFinger f in fingers)
                sum += ((last ? f.LastScreenPosition : f.ScreenPosition) - center).magnitude;
            return sum / fingers.Count;
        }
    }
}
