// Stand-in for Unity (Physics module): shape geometry (capsule/sphere and oriented box) for overlaps and casts. Not the real engine.
using System;

namespace UnityEngine
{
    internal enum ShapeKind { None, Capsule, Box }

    /// <summary>A world-space convex shape: a capsule (a sphere when A == B) or an oriented box.</summary>
    internal struct Shape
    {
        public ShapeKind Kind;
        public Vector3 A, B;          // capsule segment
        public float Radius;          // capsule radius (0 for a box)
        public Vector3 Center, Half;  // box
        public Quaternion Rot;        // box orientation

        public static Shape Capsule(Vector3 a, Vector3 b, float r) => new Shape { Kind = ShapeKind.Capsule, A = a, B = b, Radius = Math.Max(0f, r) };
        public static Shape Box(Vector3 c, Vector3 half, Quaternion rot) => new Shape { Kind = ShapeKind.Box, Center = c, Half = Collider.Abs(half), Rot = Quaternion.Normalize(rot) };

        /// <summary>The nearest point of the shape's core (segment or solid box) to p.</summary>
        public Vector3 ClosestCorePoint(Vector3 p)
        {
            if (Kind == ShapeKind.Capsule) return PhysicsGeometry.ClosestOnSegment(p, A, B);
            var l = Quaternion.Inverse(Rot) * (p - Center);
            var c = new Vector3(Math.Clamp(l.x, -Half.x, Half.x), Math.Clamp(l.y, -Half.y, Half.y), Math.Clamp(l.z, -Half.z, Half.z));
            return Center + Rot * c;
        }

        /// <summary>Distance from p to the shape's surface, 0 inside.</summary>
        public float Distance(Vector3 p)
        {
            if (Kind == ShapeKind.None) return float.PositiveInfinity;
            return Math.Max(0f, (p - ClosestCorePoint(p)).magnitude - Radius);
        }

        public Bounds Bounds()
        {
            if (Kind == ShapeKind.None) return default;
            if (Kind == ShapeKind.Capsule)
            {
                var r = new Vector3(Radius, Radius, Radius);
                var b = new Bounds(A, Vector3.zero);
                b.Encapsulate(A - r); b.Encapsulate(A + r); b.Encapsulate(B - r); b.Encapsulate(B + r);
                return b;
            }
            var bb = new Bounds(Center, Vector3.zero);
            for (int i = 0; i < 8; i++)
                bb.Encapsulate(Center + Rot * new Vector3((i & 1) == 0 ? -Half.x : Half.x, (i & 2) == 0 ? -Half.y : Half.y, (i & 4) == 0 ? -Half.z : Half.z));
            return bb;
        }
    }

    internal static class PhysicsGeometry
    {
        const float Eps = 1e-6f;

        static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

        public static Vector3 ClosestOnSegment(Vector3 p, Vector3 a, Vector3 b)
        {
            var ab = b - a; float len2 = Dot(ab, ab);
            if (len2 < Eps) return a;
            return a + ab * Math.Clamp(Dot(p - a, ab) / len2, 0f, 1f);
        }

        /// <summary>Smallest distance between segments [p1,q1] and [p2,q2].</summary>
        public static float SegmentSegmentDistance(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2)
        {
            Vector3 d1 = q1 - p1, d2 = q2 - p2, r = p1 - p2;
            float a = Dot(d1, d1), e = Dot(d2, d2), f = Dot(d2, r), s, t;
            if (a <= Eps && e <= Eps) return r.magnitude;
            if (a <= Eps) { s = 0f; t = Math.Clamp(f / e, 0f, 1f); }
            else
            {
                float c = Dot(d1, r);
                if (e <= Eps) { t = 0f; s = Math.Clamp(-c / a, 0f, 1f); }
                else
                {
                    float b = Dot(d1, d2), denom = a * e - b * b;
                    s = denom > Eps ? Math.Clamp((b * f - c * e) / denom, 0f, 1f) : 0f;
                    t = (b * s + f) / e;
                    if (t < 0f) { t = 0f; s = Math.Clamp(-c / a, 0f, 1f); }
                    else if (t > 1f) { t = 1f; s = Math.Clamp((b - c) / a, 0f, 1f); }
                }
            }
            return ((p1 + d1 * s) - (p2 + d2 * t)).magnitude;
        }

        /// <summary>Distance from a segment to a solid box (the distance along the segment is convex, so a ternary search finds its minimum).</summary>
        public static float SegmentBoxDistance(Vector3 a, Vector3 b, Shape box)
        {
            var inv = Quaternion.Inverse(box.Rot);
            Vector3 la = inv * (a - box.Center), lb = inv * (b - box.Center), h = box.Half;
            float D(float t)
            {
                var p = la + (lb - la) * t;
                float dx = Math.Max(Math.Abs(p.x) - h.x, 0f), dy = Math.Max(Math.Abs(p.y) - h.y, 0f), dz = Math.Max(Math.Abs(p.z) - h.z, 0f);
                return MathF.Sqrt(dx * dx + dy * dy + dz * dz);
            }
            float lo = 0f, hi = 1f;
            for (int i = 0; i < 60 && hi - lo > 1e-6f; i++)
            {
                float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
                if (D(m1) <= D(m2)) hi = m2; else lo = m1;
            }
            return Math.Min(D((lo + hi) * 0.5f), Math.Min(D(0f), D(1f)));
        }

        /// <summary>Separating-axis test of two oriented boxes.</summary>
        public static bool BoxesOverlap(Shape p, Shape q)
        {
            var pa = new[] { p.Rot * Vector3.right, p.Rot * Vector3.up, p.Rot * Vector3.forward };
            var qa = new[] { q.Rot * Vector3.right, q.Rot * Vector3.up, q.Rot * Vector3.forward };
            float[] ph = { p.Half.x, p.Half.y, p.Half.z }, qh = { q.Half.x, q.Half.y, q.Half.z };
            var d = q.Center - p.Center;
            bool Separated(Vector3 axis)
            {
                if (Dot(axis, axis) < 1e-10f) return false;
                float rp = 0f, rq = 0f;
                for (int i = 0; i < 3; i++) { rp += Math.Abs(Dot(pa[i], axis)) * ph[i]; rq += Math.Abs(Dot(qa[i], axis)) * qh[i]; }
                return Math.Abs(Dot(d, axis)) > rp + rq + 1e-5f;
            }
            for (int i = 0; i < 3; i++) if (Separated(pa[i]) || Separated(qa[i])) return false;
            for (int i = 0; i < 3; i++) for (int j = 0; j < 3; j++) if (Separated(Cross(pa[i], qa[j]))) return false;
            return true;
        }

        public static bool Overlap(Shape s1, Shape s2)
        {
            if (s1.Kind == ShapeKind.None || s2.Kind == ShapeKind.None) return false;
            if (s1.Kind == ShapeKind.Box && s2.Kind == ShapeKind.Box) return BoxesOverlap(s1, s2);
            if (s1.Kind == ShapeKind.Box) return SegmentBoxDistance(s2.A, s2.B, s1) <= s2.Radius;
            if (s2.Kind == ShapeKind.Box) return SegmentBoxDistance(s1.A, s1.B, s2) <= s1.Radius;
            return SegmentSegmentDistance(s1.A, s1.B, s2.A, s2.B) <= s1.Radius + s2.Radius;
        }

        /// <summary>
        /// Sweeps a sphere of radius castRadius (0 = a ray) from origin along dir by sphere tracing.
        /// A sweep that starts overlapping the shape hits at distance 0 with point zero and normal -dir (as Unity's sweeps report).
        /// </summary>
        public static bool Cast(Shape s, Vector3 origin, Vector3 dir, float castRadius, float maxDistance, out float distance, out Vector3 point, out Vector3 normal)
        {
            distance = 0f; point = Vector3.zero; normal = Vector3.zero;
            if (s.Kind == ShapeKind.None || float.IsNaN(maxDistance) || maxDistance < 0f) return false;
            dir = dir.normalized;
            if (dir == Vector3.zero) return false;
            if (s.Distance(origin) <= castRadius) { normal = -dir; return true; }
            float t = 0f;
            for (int i = 0; i < 1000; i++)
            {
                var p = origin + dir * t;
                float d = s.Distance(p) - castRadius;
                // A contact is accepted within about 1e-4 of the surface, more at long range.
                // Distance and a ray's point can therefore lie that far short of the surface,
                // where Unity's ray and sphere casts report the contact on the surface itself.
                if (d <= 1e-4f * Math.Max(1f, t * 1e-3f))
                {
                    if (t > maxDistance) return false;
                    distance = t;
                    var core = s.ClosestCorePoint(p);
                    var outward = p - core; float len = outward.magnitude;
                    var back = p - dir * 0.01f;
                    var n = back - s.ClosestCorePoint(back);
                    normal = n.sqrMagnitude > 1e-12f ? n.normalized : -dir;
                    point = len > 1e-6f ? core + outward * (Math.Min(len, s.Radius) / len) : core;
                    if (castRadius <= 0f) point = p;
                    return true;
                }
                t += d;
                if (t > maxDistance || t > 1e7f) return false;
            }
            return false;
        }
    }
}
