/*
 * Holds a weapon's damage, fire rate and active damage buffs for subclasses that fire. Init must
 * run first; it sets LastAttackTime one interval back so IsReadyToAttack is true at once. A damage
 * buff multiplies Damage and sets a flag, and a timer later divides the same multiplier out and
 * clears the flag.
 */
using LORNEREX.Runtime.Gameplay.Logic.Characters.Modifiers;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using BRAMENEX.TimerService;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.Gameplay.Logic.Characters
{
    public class WeaponBase : MonoBehaviour
    {
        private ITimerManager _timerManager;
        [field: SerializeField] public float Damage { get; set; }
        protected float LastAttackTime;
        private DamageBuffType _buffs;
       
        [field: SerializeField] public ModifiableValue<FireRateBuffKeys> FireRate { get; set; }

        /// <summary>
        /// FireRate.Value is the seconds between shots, so damage 10 at 0.5 gives 20.
        /// </summary>
        public float Dps => Damage / FireRate.Value;

        [Inject]
        private void Construct(ITimerManager timerManager)
        {
            _timerManager = timerManager;
        }
        
        public void Init(float damage, float fireRate)
        {
            Damage = damage;
            FireRate = new ModifiableValue<FireRateBuffKeys>(fireRate);
            LastAttackTime = -FireRate.Value;
            _buffs = DamageBuffType.None;
        }

        public void ApplyDamageBuff(float multiplier, float duration, DamageBuffType type)
        {
            Damage *= multiplier;
            _buffs |= type;

            _timerManager.AddTimer(duration, () =>
            {
                Damage /= multiplier;
                // Overlapping buffs of the same type clear the flag when the first one expires,
                // while damage is restored separately for each buff.
                _buffs &= ~type;
            });
        }

        public bool HasBuff(DamageBuffType type)
        {
            return _buffs.HasFlagFast(type);
        }

        protected bool IsReadyToAttack()
        {
            return Time.time - LastAttackTime >= FireRate.Value;
        }

        public virtual void SetFiring(bool isFiring, PlayerUnit target = null)
        {
        }

        public virtual void Fire()
        {
        }
    }
}
