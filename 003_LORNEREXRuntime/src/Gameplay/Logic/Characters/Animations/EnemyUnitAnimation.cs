/*
 * Adds dust hooks to the unit animation. Animation events call ShowDustOnLeft or ShowDustOnRight,
 * and the matching serialized point is passed to OnDustShown subscribers, who decide what to show
 * there.
 */
using System;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic.Characters.Animations
{
    public class EnemyUnitAnimation : UnitAnimation
    {
        [SerializeField]
        private Transform _leftSideDustPoint;
        [SerializeField]
        private Transform _rightSideDustPoint;

        public event Action<Transform> OnDustShown;

        // method for animation event
        public void ShowDustOnLeft()
        {
            NotifyAboutShowDust(_leftSideDustPoint);
        }

        // method for animation event
        public void ShowDustOnRight()
        {
            NotifyAboutShowDust(_rightSideDustPoint);
        }

        /// <summary>
        /// Both sides raise the event through this one path. With no subscribers the call does
        /// nothing.
        /// </summary>
        private void NotifyAboutShowDust(Transform point)
        {
            OnDustShown?.Invoke(point);
        }
    }
}
