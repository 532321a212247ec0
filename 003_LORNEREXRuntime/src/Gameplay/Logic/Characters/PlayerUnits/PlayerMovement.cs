/*
 * Moves a player unit through its NavMeshAgent, either toward a sampled destination or by stepping
 * along a direction. It keeps _isMoving, the dust particle loops and the move sound in step with
 * that motion. Init needs the injected grid, because it reads it to record the start cell that
 * ResetMovement later teleports back to. Attack code calls TryRotate, which is ignored while
 * _isMoving is set, so the unit only aims while it stands still.
 */
using LORNEREX.Runtime.Music.Services;
using UnityEngine;
using UnityEngine.AI;
using Zenject;

namespace LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits
{
    public class PlayerMovement : CharacterMovementBase
    {
        [SerializeField] private ObstacleDetection _obstacleDetection;
        [SerializeField] private ParticleSystem[] _loopingDustVFXs;

        /// <summary>
        /// Set by MoveToPosition and by a successful Move; cleared by Stop or by a blocked Move.
        /// </summary>
        public bool _isMoving;
        private float _speed = 1;
        private LevelGrid _levelGrid;
        private Vector3 _targetPos;
        private Vector2Int _startPosition;
        /// <summary>
        /// Degrees per second, handed to Quaternion.RotateTowards in Rotate.
        /// </summary>
        private float _rotationSpeed;

        public Vector3 CurrentPosition => transform.position;
        public Vector2Int StartPosition => _startPosition;
        public float Speed => NavMeshAgent.speed;
        public float TraveledPath { get; private set; }

        [Inject]
        private void Construct(LevelGrid levelGrid, ISoundService soundService)
        {
            _levelGrid = levelGrid;
            Construct(soundService);
        }

        public void Init(float speed, float rotationSpeed)
        {
            _speed = speed;
            _rotationSpeed = rotationSpeed;
            NavMeshAgent.speed = _speed;
            SetStartPosition();
        }

        public void ResetTraveledPath() => TraveledPath = 0;

        public void SetNavMeshAgentState(bool state) => NavMeshAgent.enabled = state;

        public Vector3 MoveToPosition(Vector3 position)
        {
            _isMoving = true;
            NavMeshHit hit;
            // Snaps the requested point to the nearest NavMesh position within 100 units on any
            // area. The snapped point, not the requested one, becomes the agent's destination and
            // the return value.
            NavMesh.SamplePosition(position, out hit, 100, -1);
            var pos = hit.position;
            NavMeshAgent.SetDestination(pos);

            _targetPos = position;
            PlayMoveSFX();
            EnableMoveLoopingVFX();
            return pos;
        }

        public bool Move(Vector3 direction, float deltaTime)
        {
            // Step length scales with agent speed: direction (1,0,0), deltaTime 0.02 and speed 5
            // give a 0.1 unit step.
            var moveDist = direction * deltaTime * NavMeshAgent.speed;
            var position = transform.position + moveDist;
            NavMeshHit hit;
            // NavMeshAgent.Raycast returns true when a NavMesh edge blocks the straight line to
            // the new point. Only an unblocked step moves the agent and adds to TraveledPath.
            if (!NavMeshAgent.Raycast(position, out hit))
            {
                NavMeshAgent.Move(moveDist);
                _targetPos = position;
                TraveledPath += moveDist.magnitude;
                PlayMoveSFX();
                EnableMoveLoopingVFX();
                _isMoving = true;
                return true;
            }

            _isMoving = false;
            return false;
        }
        
        public void Rotate(Vector3 direction)
        {
            var newRot = Quaternion.LookRotation(direction);
            transform.rotation = Quaternion.RotateTowards(transform.rotation, newRot, _rotationSpeed * Time.deltaTime);
        }

        public void TryRotate(Vector3 direction)
        {
            if (!_isMoving)
                Rotate(direction);
        }

        public void ResetMovement()
        {
            // Teleports to the world position of the recorded start cell, then clears any path
            // through Stop.
            transform.position = _levelGrid.GetWorldPos(_startPosition);
            transform.rotation = Quaternion.identity;
            NavMeshAgent.velocity = Vector3.zero;
            Stop();
        }

        public void Stop()
        {
            _isMoving = false;
            // The agent calls are guarded because SetDestination and ResetPath need an enabled
            // agent placed on the NavMesh. The sound and dust are stopped either way.
            if (NavMeshAgent != null && NavMeshAgent.enabled && NavMeshAgent.isOnNavMesh)
            {
                NavMeshAgent.SetDestination(transform.position);
                NavMeshAgent.isStopped = true;
                NavMeshAgent.ResetPath();
            }

            StopMoveSFX();
            DisableMoveLoopingVFX();
        }

        public void PauseMovement(bool isStop) => NavMeshAgent.isStopped = isStop;

        public void SetStartPosition() => _startPosition = _levelGrid.GetGridPos(transform.position);

        public void SetStartPosition(Vector2Int position) => _startPosition = position;

        protected void EnableMoveLoopingVFX()
        {
            // Particle objects are toggled by activeSelf, so repeated calls neither restart a loop
            // that is already playing nor stop one twice.
            if (_loopingDustVFXs == null || _loopingDustVFXs.Length == 0)
                return;

            for (var i = 0; i < _loopingDustVFXs.Length; i++)
            {
                if (_loopingDustVFXs[i] != null && !_loopingDustVFXs[i].gameObject.activeSelf)
                {
                    _loopingDustVFXs[i].gameObject.SetActive(true);
                    _loopingDustVFXs[i].Play();
                }
            }
        }

        protected void DisableMoveLoopingVFX()
        {
            if (_loopingDustVFXs == null || _loopingDustVFXs.Length == 0)
                return;

            for (var i = 0; i < _loopingDustVFXs.Length; i++)
            {
                if (_loopingDustVFXs[i] != null && _loopingDustVFXs[i].gameObject.activeSelf)
                {
                    _loopingDustVFXs[i].Stop();
                    _loopingDustVFXs[i].gameObject.SetActive(false);
                }
            }
        }
    }
}
