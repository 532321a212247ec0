// Stand-in for Unity (AI module): NavMeshAgent moving straight toward its destination each frame, NavMesh queries over an open plane. Not the real engine.
using System;
using System.Collections.Generic;

namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public int mask { get; set; }
        public bool hit { get; set; }
    }

    public enum NavMeshPathStatus { PathComplete = 0, PathPartial = 1, PathInvalid = 2 }
    public enum ObstacleAvoidanceType { NoObstacleAvoidance = 0, LowQualityObstacleAvoidance = 1, MedQualityObstacleAvoidance = 2, GoodQualityObstacleAvoidance = 3, HighQualityObstacleAvoidance = 4 }

    /// <summary>There is no mesh: every point is on the navmesh and nothing blocks a path.</summary>
    public static class NavMesh
    {
        public const int AllAreas = -1;

        /// <summary>
        /// Ignores maxDistance and areaMask and always succeeds with the source point itself, while
        /// Unity returns false when no navmesh lies within maxDistance and otherwise gives the
        /// nearest point on the navmesh.
        /// </summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition, normal = Vector3.up, distance = 0f, mask = 1, hit = true };
            return true;
        }

        /// <summary>
        /// Always returns false with the hit placed at the target, as if nothing were in the way,
        /// while Unity returns true when the navmesh boundary stops the ray before the target.
        /// </summary>
        public static bool Raycast(Vector3 sourcePosition, Vector3 targetPosition, out NavMeshHit hit, int areaMask)
        {
            hit = new NavMeshHit { position = targetPosition, normal = Vector3.zero, distance = (targetPosition - sourcePosition).magnitude, mask = 1, hit = false };
            return false;
        }

        /// <summary>
        /// Always returns false with an infinite distance, while Unity returns true with the
        /// nearest boundary point when the source position lies on a navmesh.
        /// </summary>
        public static bool FindClosestEdge(Vector3 sourcePosition, out NavMeshHit hit, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition, normal = Vector3.zero, distance = float.PositiveInfinity, hit = false };
            return false;
        }

        /// <summary>
        /// Only these three built-in area names are known here, and any other name gives -1, while
        /// Unity also looks up the areas defined in the project's navigation settings.
        /// </summary>
        public static int GetAreaFromName(string areaName) => areaName == "Walkable" ? 0 : areaName == "Not Walkable" ? 1 : areaName == "Jump" ? 2 : -1;
    }

    /// <summary>
    /// Each frame (after Update, from the player loop's Updated hook) an enabled, active agent with a path moves in a straight line
    /// toward its destination at `speed` (scaled time), stopping `stoppingDistance` short of it, and turns toward its motion at
    /// `angularSpeed` when updateRotation is set. Acceleration is instant.
    /// </summary>
    public class NavMeshAgent : Behaviour
    {
        static readonly List<NavMeshAgent> Moving = new List<NavMeshAgent>();

        Vector3 _destination;
        bool _hasPath;
        float _remaining;

        public float speed { get; set; } = 3.5f;
        public float angularSpeed { get; set; } = 120f;
        public float acceleration { get; set; } = 8f;
        public float stoppingDistance { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public float baseOffset { get; set; }
        public bool autoBraking { get; set; } = true;
        public bool autoRepath { get; set; } = true;
        public bool autoTraverseOffMeshLink { get; set; } = true;
        public bool updatePosition { get; set; } = true;
        public bool updateRotation { get; set; } = true;
        public bool updateUpAxis { get; set; } = true;
        public int areaMask { get; set; } = NavMesh.AllAreas;
        public int avoidancePriority { get; set; } = 50;
        public int agentTypeID { get; set; }
        public ObstacleAvoidanceType obstacleAvoidanceType { get; set; } = ObstacleAvoidanceType.HighQualityObstacleAvoidance;
        public bool isStopped { get; set; }
        public Vector3 velocity { get; set; }
        public Vector3 desiredVelocity => _hasPath && !isStopped && _remaining > stoppingDistance ? (_destination - transform.position).normalized * speed : Vector3.zero;
        public Vector3 nextPosition { get => transform.position; set { if (updatePosition) transform.position = value; } }
        public Vector3 steeringTarget => _hasPath ? _destination : transform.position;
        public bool isOnNavMesh => isActiveAndEnabled;
        public bool isOnOffMeshLink => false;
        /// <summary>
        /// Always false here, while Unity computes paths over several frames, so pathPending can be
        /// true right after SetDestination.
        /// </summary>
        public bool pathPending => false;
        public bool hasPath => _hasPath;
        public bool isPathStale => false;
        public NavMeshPathStatus pathStatus => NavMeshPathStatus.PathComplete;
        public float remainingDistance => _hasPath ? _remaining : 0f;

        public Vector3 destination
        {
            get => _hasPath ? _destination : transform.position;
            set => SetDestination(value);
        }

        public bool SetDestination(Vector3 target)
        {
            if (!isActiveAndEnabled) return false;
            _destination = target;
            _hasPath = true;
            _remaining = (target - transform.position).magnitude;
            Track();
            return true;
        }

        public void ResetPath()
        {
            _hasPath = false;
            _remaining = 0f;
            velocity = Vector3.zero;
        }

        public void Move(Vector3 offset)
        {
            if (!isActiveAndEnabled) return;
            transform.position += offset;
            if (_hasPath) _remaining = (_destination - transform.position).magnitude;
        }

        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            ResetPath();
            return true;
        }

        /// <summary>Nothing blocks the way: returns false with the hit at the target.</summary>
        public bool Raycast(Vector3 targetPosition, out NavMeshHit hit) => NavMesh.Raycast(transform.position, targetPosition, out hit, areaMask);
        public bool SamplePathPosition(int areaMask, float maxDistance, out NavMeshHit hit) => !NavMesh.SamplePosition(transform.position, out hit, maxDistance, areaMask);
        public bool FindClosestEdge(out NavMeshHit hit) => NavMesh.FindClosestEdge(transform.position, out hit, areaMask);
        public void CompleteOffMeshLink() { }

        void Track()
        {
            if (!Moving.Contains(this)) Moving.Add(this);
            EngineLoop.Updated -= StepAll;
            EngineLoop.Updated += StepAll;
        }

        static void StepAll()
        {
            float dt = Time.deltaTime;
            foreach (var agent in Moving.ToArray())
            {
                if (agent == null) { Moving.Remove(agent); continue; }
                agent.Step(dt);
            }
        }

        void Step(float dt)
        {
            if (!_hasPath) { Moving.Remove(this); return; }
            if (!isActiveAndEnabled) return;
            var pos = transform.position;
            var to = _destination - pos;
            float dist = to.magnitude;
            if (isStopped || dist <= stoppingDistance || dt <= 0f)
            {
                velocity = Vector3.zero;
                _remaining = dist;
                return;
            }
            var dir = to / dist;
            float step = Math.Min(speed * dt, Math.Max(0f, dist - stoppingDistance));
            if (updatePosition) transform.position = pos + dir * step;
            velocity = dir * (step / dt);
            _remaining = dist - step;
            var flat = new Vector3(dir.x, 0f, dir.z);
            if (updateRotation && flat.sqrMagnitude > 1e-8f)
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(flat), angularSpeed * dt);
        }
    }

    public class NavMeshObstacle : Behaviour
    {
        public bool carving { get; set; }
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
    }
}
