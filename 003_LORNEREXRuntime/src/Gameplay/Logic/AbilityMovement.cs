/*
 * Moves and turns an ability character in two ways: through its NavMeshAgent for pathfinding
 * moves, or by writing the transform directly for straight-line steps and rotation. Enabling or
 * disabling the agent decides whether the character counts as on the field. The direct steps scale
 * by frame time and are meant to be called once per frame.
 */
using UnityEngine;
using UnityEngine.AI;

namespace LORNEREX.Runtime.Gameplay.Logic
{
    public class AbilityMovement
    {
        /// <summary>
        /// Speed in units per second for direct steps: at 0.02 s per frame a step covers 0.18
        /// units.
        /// </summary>
        private const int MoveTowardsDeltaCoefficient = 9;

        public float StoppingDistance => _agent.stoppingDistance;
        public bool IsOnField => _agent.enabled;  
        
        private readonly Transform _bearTransform;
        
        private readonly NavMeshAgent _agent;

        public AbilityMovement(NavMeshAgent agent, Transform bearTransform)
        {
            _bearTransform = bearTransform;
            _agent = agent;
        }

        public void Move(Vector3 to)
        {
            _agent.SetDestination(to);
        }
        
        public void SetOnField(bool isOnField)
        {
            _agent.enabled = isOnField;
        }

        public void FollowTarget(Transform target)
        {
            _agent.SetDestination(target.position);
        }

        public void MoveTowards(Vector3 to)
        {
            // Vector3.MoveTowards never overshoots, so the last step lands exactly on the target
            // point.
            _bearTransform.position = Vector3.MoveTowards(_bearTransform.position, to, Time.deltaTime * MoveTowardsDeltaCoefficient);
            LookAt(to);
        }
        
        public void MoveTowards(Vector3 to, float lerpRotation)
        {
            _bearTransform.position = Vector3.MoveTowards(_bearTransform.position, to, Time.deltaTime * MoveTowardsDeltaCoefficient);
            LerpLookAt(to, lerpRotation);
        }

        public void LookAt(Vector3 to)
        {
            Vector3 delta = to - _bearTransform.position;
            _bearTransform.rotation = Quaternion.LookRotation(delta, Vector3.up);
        }

        public void LerpLookAt(Vector3 to, float lerpCoefficient)
        {
            Quaternion rotation = Quaternion.LookRotation(to - _bearTransform.position, Vector3.up);
            // lerpCoefficient is the fraction of the remaining turn taken per call;
            // Quaternion.Lerp clamps it to 0..1, so 1 snaps to the target rotation at once.
            _bearTransform.rotation = Quaternion.Lerp(_bearTransform.rotation, rotation, lerpCoefficient);
        }

        public void UpdateFollowTarget(Transform target)
        {
            // Re-issues the destination only once the agent has no pending path and has arrived,
            // so a moving target is not re-pathed on every call.
            if (!_agent.pathPending && _agent.remainingDistance <= _agent.stoppingDistance)
            {
                FollowTarget(target);
            }
        }

        public float GetTimeToPoint(Vector3 point)
        {
            // Straight-line distance over agent speed, ignoring the path shape: 10 units at speed
            // 4 gives 2.5 s.
            float time = Vector3.Distance(_agent.transform.position, point) / _agent.speed;
            return time;
        }

    }
}
