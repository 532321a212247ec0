/*
 * BearAbilityAnimator extends AbilityAnimator with a random choice between two attack variants and
 * a "Ram" bool. Before each attack trigger it picks an index, writes it to the AttackIndex
 * parameter and remembers it. IsAttacking then matches the state named "Attack" plus that index.
 */
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic
{
    public class BearAbilityAnimator : AbilityAnimator
    {
        private const int AttacksVersionCount = 2;

        private static readonly int AttackIndexHash = Animator.StringToHash("AttackIndex");
        private static readonly int RamHash = Animator.StringToHash("Ram");

        private int currentAttackIndex = 0;

        public BearAbilityAnimator(Animator animator) : base(animator)
        {
        }

        /// <summary>
        /// Unlike the base commands, this ignores IsActive.
        /// </summary>
        public void UpdateRamEnable(bool isEnable)
        {
            Animator.SetBool(RamHash, isEnable);
        }

        /// <summary>
        /// With index 1 this yields "Attack1", so IsAttacking checks the variant that was last
        /// triggered.
        /// </summary>
        protected override string GetAnimatorAttackingStateName()
            => base.GetAnimatorAttackingStateName() + currentAttackIndex;

        protected override void SetAttackTrigger()
        {
            // Random.Range with integer bounds excludes the upper bound, so the index is 0 or 1.
            // It is set on the animator before the trigger so that transitions taken on the
            // trigger can read it.
            currentAttackIndex = Random.Range(0, AttacksVersionCount);
            Animator.SetInteger(AttackIndexHash, currentAttackIndex);
            base.SetAttackTrigger();
        }
    }
}
