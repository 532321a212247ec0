/*
 * Wraps a Unity Animator with an active flag. The bear variant adds attack, hit and death playback
 * and an attacking check.
 */
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic
{
    public interface IAnimator
    {
        bool IsActive { get; set; }
        Animator Animator { get; }
    }

    public interface IBearAnimator : IAnimator
    {
        bool IsAttacking { get; }

        void PlayAttack();
        void PlayHit();
        void PlayDeath();
    }
}
