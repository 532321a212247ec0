/*
 * Active ability that gives every registered player unit a temporary damage buff with a visual
 * effect that follows it. Activate refuses while locked, starts a cooldown coroutine that keeps
 * IsLocked set until Cooldown seconds pass, and applies the buff at once. Each unit's effect has
 * its particle time stretched to Duration. UpdateEffects moves each effect onto its unit every
 * frame for Duration seconds and stops them all at the end. Units registered after activation get
 * neither buff nor effect.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LORNEREX.Runtime.Gameplay.Factories;
using LORNEREX.Runtime.Gameplay.Logic.Characters;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Gameplay.Services.Effects;
using BRAMENEX.CoroutineRunnerService;
using BRAMENEX.LogService;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic
{
    public sealed class ReserveCapacityAbility : ActiveAbilityBase
    {
        private readonly ICharacterFactory _characterFactory;
        private readonly IEffectsService _effectsService;
        private readonly ICoroutineRunner _coroutineRunner;
        /// <summary>
        /// Frame-time counter compared against Cooldown in CooldownTimer; reset to zero on each
        /// activation.
        /// </summary>
        private float _cooldownTimer;

        public override ActiveAbilityID ID => ActiveAbilityID.ReserveCapacity;

        private readonly List<(PlayerUnit, VfxElement)> _effects = new List<(PlayerUnit, VfxElement)>();
        public ReserveCapacityAbility(IEffectsService effectsService, ICoroutineRunner coroutineRunner, ICharacterFactory characterFactory)
        {
            _effectsService = effectsService;
            _coroutineRunner = coroutineRunner;
            _characterFactory = characterFactory;
        }

        public override void Activate(Bear bear)
        {
            if (IsLocked)
            {
                BRAMENEX.LogService.LogService.Log<ReserveCapacityAbility>("Trying to activate locked ability", LogLevel.Warn);
                return;
            }

            _cooldownTimer = 0;
            _coroutineRunner.StartCoroutine(CooldownTimer());
            ApplyDamageBuff();
        }
        
        private IEnumerator CooldownTimer()
        {
            IsLocked = true;
            // With Cooldown 8, the lock lifts on the first frame after more than 8 s have
            // accumulated.
            while (_cooldownTimer <= Cooldown)
            {
                _cooldownTimer += Time.deltaTime;
                yield return null;
            }

            IsLocked = false;
        }
        
        private void ApplyDamageBuff()
        {
            _effects.Clear();
            // The buff loop runs over this array, built once from the registry when the ability is
            // activated.
            PlayerUnit[] units = _characterFactory.Registry.AllPlayerUnit.ToArray();
            foreach (PlayerUnit unit in units)
            {
                // Damage is read as a percent here: Damage 30 makes a multiplier of 1.3, applied
                // for Duration seconds under the ReserveCapacity buff type.
                unit.WeaponBase.ApplyDamageBuff(CalculateIncrease(Damage), Duration, DamageBuffType.ReserveCapacity);
                
                VfxElement vfx = _effectsService.SpawnVfX(EffectType.ReserveCapacityImprove, unit.transform);
                // The spawned effect must carry a ReserveCapacityEffectController, and its
                // particle time is set before Play starts the effect.
                vfx.GetComponent<ReserveCapacityEffectController>().ExtendParticleDuration(Duration);
                vfx.Play();
                _effects.Add((unit, vfx));
            }

            _coroutineRunner.StartCoroutine(UpdateEffects());
        }

        private IEnumerator UpdateEffects()
        {
            float duration = Duration;
            while (duration > 0)
            {
                foreach ((PlayerUnit, VfxElement) effect in _effects)
                {
                    PlayerUnit unit = effect.Item1;
                    VfxElement vfx = effect.Item2;
                    // Effects already destroyed are skipped.
                    if (vfx == null)
                        continue;
                    
                    // A destroyed unit compares equal to null in Unity, so its effect is stopped
                    // instead of being moved.
                    if (unit == null)
                    {
                        vfx.Stop();
                        continue;
                    }
                    
                    var t = unit.transform;
                    // Copies the unit's position and rotation each frame so the effect keeps up
                    // with a moving unit.
                    vfx.transform.SetPositionAndRotation(t.position, t.rotation);
                }
                
                duration -= Time.deltaTime;
                yield return null;
            }

            foreach ((PlayerUnit, VfxElement) effect in _effects)
            {
                VfxElement vfx = effect.Item2;
                if (vfx != null)
                {
                    vfx.Stop();
                }
            }
            // Clearing here leaves no stale pairs for the next activation.
            _effects.Clear();
        }
    }
    
    /// <summary>
    /// Stretches the floor particle system so it lasts as long as the buff.
    /// </summary>
    public sealed class ReserveCapacityEffectController : MonoBehaviour
    {
        [SerializeField] private ParticleSystem _floor;
        
        public void ExtendParticleDuration(float duration)
        {
            var main = _floor.main;
            main.duration = duration;
            // Both the system duration and each particle's start lifetime are set to the buff
            // duration, so a particle emitted at the start lasts until the buff ends.
            main.startLifetime = duration;
        }
    }
}
