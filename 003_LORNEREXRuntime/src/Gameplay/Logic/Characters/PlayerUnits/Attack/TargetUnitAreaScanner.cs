/*
 * Every 0.2 seconds, checks whether the robot's living target lies within the horizontal footprint
 * of a box collider and posts Smoke.TargetEnteredRange or Smoke.TargetLeftRange on the robot's
 * event bus. The event is posted on every check, not only when the result changes, and height is
 * ignored.
 */
using LORNEREX.Runtime.StateMachine.Unit;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits.Attack
{
    public class TargetUnitAreaScanner : MonoBehaviour
    {
        [SerializeField] private BoxCollider _box;
        [SerializeField] private Robot _robot;
        /// <summary>
        /// Check interval in seconds; the timer is reset to 0 rather than reduced, so leftover time
        /// past the interval is dropped.
        /// </summary>
        private readonly float _invokeTime = 0.2f;
        private float _timer = 0;

        private string EventNameTargetOutRange =>
            "Smoke.TargetLeftRange";

        private string EventNameTargetInRange  =>
            "Smoke.TargetEnteredRange";

        private void Update()
        {
            _timer += Time.deltaTime;

            if (_timer < _invokeTime)
                return;
            
            _timer = 0;
            
            // With no target, or a dead one, nothing is posted, so the last posted state stands.
            if (_robot.TargetUnit == null
                || _robot.TargetUnit.Death.IsDead)
                return;
            
            if (PointInArea(_robot.TargetUnit.transform.position))
                _robot.EventBus.InvokeEvent(EventNameTargetInRange, "");
            else
                _robot.EventBus.InvokeEvent(EventNameTargetOutRange, "");
        }

        /// <summary>
        /// World position of the box's local minimum corner; the collider's center offset is not
        /// used, so the corner is measured from the transform origin. TransformPoint already
        /// applies scale.
        /// </summary>
        private Vector3 GetBoxPivot() =>
            _box.transform.TransformPoint(-_box.size.x * 0.5f,
                -_box.size.y * 0.5f,
                -_box.size.z * 0.5f);

        /// <summary>
        /// World-space box size: local size times lossy scale per axis, e.g. size 2 with scale 3
        /// gives 6.
        /// </summary>
        private Vector3 GetBoxSize() =>
            new Vector3(_box.size.x * _box.transform.lossyScale.x,
                _box.size.y * _box.transform.lossyScale.y,
                _box.size.z * _box.transform.lossyScale.z);

        /// <summary>
        /// Projects the offset from the corner onto the box's right and forward axes and accepts
        /// values between 0 and the scaled size. Example: with a 4 by 6 footprint, a point 2 units
        /// right and 3 forward of the corner gives x = 2, z = 3, so it is inside; the y axis is not
        /// checked.
        /// </summary>
        private bool PointInArea(Vector3 point)
        {
            Vector3 pointVector = point - GetBoxPivot();
            Vector3 boxSize = GetBoxSize();
            float x = Vector3.Dot(_box.transform.right, pointVector);
            float z = Vector3.Dot(_box.transform.forward, pointVector);
            
            return (x >= 0)
                   && (x <= boxSize.x)
                   && (z >= 0)
                   && (z <= boxSize.z);
        }
    }
}
