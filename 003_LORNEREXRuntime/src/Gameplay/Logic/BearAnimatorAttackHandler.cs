/*
 * BearAnimatorAttackHandler exposes parameterless methods that relay attack timing. AttackEnd
 * raises OnAttackEnded, and AttackApplyDamage runs a damage callback saved earlier, once.
 */
using System;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic
{
    public class BearAnimatorAttackHandler : MonoBehaviour
    {
        private event Action _savedAttackApplyDamageCallback;

        public event Action OnAttackEnded;

        /// <summary>
        /// Plain assignment, so each save replaces any callback not yet consumed.
        /// </summary>
        public void SaveAttackApplyDamageCallback(Action callback)
        {
            _savedAttackApplyDamageCallback = callback;
        }

        public void AttackEnd()
        {
            OnAttackEnded?.Invoke();
        }

        public void AttackApplyDamage()
        {
            _savedAttackApplyDamageCallback?.Invoke();
            // Cleared after invoking, so a second AttackApplyDamage without a new save does
            // nothing.
            _savedAttackApplyDamageCallback = null;
        }
    }
}
