// Stand-in for Unity (Physics module): Collider, Sphere/Box/CapsuleCollider, Rigidbody, RaycastHit and their world-space shapes. Not the real engine.
using System;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    /// <summary>A collider: a component whose world-space shape follows its transform (position, rotation, lossyScale).
    /// Abstract here, so a placeholder or [RequireComponent(typeof(Collider))] gets a concrete (box) collider.</summary>
    public abstract class Collider : Component
    {
        bool _enabled = true, _isTrigger;
        protected Collider() { PhysicsWorld.Hook(); }
        public bool enabled { get => _enabled; set => _enabled = value; }
        public bool isTrigger { get => _isTrigger; set { _isTrigger = value; PhysicsWorld.Hook(); } }
        public float contactOffset { get; set; } = 0.01f;
        public PhysicMaterial sharedMaterial { get; set; }

        /// <summary>The Rigidbody on this object or the nearest parent that has one.</summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var rb = t.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        public Bounds bounds { get { var s = GetShape(); return s.Bounds(); } }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            var shape = GetShape();
            if (shape.Kind == ShapeKind.None) return false;
            // A ray that starts inside the shape does not hit it (as in Unity).
            if (shape.Distance(ray.origin) <= 0f) return false;
            if (!PhysicsGeometry.Cast(shape, ray.origin, ray.direction, 0f, maxDistance, out var t, out var point, out var normal))
                return false;
            hitInfo = new RaycastHit { collider = this, point = point, normal = normal, distance = t };
            return true;
        }

        public Vector3 ClosestPoint(Vector3 position)
        {
            var s = GetShape();
            if (s.Kind == ShapeKind.None) return position;
            var c = s.ClosestCorePoint(position);
            var d = position - c; float len = d.magnitude;
            return len <= s.Radius ? position : c + d * (s.Radius / len);
        }

        internal virtual Shape GetShape() => default;

        internal static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override Shape GetShape()
        {
            var s = Abs(transform.lossyScale);
            var c = transform.TransformPoint(center);
            return Shape.Capsule(c, c, radius * Math.Max(s.x, Math.Max(s.y, s.z)));
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override Shape GetShape()
        {
            var s = Abs(transform.lossyScale);
            var half = new Vector3(Math.Abs(size.x) * s.x, Math.Abs(size.y) * s.y, Math.Abs(size.z) * s.z) * 0.5f;
            return Shape.Box(transform.TransformPoint(center), half, transform.rotation);
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        /// <summary>Axis of the capsule: 0 = X, 1 = Y, 2 = Z.</summary>
        public int direction { get; set; } = 1;

        internal override Shape GetShape()
        {
            var s = Abs(transform.lossyScale);
            float axisScale = direction == 0 ? s.x : direction == 2 ? s.z : s.y;
            float radScale = direction == 0 ? Math.Max(s.y, s.z) : direction == 2 ? Math.Max(s.x, s.y) : Math.Max(s.x, s.z);
            float r = radius * radScale;
            float halfSeg = Math.Max(0f, height * axisScale * 0.5f - r);
            var axis = direction == 0 ? Vector3.right : direction == 2 ? Vector3.forward : Vector3.up;
            var c = transform.TransformPoint(center);
            var worldAxis = transform.rotation * axis;
            return Shape.Capsule(c - worldAxis * halfSeg, c + worldAxis * halfSeg, r);
        }
    }

    public class PhysicMaterial : Object
    {
        public float dynamicFriction { get; set; } = 0.6f;
        public float staticFriction { get; set; } = 0.6f;
        public float bounciness { get; set; }
    }

    /// <summary>A rigidbody handle: it marks its object (and child colliders) as a body for trigger messages. No dynamics are simulated.</summary>
    public class Rigidbody : Component
    {
        public Rigidbody() { PhysicsWorld.Hook(); }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public bool detectCollisions { get; set; } = true;
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        /// <summary>
        /// velocity and angularVelocity are only stored in this stub: nothing moves the transform
        /// by them or by gravity, whereas Unity integrates them at each physics step.
        /// </summary>
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        /// <summary>
        /// MovePosition and MoveRotation set the transform at once in this stub, while in Unity the
        /// body moves there during the next physics step.
        /// </summary>
        public void MovePosition(Vector3 p) => transform.position = p;
        public void MoveRotation(Quaternion q) => transform.rotation = q;
        /// <summary>
        /// AddForce ignores both arguments and changes no velocity in this stub, unlike Unity,
        /// where the force alters the body's velocity.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { }
        public void Sleep() { }
        public void WakeUp() { }
    }

    public struct RaycastHit
    {
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Transform transform => collider != null ? collider.transform : null;
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
    }
}
