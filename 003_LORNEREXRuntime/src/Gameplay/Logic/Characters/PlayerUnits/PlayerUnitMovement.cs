/*
 * Obsolete command that moves the unit forward by a whole number of units. OnStart parses the
 * parameter with int.Parse, which throws on non-integer text, and fixes a target along the current
 * forward. Each OnUpdate moves toward that target at _speed per second and sets IsDone once within
 * SmallestNavMeshAgentRadius. Stun stops the NavMeshAgent and asks the timer manager to restart it
 * after the given duration.
 */
using LORNEREX.Runtime.StateMachine.ModuleSystem;
using BRAMENEX.TimerService;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits
{
    [System.Obsolete("PlayerUnitMovement устаревший компонент. Use MoveDirection instead")]
    public class PlayerUnitMovement : CharacterMovementBase, ICommand
    {
        [SerializeField] private float _speed = 1;

        private ITimerManager _timerManager;
        private Vector3 _targetPosition;

        public string Name { get; } = "пройти";
        public EParameterType ParameterType => EParameterType.None;
        public bool IsDone { get; private set; }

        [Inject]
        private void Construct(ITimerManager timerManager)
        {
            _timerManager = timerManager;
        }

        public void Initialize(float speed)
        {
            _speed = speed;
        }

        public void OnStart(string directionParameter)
        {
            IsDone = false;
            // A negative value puts the target behind the unit.
            var distForMove = int.Parse(directionParameter);
            _targetPosition = transform.position + transform.forward * distForMove;
        }

        public void OnUpdate(float deltaTime)
        {
            transform.position = Vector3.MoveTowards(transform.position, _targetPosition, _speed * deltaTime);
            if (Vector3.Distance(transform.position, _targetPosition) <= SmallestNavMeshAgentRadius)
            {
                IsDone = true;
            }
        }

        public override void Stun(float duration)
        {
            NavMeshAgent.isStopped = true;
            _timerManager.AddTimer(duration, () => NavMeshAgent.isStopped = false);
        }
    }
}
