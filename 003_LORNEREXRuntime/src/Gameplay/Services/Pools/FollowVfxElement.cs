using LORNEREX.Runtime.Gameplay.Services.Effects;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Services.Pools
{
    /// <summary>
    /// Effect that keeps to its target's position every frame and stops when the target is
    /// destroyed.
    /// </summary>
    public class FollowVfxElement : VfxElement
    {
        private Transform _target;
        private bool _hasTarget;

        public void SetTarget(Transform target)
        {
            _target = target;
            _hasTarget = target != null;
        }

        public override void Stop()
        {
            _target = null;
            _hasTarget = false;
            base.Stop();
        }

        private void LateUpdate()
        {
            if (_hasTarget == false)
                return;

            if (_target == null)
            {
                Stop();
                return;
            }

            transform.position = _target.position;
        }
    }
}
