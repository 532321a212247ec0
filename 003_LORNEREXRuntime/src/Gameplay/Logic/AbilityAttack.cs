/*
 * Runs a melee attack on a cooldown in two stages. Attack starts the animation and records the
 * time. The damage is applied later, when the animator attack handler invokes the closure saved
 * for it. Init must run before use, since it sets range, damage and the cooldown clock. Attacks
 * fires when the swing starts. DamageApplied fires once the hit lands, after the health hit and
 * its effect.
 */
using LORNEREX.Runtime.Gameplay.Logic.Characters;
using LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies;
using LORNEREX.Runtime.Gameplay.Logic.Effects;
using LORNEREX.Runtime.Statistics;
using System;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic
{
    public class AbilityAttack
    {
        private readonly BearAbilityAnimator _bearAbilityAnimator;
        private readonly BearEffects _bearEffects;
        private readonly BearAnimatorAttackHandler _bearAnimatorAttackHandler;
        private readonly IWaveStatistics _waveStatistics;
        
        private float lastAttackTime;
        
        public event Action Attacks;
        public event Action DamageApplied;
        
        public float AttackRange { get; private set; }
        public float Damage { get; private set; }
        public float RateOfAttack { get; private set; }
        
        public AbilityAttack(BearAbilityAnimator bearAbilityAnimator, BearEffects bearEffects, BearAnimatorAttackHandler bearAnimatorAttackHandler, IWaveStatistics waveStatistics)
        {
            _bearAnimatorAttackHandler = bearAnimatorAttackHandler;
            _waveStatistics = waveStatistics;
            _bearEffects = bearEffects;
            _bearAbilityAnimator = bearAbilityAnimator;
        }

        public void Init(float damage, float attackRange, float rateOfAttack)
        {
            AttackRange = attackRange;
            Damage = damage;
            RateOfAttack = rateOfAttack;
            // Backdating by one interval makes the first attack available at once: with
            // RateOfAttack 2 and Time.time 10, lastAttackTime becomes 8 and CanAttack is already
            // true.
            lastAttackTime = Time.time - RateOfAttack;
        }

        public bool IsInRange(Transform bearTransform, Transform targetTransform)
        {
            return Vector3.Distance(bearTransform.position, targetTransform.position) <= AttackRange;
        }

        public void Attack(Enemy targetEnemy)
        {
            if (!CanAttack())
                return;

            _bearAbilityAnimator.PlayAttack();
            Attacks?.Invoke();
            // Recording the time at the swing rather than at impact starts the cooldown
            // immediately, so repeated calls before the hit lands are rejected.
            lastAttackTime = Time.time;
            // The target is captured now, and damage goes to this enemy whenever the handler
            // invokes the saved callback.
            _bearAnimatorAttackHandler.SaveAttackApplyDamageCallback(() => ApplyDamage(targetEnemy));
        }
        
        public bool IsCanAttack() => CanAttack();
        
        private bool CanAttack()
        {
            // RateOfAttack acts as seconds between attacks: after an attack at t=10 with
            // RateOfAttack 1.5, the next one is allowed from t=11.5.
            return Time.time >= lastAttackTime + RateOfAttack;
        }

        private void ApplyDamage(Enemy targetEnemy)
        {
            float dealDamage = targetEnemy.EnemyHealth.ApplyDamage(Damage);
            _bearEffects.ShowHitEffect();
            DamageApplied?.Invoke();
            // Records the amount the enemy's health reports as dealt, not the nominal Damage.
            _waveStatistics.Add(PlayerStats.BeekeeperDamage, dealDamage);
        }
    }
}
