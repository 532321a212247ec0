/*
 * Deals ram damage on a cooldown. Init sets damage, range and interval. Attack applies damage to
 * the target about 100 ms after passing the cooldown check, records the dealt amount in wave
 * statistics and raises DamageApplied.
 */
using LORNEREX.Runtime.Gameplay.Logic.Characters;
using LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies;
using LORNEREX.Runtime.Statistics;
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic
{
    public class AbilityRam
    {
        private readonly IWaveStatistics _waveStatistics;
        
        private float lastAttackTime;
        
        public event Action DamageApplied;

        public float AttackRange { get; private set; }
        public float Damage { get; private set; }
        public float RateOfAttack { get; private set; }

        public AbilityRam(IWaveStatistics waveStatistics)
        {
            _waveStatistics = waveStatistics;
        }

        public void Init(float damage, float attackRange, float rateOfAttack)
        {
            AttackRange = attackRange;
            Damage = damage;
            RateOfAttack = rateOfAttack;
            // Backdated by one interval so the first ram is allowed immediately.
            lastAttackTime = Time.time - RateOfAttack;
        }

        public bool IsInRange(Transform bearTransform, Transform targetTransform)
        {
            return Vector3.Distance(bearTransform.position, targetTransform.position) <= AttackRange;
        }

        public async void Attack(Enemy targetEnemy)
        {
            if (!IsCanAttack())
                return;

            // Set before the await so calls arriving during the delay already fail the cooldown
            // check.
            lastAttackTime = Time.time;
            // Because Attack is async void, the caller regains control as soon as this await
            // begins and cannot wait for the damage step.
            await Task.Delay(100);

            float dealDamage = targetEnemy.EnemyHealth.ApplyDamage(Damage);
            _waveStatistics.Add(PlayerStats.BeekeeperDamage, dealDamage);
            DamageApplied?.Invoke();
        }

        public bool IsCanAttack()
        {
            return Time.time >= lastAttackTime + RateOfAttack;
        }
    }
}
