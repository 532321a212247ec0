/*
 * Delays a generator's death: Die and DieByAbility both start a coroutine that waits _delay
 * seconds and then applies float.MaxValue damage unless health is already zero. If the generator
 * counts as dead, the coroutine plays the death sound, shows the death and explosion effects and
 * raises OnDead. Die also starts a looping sound on the generator and shows a charge-up effect,
 * and OnDestroy stops that loop if it is still playing.
 */
using System.Collections;
using LORNEREX.Runtime.Extensions;
using LORNEREX.Runtime.Gameplay.Services.Effects;
using LORNEREX.Runtime.Sounds;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic.Characters
{
    public class GeneratorDeath : CharacterDeath
    {
        [SerializeField] private float _delay;
        [SerializeField] private CharacterHealth _health;
        [SerializeField] private ParticleSystem _loadVfx;
        [SerializeField] private SphereCollider _explosionSphere;
        [SerializeField] private float _scaleCoefficient;

        /// <summary>
        /// Die sets this to mark the generator dead for the whole delay; DieByAbility clears it,
        /// leaving IsDead unchanged until the delay ends.
        /// </summary>
        private bool _isKilled;


        private void OnDestroy()
        {
            if (_soundService.IsLoopingPlaying(SoundsID.GeneratorAbilityStart, gameObject))
            {
                _soundService.StopLoopingAttachedToObject(SoundsID.GeneratorAbilityStart, gameObject);
            }
        }

        public override void Die()
        {
            _isKilled = true;

            _soundService.TryPlayLoopingAttachedToObject(SoundsID.GeneratorAbilityStart, gameObject,
                out _);

            ShowLoadVFX();
            StartCoroutine(DieDelay());
        }

        public void DieByAbility()
        {
            _isKilled = false;
            StartCoroutine(DieDelay());
        }

        public void ShowLoadVFX()
        {
            _loadVfx.gameObject.SetActive(true);
            _loadVfx.Play(withChildren: true);
        }

        private IEnumerator DieDelay()
        {
            if (_isKilled)
            {
                IsDead = true;
            }

            yield return new WaitForSeconds(_delay);

            // True when health is already zero or when the damage call returns a positive value;
            // otherwise no effects play and OnDead is not raised.
            IsDead = _health.Current.IsZero() || _health.ApplyDamage(float.MaxValue) > 0;

            if (IsDead)
            {
                _soundService.PlayShotSound(SoundsID.GeneratorDead, transform.position);

                ShowVFX(EffectType.Death, transform.position, Quaternion.identity);

                // The explosion effect is scaled by collider radius times _scaleCoefficient; for
                // example, radius 2 and coefficient 1.5 give 3.
                ShowVFX(EffectType.GeneratorExplosion, transform.position, Quaternion.identity,
                    _explosionSphere.radius * _scaleCoefficient);

                OnDead?.Invoke();
            }
        }
    }
}
