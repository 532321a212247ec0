// Stand-in for Unity (Physics module): Physics queries over live colliders and trigger messages each fixed step. Not the real engine.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        public static bool queriesHitTriggers { get; set; } = true;
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
        public static bool autoSyncTransforms { get; set; }

        /// <summary>
        /// Does nothing here; in Unity it pushes pending Transform changes to the physics engine,
        /// while this stub reads every collider's shape afresh on each query and step.
        /// </summary>
        public static void SyncTransforms() { }
        /// <summary>Runs one physics step now: the trigger messages of the current overlaps.</summary>
        public static void Simulate(float step) => PhysicsWorld.Step();

        // ---- Raycasts ----
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(origin, direction, out _, maxDistance, layerMask, queryTriggerInteraction);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => SphereCastFirst(origin, 0f, direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(ray.origin, ray.direction, out _, maxDistance, layerMask, queryTriggerInteraction);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        /// <summary>
        /// Sweep sorts the hits nearest first; Unity leaves the order of RaycastAll results
        /// undefined, so that order is not something to rely on.
        /// </summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => PhysicsWorld.Sweep(ray.origin, 0f, ray.direction, maxDistance, layerMask, queryTriggerInteraction).ToArray();
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => PhysicsWorld.Sweep(origin, 0f, direction, maxDistance, layerMask, queryTriggerInteraction).ToArray();
        /// <summary>
        /// When results is shorter than the hit count, the nearest hits are kept because Sweep
        /// sorted them; Unity gives no order for non-alloc results.
        /// </summary>
        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Copy(PhysicsWorld.Sweep(ray.origin, 0f, ray.direction, maxDistance, layerMask, queryTriggerInteraction), results);
        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Copy(PhysicsWorld.Sweep(origin, 0f, direction, maxDistance, layerMask, queryTriggerInteraction), results);

        // ---- Sphere casts ----
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => SphereCastFirst(origin, radius, direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => SphereCastFirst(ray.origin, radius, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => PhysicsWorld.Sweep(origin, radius, direction, maxDistance, layerMask, queryTriggerInteraction).ToArray();
        public static int SphereCastNonAlloc(Vector3 origin, float radius, Vector3 direction, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Copy(PhysicsWorld.Sweep(origin, radius, direction, maxDistance, layerMask, queryTriggerInteraction), results);
        public static int SphereCastNonAlloc(Ray ray, float radius, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Copy(PhysicsWorld.Sweep(ray.origin, radius, ray.direction, maxDistance, layerMask, queryTriggerInteraction), results);

        // ---- Overlaps ----
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => PhysicsWorld.Overlap(Shape.Capsule(position, position, radius), layerMask, queryTriggerInteraction).ToArray();
        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Copy(PhysicsWorld.Overlap(Shape.Capsule(position, position, radius), layerMask, queryTriggerInteraction), results);
        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => PhysicsWorld.Overlap(Shape.Capsule(position, position, radius), layerMask, queryTriggerInteraction).Count > 0;

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents) => OverlapBox(center, halfExtents, Quaternion.identity);
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => PhysicsWorld.Overlap(Shape.Box(center, halfExtents, orientation), layerMask, queryTriggerInteraction).ToArray();
        public static int OverlapBoxNonAlloc(Vector3 center, Vector3 halfExtents, Collider[] results) => OverlapBoxNonAlloc(center, halfExtents, results, Quaternion.identity);
        public static int OverlapBoxNonAlloc(Vector3 center, Vector3 halfExtents, Collider[] results, Quaternion orientation, int mask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Copy(PhysicsWorld.Overlap(Shape.Box(center, halfExtents, orientation), mask, queryTriggerInteraction), results);
        public static bool CheckBox(Vector3 center, Vector3 halfExtents) => CheckBox(center, halfExtents, Quaternion.identity);
        public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layermask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => PhysicsWorld.Overlap(Shape.Box(center, halfExtents, orientation), layermask, queryTriggerInteraction).Count > 0;

        public static Collider[] OverlapCapsule(Vector3 point0, Vector3 point1, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => PhysicsWorld.Overlap(Shape.Capsule(point0, point1, radius), layerMask, queryTriggerInteraction).ToArray();

        /// <summary>
        /// A sphere (radius above 0) that already overlaps a collider at the origin gets that
        /// collider from Sweep first, at distance 0, so it is reported here. Unity's SphereCast
        /// does not detect colliders that the sphere starts overlapping. A ray (radius 0) skips
        /// them, as in Unity.
        /// </summary>
        static bool SphereCastFirst(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction q)
        {
            var hits = PhysicsWorld.Sweep(origin, radius, direction, maxDistance, layerMask, q);
            hitInfo = hits.Count > 0 ? hits[0] : default;
            return hits.Count > 0;
        }

        static int Copy<T>(List<T> found, T[] results)
        {
            if (results == null) return 0;
            int n = Math.Min(found.Count, results.Length);
            for (int i = 0; i < n; i++) results[i] = found[i];
            return n;
        }
    }

    /// <summary>The stand-in's physics world: the live colliders, and the trigger pairs tracked between fixed steps.</summary>
    internal static class PhysicsWorld
    {
        static readonly Dictionary<(Collider, Collider), bool> Touching = new Dictionary<(Collider, Collider), bool>();
        static readonly Dictionary<(Type, string), MethodInfo> Handlers = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>(Re)subscribes the trigger step to the player loop; idempotent, so it survives EngineLoop.Reset clearing hooks.</summary>
        public static void Hook()
        {
            EngineLoop.FixedUpdated -= Step;
            EngineLoop.FixedUpdated += Step;
        }

        static bool Live(Collider c) =>
            c != null && c.enabled && c.gameObject != null && c.gameObject.activeInHierarchy && !c.gameObject.IsAsset;

        /// <summary>Enabled colliders of active GameObjects in the loaded scenes.</summary>
        public static List<Collider> LiveColliders()
        {
            Hook();
            var list = new List<Collider>();
            foreach (var c in Object.FindObjectsOfType<Collider>())
                if (Live(c)) list.Add(c);
            return list;
        }

        static bool Accept(Collider c, int layerMask, QueryTriggerInteraction q)
        {
            if ((layerMask & (1 << c.gameObject.layer)) == 0) return false;
            if (!c.isTrigger) return true;
            return q == QueryTriggerInteraction.Collide || q == QueryTriggerInteraction.UseGlobal && Physics.queriesHitTriggers;
        }

        public static List<Collider> Overlap(Shape query, int layerMask, QueryTriggerInteraction q)
        {
            var found = new List<Collider>();
            foreach (var c in LiveColliders())
                if (Accept(c, layerMask, q) && PhysicsGeometry.Overlap(query, c.GetShape()))
                    found.Add(c);
            return found;
        }

        /// <summary>Every hit of a ray (radius 0) or sphere sweep, nearest first. Rays ignore colliders they start inside.</summary>
        public static List<RaycastHit> Sweep(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction q)
        {
            var hits = new List<RaycastHit>();
            foreach (var c in LiveColliders())
            {
                if (!Accept(c, layerMask, q)) continue;
                var shape = c.GetShape();
                if (radius <= 0f && shape.Distance(origin) <= 0f) continue;
                if (PhysicsGeometry.Cast(shape, origin, direction, radius, maxDistance, out var t, out var point, out var normal))
                    hits.Add(new RaycastHit { collider = c, point = point, normal = normal, distance = t });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        /// <summary>
        /// One fixed step of trigger detection: for pairs with at least one trigger and at least one Rigidbody (not the same body),
        /// OnTriggerEnter when the overlap starts, OnTriggerStay while it lasts, OnTriggerExit when it ends. A pair whose collider was
        /// disabled, deactivated or destroyed is dropped without OnTriggerExit, as in Unity.
        /// </summary>
        public static void Step()
        {
            var live = LiveColliders();
            var now = new HashSet<(Collider, Collider)>();
            var shapes = new Shape[live.Count];
            var bodies = new Rigidbody[live.Count];
            for (int i = 0; i < live.Count; i++) { shapes[i] = live[i].GetShape(); bodies[i] = live[i].attachedRigidbody; }
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    // Only pairs with a trigger go on. Two solid colliders therefore never get
                    // OnCollisionEnter, OnCollisionStay or OnCollisionExit here, where Unity sends
                    // those when a non-kinematic Rigidbody is involved.
                    if (!live[i].isTrigger && !live[j].isTrigger) continue;
                    if (bodies[i] == null && bodies[j] == null) continue;
                    if (bodies[i] != null && ReferenceEquals(bodies[i], bodies[j])) continue;
                    if (!PhysicsGeometry.Overlap(shapes[i], shapes[j])) continue;
                    var a = live[i]; var b = live[j];
                    now.Add(a.GetInstanceID() <= b.GetInstanceID() ? (a, b) : (b, a));
                }

            var events = new List<(string, Collider, Collider)>();
            foreach (var pair in Touching.Keys)
            {
                if (now.Contains(pair)) events.Add(("OnTriggerStay", pair.Item1, pair.Item2));
                else if (Live(pair.Item1) && Live(pair.Item2)) events.Add(("OnTriggerExit", pair.Item1, pair.Item2));
            }
            foreach (var pair in now)
                if (!Touching.ContainsKey(pair)) events.Add(("OnTriggerEnter", pair.Item1, pair.Item2));
            Touching.Clear();
            foreach (var pair in now) Touching[pair] = true;

            // Exits first, then enters, then stays.
            foreach (var (message, a, b) in events.OrderBy(e => Rank(e.Item1)))
            {
                Send(a, message, b);
                Send(b, message, a);
            }
        }

        static int Rank(string message) => message == "OnTriggerExit" ? 0 : message == "OnTriggerEnter" ? 1 : 2;

        /// <summary>Sends a trigger message to the MonoBehaviours of the collider's object and of its Rigidbody's object (disabled scripts included,
        /// as in Unity); none to an object deactivated by an earlier message of the step (a bullet back in its pool).</summary>
        static void Send(Collider self, string message, Collider other)
        {
            if (self == null || other == null || !self.gameObject.activeInHierarchy) return;
            var targets = new List<GameObject> { self.gameObject };
            var rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject) targets.Add(rb.gameObject);
            foreach (var go in targets)
                foreach (var mb in go.GetComponents<MonoBehaviour>())
                {
                    if (mb == null) continue;
                    var method = Find(mb.GetType(), message);
                    if (method == null) continue;
                    try { method.Invoke(mb, method.GetParameters().Length == 1 ? new object[] { other } : null); }
                    catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
                }
        }

        static MethodInfo Find(Type type, string name)
        {
            lock (Handlers)
            {
                if (Handlers.TryGetValue((type, name), out var m)) return m;
                for (var t = type; t != null && m == null; t = t.BaseType)
                    foreach (var candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (candidate.Name != name) continue;
                        var ps = candidate.GetParameters();
                        if (ps.Length == 0 || ps.Length == 1 && ps[0].ParameterType.IsAssignableFrom(typeof(Collider))) { m = candidate; break; }
                    }
                Handlers[(type, name)] = m;
                return m;
            }
        }
    }
}
