/*
 * Drives a bear's visual and sound feedback. It plays a dust burst, shows and hides left and right
 * hit trails through paired calls, spawns a hit effect with an impact sound at the hit point, and
 * plays a step sound.
 */
using LORNEREX.Runtime.Gameplay.Services.Effects;
using LORNEREX.Runtime.Music.Services;
using LORNEREX.Runtime.Sounds;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.Gameplay.Logic.Effects
{
    public class BearEffects : MonoBehaviour
    {
        [SerializeField] private ParticleSystem _dustParticle;
        [SerializeField] private ParticleSystem _leftHitTrail;
        [SerializeField] private ParticleSystem _rightHitTrail;
        
        [SerializeField] private Transform _hitPoint;

        private IEffectsService _effectsService;
        private ISoundService _soundService;

        [Inject]
        private void Construct(IEffectsService effectsService, ISoundService soundService)
        {
            _soundService = soundService;
            _effectsService = effectsService;
        }

        public void ShowDustEffect()
        {
            _dustParticle.Play();
        }

        public void ShowHitEffect()
        {
            // The hit effect is spawned through the effects service on each call, while the trails
            // and dust reuse particle systems held by this object.
            _effectsService.SpawnVfX(EffectType.Hit, _hitPoint.position, Quaternion.identity).Play();
            _soundService.PlayShotSound(SoundsID.UnitAttacked, _hitPoint.position);
        }
        public void ShowLeftHitTrail()
        {
            // The GameObject is activated before Play, since a particle system on an inactive
            // object does not emit.
            _leftHitTrail.gameObject.SetActive(true);
            _leftHitTrail.Play();
        }
        
        public void HideLeftHitTrail()
        {
            // Stop comes before deactivation. HideAllEffects calls both hide methods and leaves
            // the dust particle untouched.
            _leftHitTrail.Stop();
            _leftHitTrail.gameObject.SetActive(false);
        }
        
        public void ShowRightHitTrail()
        {
            _rightHitTrail.gameObject.SetActive(true);
            _rightHitTrail.Play();
        }

        public void HideRightHitTrail()
        {
            _rightHitTrail.Stop();
            _rightHitTrail.gameObject.SetActive(false);
        }

        public void HideAllEffects()
        {
            HideLeftHitTrail();
            HideRightHitTrail();
        }

        public void PlayStepSound()
        {
            // Unlike the hit sound, the step sound is played without a position.
            _soundService.PlayShotSound(SoundsID.BeekeeperStep);
        }
    }
}
