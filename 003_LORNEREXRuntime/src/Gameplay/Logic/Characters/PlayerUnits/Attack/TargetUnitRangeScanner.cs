/*
 * Range check that the owner drives by calling UpdateTimer every frame: every 0.2 seconds it
 * compares the 3D distance between the robot's living target and the given transform with the
 * range fixed at construction, and posts the in-range or out-of-range event name supplied by the
 * owner on the robot's event bus. The event is posted on every check, not only on change.
 */
using LORNEREX.Runtime.StateMachine.Unit;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits.Attack
{
    public class TargetUnitRangeScanner
    {
        private readonly float _invokeTime = 0.2f;
        private readonly Robot _robot;
        private readonly string _eventNameTargetOutRange;
        private readonly string _eventNameTargetInRange;
        private readonly Transform _transform;
        private readonly float _range;
        /// <summary>
        /// Accumulates frame time; reset to 0 on each check, so any time beyond 0.2 seconds is
        /// dropped.
        /// </summary>
        private float _timer;

        public TargetUnitRangeScanner(Robot robot, Transform transform, float range, string eventNameTargetInRange, string eventNameTargetOutRange)
        {
            _robot = robot;
            _transform = transform;
            _range = range;
            _eventNameTargetInRange = eventNameTargetInRange;
            _eventNameTargetOutRange = eventNameTargetOutRange;
        }

        public void UpdateTimer()
        {
            _timer += Time.deltaTime;

            if (_timer < _invokeTime)
                return;
            
            _timer = 0;
            
            // Without a living target no event is posted, leaving the last posted state unchanged.
            if (_robot.TargetUnit == null
                || _robot.TargetUnit.Death.IsDead)
                return;
            
            // Inclusive bound: a target at exactly the range distance counts as in range.
            if (Vector3.Distance(_robot.TargetUnit.transform.position, _transform.position) <= _range)
                _robot.EventBus.InvokeEvent(_eventNameTargetInRange, "");
            else
                _robot.EventBus.InvokeEvent(_eventNameTargetOutRange, "");
        }
    }
}
