/*
 * Obsolete command that turns the unit to face one of four world axes named by its parameter.
 * OnStart resolves the parameter and throws for any other text. Each OnUpdate turns forward toward
 * the direction by _rotateSpeed times deltaTime radians. Once the difference vector is shorter
 * than SmallestNavMeshAgentRadius, it snaps exactly onto the direction and sets IsDone.
 */
using LORNEREX.Runtime.StateMachine.ModuleSystem;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits
{
    [System.Obsolete("PlayerUnitRotate устаревший компонент")]
    public class PlayerUnitRotate : CharacterMovementBase, ICommand
    {
        [SerializeField] private float _rotateSpeed = 1;

        private Vector3 _direction;

        public string Name { get; } = "повернуть_на";
        public EParameterType ParameterType => EParameterType.None;
        public bool IsDone { get; private set; }


        public void Initialize(float speed)
        {
            _rotateSpeed = speed;
        }

        public virtual void OnStart(string directionParameter)
        {
            IsDone = false;
            _direction = GetDirection(directionParameter);
        }

        public void OnUpdate(float deltaTime)
        {
            transform.forward = Vector3.RotateTowards(transform.forward, _direction, _rotateSpeed * deltaTime,
                ReachedDistanceEpsilon);
            if (Vector3.Magnitude(transform.forward - _direction) < SmallestNavMeshAgentRadius)
            {
                transform.forward = _direction;
                IsDone = true;
            }
        }

        private static Vector3 GetDirection(string directionParameter)
        {
            // Matching is exact and case-sensitive; unrecognised text throws.
            return directionParameter switch
            {
                "СЕВЕР" => Vector3.forward,
                "ЮГ" => Vector3.back,
                "ВОСТОК" => Vector3.right,
                "ЗАПАД" => Vector3.left,
                _ => throw new System.Exception($"cant convert {directionParameter} to direction")
            };
        }
    }
}
