/*
 * Float comparisons made with Mathf.Approximately, so tiny rounding errors still count as equal,
 * zero or one.
 */
using UnityEngine;

namespace LORNEREX.Runtime.Extensions
{
    public static class MathExtension
    {
        public static bool IsEqual(float a, float b) => Mathf.Approximately(a, b);

        public static bool IsZero(this float value) => IsEqual(value, 0f);

        public static bool IsOne(this float value) => IsEqual(value, 1f);
    }
}
