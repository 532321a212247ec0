/*
 * Base class for enemy attacks that holds damage, the cooldown between attacks and a temporary
 * block flag, and gives subclasses helpers for VFX and sound through injected services. Subclasses
 * call IsReadyToAttack before striking and set LastAttackTime afterwards. Init should run before
 * the first check so that the cooldown starts already elapsed.
 */
using System;
using LORNEREX.Runtime.Gameplay.Services.Effects;
using LORNEREX.Runtime.Music.Services;
using LORNEREX.Runtime.Sounds;
using BRAMENEX.TimerService;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies
{
    public abstract class BaseEnemyAttack : MonoBehaviour
    {
        [field: SerializeField] 
        protected Enemy Owner { get; private set; }

        [field: SerializeField] 
        protected float Damage { get; private set; } = 1f;
        
        [field: SerializeField] 
        protected float AttackTime { get; private set; } = 1f;

        [SerializeField] 
        private SoundsID _attackSoundId;

        /// <summary>
        /// Subclasses raise this when an attack connects; Enemy subscribes to it in Awake.
        /// </summary>
        public Action AttackAction;

        protected float LastAttackTime;
        protected bool IsAttackBlocked;

        private IEffectsService _effectsService;
        private ITimerManager _timerManager;
        private ISoundService _soundService;

        [Inject]
        private void Construct(IEffectsService effectsService, ITimerManager timerManager, ISoundService soundService)
        {
            _soundService = soundService;
            _effectsService = effectsService;
            _timerManager = timerManager;
        }

        public void Init(float damage, float attackTime)
        {
            Damage = damage;
            AttackTime = attackTime;
            // Setting the last attack one full period in the past lets the first check pass at
            // once: at Time.time 0 with AttackTime 2, 0 - (-2) = 2 >= 2.
            LastAttackTime = -AttackTime;
        }

        public void BlockAttack(float duration)
        {
            IsAttackBlocked = true;
            // Each call adds its own timer, so when blocks overlap the flag clears as soon as the
            // first timer fires.
            _timerManager.AddTimer(duration, () => IsAttackBlocked = false);
        }
        
        protected bool IsReadyToAttack()
        {
            return Time.time - LastAttackTime >= AttackTime  && !IsAttackBlocked;
        }

        protected void ShowVFX(EffectType effectType, Vector3 at, Quaternion rotation)
        {
            _effectsService.SpawnVfX(effectType, at, rotation);
        }

        protected void PlayAttackSFX()
        {
            _soundService.PlayShotSound(_attackSoundId, transform.position);
        }

        protected void PlayHitSFX()
        {
            _soundService.PlayShotSound(SoundsID.UnitAttacked, transform.position);
        }
    }
}
