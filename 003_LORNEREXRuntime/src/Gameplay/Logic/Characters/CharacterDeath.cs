/*
 * Decides when a character dies from its health and plays the death feedback. Check marks the
 * character dead the first time current HP is at or below zero and raises OnDead. It then plays
 * the death sound and the death effect at the character's position.
 */
using System;
using LORNEREX.Runtime.Gameplay.Services.Effects;
using LORNEREX.Runtime.Music.Services;
using LORNEREX.Runtime.Sounds;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.Gameplay.Logic.Characters
{
    public class CharacterDeath : MonoBehaviour
    {
        public Action OnDead;
        
        [SerializeField] private SoundsID _deathSoundId;
        
        private IEffectsService _effectsService;
        protected ISoundService _soundService;

        public bool IsDead { get; protected set; }

        [Inject]
        private void Construct(IEffectsService effectsService, ISoundService soundService)
        {
            _effectsService = effectsService;
            _soundService = soundService;
        }

        /// <summary>
        /// The IsDead guard makes death happen once; later HP changes that stay at zero do nothing.
        /// </summary>
        public void Check(CharacterHealth health)
        {
            if (!IsDead && health.Current <= 0)
            {
                Die();
                _soundService.PlayShotSound(_deathSoundId, transform.position);
                ShowVFX(EffectType.Death, transform.position,Quaternion.identity);
            }
        }

        /// <summary>
        /// IsDead is set before OnDead is raised, so handlers already see the dead state. Calling
        /// Die directly skips the sound and effect that Check plays.
        /// </summary>
        public virtual void Die()
        {
            IsDead = true;
            OnDead?.Invoke();
        }

        protected void ShowVFX(EffectType effectType, Vector3 at, Quaternion rotation) => 
            _effectsService.SpawnVfX(effectType, at, rotation).Play();

        protected void ShowVFX(EffectType effectType, Vector3 at, Quaternion rotation, float size) => 
            _effectsService.SpawnVfX(effectType, at, rotation, size).Play();
    }
}
