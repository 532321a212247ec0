/*
 * Turns a gun bone around the vertical axis toward the robot's current target each frame, easing
 * toward the aim instead of snapping. SetDirection lets other code aim it the same way, but Update
 * overrides that whenever a target exists.
 */
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic.Characters.Animations
{
    public class GunBone : MonoBehaviour
    {
        [SerializeField]
        private float _rotationCoefficient = 0.4f; // coeff
        [SerializeField]
        private float _angel;
        
        [SerializeField]
        private Runtime.StateMachine.Unit.Robot _robot;

        private Vector3 TargetDirection => (_robot.TargetUnit.transform.position - _robot.CurrentPosition).normalized;

        private void Update()
        {
            if (_robot.TargetUnit != null)
            {
                SetRotation(TargetDirection);
            }
        }

        public void SetDirection(Vector3 direction)
        {
            SetRotation(direction);
        }

        /// <summary>
        /// The signed angle from the robot's forward to the direction, measured about world up,
        /// becomes a local Y rotation. Lerp then moves only part of the way per call: with
        /// coefficient 0.4 and a 90 degree gap, the bone turns roughly 36 degrees and about 54
        /// remain, so the turn rate depends on frame rate.
        /// </summary>
        private void SetRotation(Vector3 direction)
        {
            _angel = Vector3.SignedAngle(_robot.transform.forward, direction, Vector3.up);

            var yAxis = Quaternion.Euler(Vector3.up * _angel);
            transform.localRotation = Quaternion.Lerp(transform.localRotation, yAxis, _rotationCoefficient);
        }

        private void OnDrawGizmos()
        {
            if (_robot.TargetUnit == null) 
                return;
            
            Gizmos.DrawLine(_robot.CurrentPosition, _robot.TargetUnit.transform.position);
        }
    }
}
