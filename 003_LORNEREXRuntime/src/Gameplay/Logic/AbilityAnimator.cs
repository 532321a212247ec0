/*
 * AbilityAnimator wraps a Unity Animator so gameplay code can drive movement, attack, hit and
 * death animations through parameter hashes, and it reports animator state changes back as
 * AnimationState events. Each command is skipped while IsActive is false. Subclasses can change
 * how the attack is triggered and which state name counts as attacking. State enter and exit
 * notices arrive through the explicit IAnimationStateReader methods. Those methods map a state's
 * short-name hash to the enum, store it in State, and raise StateEnter or StateExit.
 */
using System;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic
{
    public class AbilityAnimator : IBearAnimator, IAnimator, IAnimationStateReader
    {
        /// <summary>
        /// IsAttacking compares this name against the current layer 0 state by default. A subclass
        /// can extend it through GetAnimatorAttackingStateName.
        /// </summary>
        private const string AttackingStateName = "Attack";

        /// <summary>
        /// These four hashes identify animator states by short name, and StateFor compares incoming
        /// hashes with them. The static hashes at the end of the class are parameter names;
        /// "Attack" and "Death" are hashed in both places for different uses.
        /// </summary>
        private readonly int _idleStateHash = Animator.StringToHash("Idle");
        private readonly int _walkStateHash = Animator.StringToHash("Walk");
        private readonly int _attackStateHash = Animator.StringToHash("Attack");
        private readonly int _deathStateHash = Animator.StringToHash("Death");

        public event Action<AnimationState> StateEnter;
        public event Action<AnimationState> StateExit;

        public Animator Animator { get; }

        public AnimationState State { get; private set; }

        /// <summary>
        /// Only base layer 0 is checked, so an attack state on another layer never reports true.
        /// </summary>
        public bool IsAttacking => Animator.GetCurrentAnimatorStateInfo(0).IsName(GetAnimatorAttackingStateName());
        public bool IsActive { get; set; } = true;

        public AbilityAnimator(Animator animator)
        {
            Animator = animator;
        }

        /// <summary>
        /// Sets IsMoving before Speed, so the animator sees both values in the same frame.
        /// </summary>
        public void Move(float speed)
        {
            if (IsActive == false)
                return;

            Animator.SetBool(IsMovingHash, true);
            Animator.SetFloat(SpeedHash, speed);
        }

        public void StopMove()
        {
            if (IsActive == false)
                return;

            Animator.SetBool(IsMovingHash, false);
        }

        public void PlayAttack()
        {
            if (IsActive == false)
                return;

            SetAttackTrigger();
        }

        public void PlayHit()
        {
            if (IsActive == false)
                return;

            Animator.SetTrigger(HitHash);
        }

        public void PlayDeath()
        {
            if (IsActive == false)
                return;

            Animator.SetTrigger(DeathHash);
        }

        /// <summary>
        /// Virtual so a subclass can set extra parameters before the base trigger fires.
        /// </summary>
        protected virtual void SetAttackTrigger()
        {
            Animator.SetTrigger(AttackHash);
        }

        protected virtual string GetAnimatorAttackingStateName()
            => AttackingStateName;

        /// <summary>
        /// Only exact matches on these four names are recognised. Any other short-name hash yields
        /// AnimationState.Unknown.
        /// </summary>
        private AnimationState StateFor(int stateHash)
        {
            if (stateHash == _idleStateHash)
                return AnimationState.Idle;

            if (stateHash == _attackStateHash)
                return AnimationState.Attack;

            if (stateHash == _walkStateHash)
                return AnimationState.Walking;

            if (stateHash == _deathStateHash)
                return AnimationState.Died;

            return AnimationState.Unknown;
        }

        /// <summary>
        /// State is assigned before StateEnter is raised, so handlers that read State see the newly
        /// entered state.
        /// </summary>
        void IAnimationStateReader.EnteredState(int stateHash)
        {
            State = StateFor(stateHash);
            StateEnter?.Invoke(State);
        }

        /// <summary>
        /// Exit only raises the event and leaves State unchanged. State keeps the last entered
        /// state until the next enter notice.
        /// </summary>
        void IAnimationStateReader.ExitedState(int stateHash) =>
            StateExit?.Invoke(StateFor(stateHash));

        private static readonly int IsMovingHash = Animator.StringToHash("IsMoving");
        private static readonly int SpeedHash = Animator.StringToHash("Speed");
        private static readonly int AttackHash = Animator.StringToHash("Attack");
        private static readonly int HitHash = Animator.StringToHash("Hit");
        private static readonly int DeathHash = Animator.StringToHash("Death");
    }
}
