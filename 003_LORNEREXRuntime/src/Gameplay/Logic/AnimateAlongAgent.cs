/*
 * AnimateAlongAgent polls a NavMeshAgent every frame and forwards its speed to the ability
 * animator's Move, or calls StopMove once the agent is nearly stopped or close to its destination.
 */
using UnityEngine;
using UnityEngine.AI;

namespace LORNEREX.Runtime.Gameplay.Logic
{
    public class AnimateAlongAgent : MonoBehaviour
    {
        private const float MinAgentSpeed = 0.1f;

        [field: SerializeField] public NavMeshAgent Agent { get; private set; }

        [SerializeField] private AbilityMonoBase _abilityMono;

        private void Update()
        {
            // Movement needs both conditions: speed above 0.1 and remaining distance greater than
            // the agent radius. For example, a velocity of 0.05 or a remaining distance of 0.3
            // with radius 0.5 both lead to StopMove.
            if (AgentShouldMove())
            {
                _abilityMono.Animator.Move(Agent.velocity.magnitude);
                return;
            }

            // StopMove is only sent while the agent component is enabled.
            if (Agent.enabled)
                _abilityMono.Animator.StopMove();
        }

        private bool AgentShouldMove() =>
            Agent.velocity.magnitude > MinAgentSpeed && Agent.remainingDistance > Agent.radius;
    }
}
