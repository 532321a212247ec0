/*
 * Drops the robot's target when it leaves the detection sphere. When the exiting collider's
 * GameObject carries the current target, it raises TargetAnalyser.Lost on the robot's event bus
 * and then clears TargetUnit. DetectRadius and SetDetectRadius read and change the sphere's
 * radius.
 */
using LORNEREX.Runtime.Gameplay.Logic.Characters;
using LORNEREX.Runtime.StateMachine.Unit;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies
{
    [RequireComponent(typeof(Collider))]
    public class VisibleArea : MonoBehaviour
    {
        [SerializeField] private SphereCollider _collider;
        [SerializeField] private Robot _robot;

        public float DetectRadius => _collider.radius;

        private void Awake()
        {
        }

        private void OnTriggerExit(Collider other)
        {
            if(_robot.TargetUnit != null)
            {
                // The component is looked up on the exiting collider's own GameObject, so a target
                // whose collider sits on a child object does not match.
                if(other.gameObject.TryGetComponent(out CharacterBase character))
                {
                    if(_robot.TargetUnit == character)
                    {
                        _robot.EventBus.InvokeEvent("TargetAnalyser.Lost", "");
                        _robot.TargetUnit = null;
                    }
                }
            }
        }

        public void SetDetectRadius(float radius)
        {
            _collider.radius = radius;
        }

    }
}
