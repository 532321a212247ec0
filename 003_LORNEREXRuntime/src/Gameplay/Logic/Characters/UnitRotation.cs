/*
 * Turns the object toward a target every frame between StartLookAt and StopLookAt. It blends from
 * the current rotation by a fixed fraction per frame, so turn speed depends on frame rate.
 */
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic.Characters
{
    public class UnitRotation : MonoBehaviour
    {
        private bool _isLookingAt;
        private Transform _target;

        [SerializeField] private float _rotateCoefficient = 0.3f;
        
        private void Update()
        {
            if (_isLookingAt && _target!=null)
            {
                // With 0.3, each frame covers 30% of the remaining angle.
                transform.rotation = Quaternion.Lerp(transform.rotation,
                    Quaternion.LookRotation(_target.transform.position - transform.position, Vector3.up),
                    _rotateCoefficient);
            }
        }
        
        public void StartLookAt(Transform target)
        {
            _isLookingAt = true;
            _target = target;
        }

        public void StopLookAt()
        {
            _isLookingAt = false;
            _target = null;
        }
    }
}
