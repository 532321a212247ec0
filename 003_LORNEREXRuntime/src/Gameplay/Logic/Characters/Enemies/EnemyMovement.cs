/*
 * Moves an enemy toward the player base in stages. First it walks the NavMeshAgent straight down z
 * to the base line. Then it heads for the nearest base entrance with a smaller agent radius.
 * Finally it turns the agent off and slides the enemy along negative z by hand. When it crosses
 * the base line it is marked unkillable, Die is called and OnFinishBase is raised, and below a
 * fixed z it is removed. Stun, StopMove and ContinueMovement pause and resume the agent, and the
 * move sound follows the agent's progress.
 */
using System;
using LORNEREX.Runtime.Gameplay.Factories;
using LORNEREX.Runtime.Music.Services;
using LORNEREX.Runtime.Sounds;
using BRAMENEX.TimerService;
using UnityEngine;
using UnityEngine.AI;
using Zenject;

namespace LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies
{
    using Debug = UnityEngine.Debug;

    public  class EnemyMovement : CharacterMovementBase
    {
        /// <summary>
        /// World z below which RemoveFromBase is called on every frame the enemy stays there.
        /// </summary>
        private const float EnemyDestroyZPos = -12f;

        [SerializeField]
        private Enemy _enemy;

        /// <summary>
        /// Set by SetMovementType. While it is false, Update only stops the move sound.
        /// </summary>
        public bool CanMove;
        private bool _isReachGridFinish = false;
        private ITimerManager _timerManager;
        private LevelGrid _levelGrid;
        private float _speed;
        private EnemyMovementType _movementType;
        private Vector3 _targetPos;
        private readonly CharacterBase _targetUnit;
        private Vector3 _nearestGridFinishPoint; 
        private float _playerBaseZPos;
        private ICharacterRegistry _registry;
        public bool HasReachedPlayerBase {get; private set;} = false; 
        public event Action OnFinishBase;
        public bool HasReachedBaseEntrance { get; private set; }= false; 

        [Inject]
        private void Construct(ITimerManager timerManager, LevelGrid levelGrid, ICharacterFactory characterFactory, ISoundService soundService)
        {
            _timerManager = timerManager;
            _levelGrid = levelGrid;
            _registry = characterFactory.Registry;
            // Grid cell (0, 0) gives the z of the line the enemy walks toward before it picks an
            // entrance.
            _playerBaseZPos = _levelGrid.GetWorldPos(0, 0).z;
            Construct(soundService);
        }

        public void Init(float speed)
        {
            _speed = speed;
            NavMeshAgent.speed = _speed;

            PlayMoveSFX();
        }

        /// <summary>
        /// If the agent is disabled, the call only stops the sound and keeps the old target, type
        /// and CanMove. Otherwise CanMove and the type are set even when the agent is off the
        /// NavMesh and no destination is sent.
        /// </summary>
        public void SetMovementType(EnemyMovementType type, Vector3 targetPos = default)
        {
            if (!NavMeshAgent.enabled)
            {
                StopMoveSFX();
                return;
            }

            switch(type)
            {
                case EnemyMovementType.ToBase:
                    // Before the base line is reached, the goal is the point on that line straight
                    // ahead at the enemy's current x. After that, ToBase goes back to the chosen
                    // entrance.
                    _targetPos = HasReachedPlayerBase ? _nearestGridFinishPoint : new Vector3(transform.position.x, 0f, _playerBaseZPos);
                    break;
                case EnemyMovementType.ToPosition:
                    _targetPos = targetPos;
                    break;
            }

            if (NavMeshAgent.isOnNavMesh)
            {
                NavMeshAgent.SetDestination(_targetPos);
            }

            CanMove = true;
            _movementType = type;
        }

        private bool IsTargetReached(Vector3 position)
        {
            // Only z is tested. With a base line at z 5 and an epsilon of 0.5, any z under 5.5
            // counts as reached, whatever x is.
            return position.z < (_playerBaseZPos + ReachedDistanceEpsilon);
        }

        /// <summary>
        /// Runs once, guarded by HasReachedPlayerBase in Update. The smaller radius reduces the
        /// space the agent keeps from others near the entrance.
        /// </summary>
        private void AfterBaseReached()
        {
            HasReachedPlayerBase = true;
            _nearestGridFinishPoint = _levelGrid.GetNearestBaseEntrance(transform.position);
            NavMeshAgent.SetDestination(_nearestGridFinishPoint);
            NavMeshAgent.radius = SmallestNavMeshAgentRadius;
        }

        private void Update()
        {
            if(!CanMove)
            {
                StopMoveSFX();
                return;
            }

            if (NavMeshAgent.enabled && !NavMeshAgent.isStopped && NavMeshAgent.remainingDistance > NavMeshAgent.stoppingDistance)
            {
                PlayMoveSFX();
            }
            else
            {
                StopMoveSFX();
            }

            if (_movementType == EnemyMovementType.ToBase && IsTargetReached(transform.position) && HasReachedPlayerBase == false)
            {
                AfterBaseReached();
            }

            if (!HasReachedPlayerBase)
                return;

            // Within the epsilon of the entrance the agent is switched off, and from then on the
            // transform is moved directly below.
            if (Vector3.Distance(transform.position, _nearestGridFinishPoint) < ReachedDistanceEpsilon)
            {
                _isReachGridFinish = true;
                NavMeshAgent.enabled = false;
            }

            // HasReachedBaseEntrance makes this run only once. The unit is set unkillable before
            // Die is called.
            if (_isReachGridFinish && !HasReachedBaseEntrance && _levelGrid.IsCrossBaseLine(transform.position))
            {
                HasReachedBaseEntrance = true;
                _enemy.EnemyHealth.UnKillable = true;
                _enemy.Death.Die();
                OnFinishBase?.Invoke();
            }

            if (_isReachGridFinish)
            {
                // Moves at _speed units per second along negative z and turns toward Vector3.back
                // at up to 90 degrees per second.
                transform.position += (new Vector3(0, 0, -_speed)) * Time.deltaTime;
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(Vector3.back), 90f * Time.deltaTime);
            }

            if (transform.position.z < EnemyDestroyZPos)
            {
                _enemy.RemoveFromBase();
            }
        }

        public void StopMove()
        {
            if (NavMeshAgent == null)
            {
                return;
            }

            if (!NavMeshAgent.isActiveAndEnabled)
            {
                return;
            }

            if (!NavMeshAgent.isOnNavMesh)
            {
                return;
            }

            StopMoveSFX();
            NavMeshAgent.isStopped = true;
        }

        public void ContinueMovement()
        {
            if (NavMeshAgent == null)
            {
                return;
            }

            if (!NavMeshAgent.isActiveAndEnabled)
            {
                return;
            }

            if (!NavMeshAgent.isOnNavMesh)
            {
                return;
            }

            // The sound is stopped here as well. Update starts it again on the next frame if the
            // agent still has distance left.
            StopMoveSFX();
            NavMeshAgent.isStopped = false;
        }

        public void ChangeNavMeshAgentState(bool isEnable)
        {
            if (isEnable)
            {
                if (NavMeshAgent.isOnNavMesh)
                {
                    NavMeshAgent.enabled = true;
                }
                else
                {
                    Debug.Log(NavMeshAgent + " is not close enough to the NavMesh to be enabled.");
                }
            }
            else
            {
                NavMeshAgent.enabled = false;
            }
        }

        /// <summary>
        /// Each call sets its own timer, so with overlapping stuns the first timer to end resumes
        /// movement.
        /// </summary>
        public override void Stun(float duration)
        {
            StopMove();
            StopMoveSFX();
            _timerManager.AddTimer(duration, ContinueMovement);
        }

        /// <summary>
        /// Uses straight-line distance, not the NavMesh path, so 12 units at speed 3 gives 4
        /// seconds.
        /// </summary>
        public float GetTimeToBase(Vector3 nearestEntrancePosition)
        {
            float _distanceToBase = Vector3.Distance(transform.position, nearestEntrancePosition);
            return _distanceToBase / NavMeshAgent.speed;
        }
    }
}
