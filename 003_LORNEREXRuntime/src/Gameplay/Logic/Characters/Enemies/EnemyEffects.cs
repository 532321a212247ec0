/*
 * Spawns a dust cloud VFX at the transform given by the enemy's animation each time its
 * OnDustShown event fires, using the injected effects service.
 */
using LORNEREX.Runtime.Gameplay.Logic.Characters.Animations;
using LORNEREX.Runtime.Gameplay.Services.Effects;
using UnityEngine;
using Zenject;
using static LORNEREX.Runtime.Gameplay.Services.Effects.EffectType;

namespace LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies
{
    public class EnemyEffects : MonoBehaviour
    {
        [SerializeField]
        private EnemyUnitAnimation _animation;

        [SerializeField] 
        private Vector3 _dustEffectScale = Vector3.one;
        
        private IEffectsService _effectsService;

        [Inject]
        public void Construct(IEffectsService effectsService)
        {
            _effectsService = effectsService;
        }

        private void Awake()
        {
            // Subscribing in Awake and unsubscribing in OnDestroy stops the animation from calling
            // into a destroyed component.
            _animation.OnDustShown += SpawnDustVFX;
        }

        private void OnDestroy()
        {
            _animation.OnDustShown -= SpawnDustVFX;
        }

        private void SpawnDustVFX(Transform target)
        {
            PlayVFX(EnemyDustCloud, target);
        }

        private void PlayVFX(EffectType effectType, Transform target)
        {
            // Play is called on the object that SpawnVfX returns, so the effect starts at the
            // target at once.
            _effectsService.SpawnVfX(effectType, target).Play();
        }
    }
}
