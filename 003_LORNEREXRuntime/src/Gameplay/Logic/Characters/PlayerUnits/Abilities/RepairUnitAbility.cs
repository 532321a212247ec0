/*
 * Heal-over-time ability: while it is active, a coroutine heals the chosen PlayerUnitHealth, or
 * the unit's own health by default, every _timeToHeal seconds while the target is within the
 * unit's attack range. Each tick records the amount healed, plays a repair VFX and the ability
 * animation, and turns the unit toward an ally when it has no combat target. Call SetTarget or
 * SetTargetSelf before activation, because deactivation clears the target.
 */
using System.Collections;
using LORNEREX.Runtime.Extensions;
using LORNEREX.Runtime.Gameplay.Logic.Characters.Animations;
using LORNEREX.Runtime.Gameplay.Services.Effects;
using LORNEREX.Runtime.Statistics;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits.Abilities
{
    public class RepairUnitAbility : BaseUnitAbility
    {
        [SerializeField] 
        private PlayerUnitHealth _owenHealth;
        [SerializeField] 
        private float _heal;
        [SerializeField] 
        private float _timeToHeal;
        [SerializeField] 
        private PlayerUnit _ownUnit;
        [SerializeField] 
        private UnitAnimation _animation;

        [Inject] 
        private readonly IWaveStatistics _waveStatistics;

        private Coroutine _coroutine;
        private PlayerUnitHealth _targetUnit;

        public void SetTargetSelf()
        {
            _targetUnit = _owenHealth;
        }

        public void SetTarget(PlayerUnitHealth health)
        {
            _targetUnit = health;
        }
        
        protected override void PrepareActivate()
        {
            base.PrepareActivate();
            if (!SoundService.IsLoopingPlaying(_abilitySoundId, gameObject))
                SoundService.TryPlayLoopingAttachedToObject(_abilitySoundId, gameObject, out _);
        }
        
        protected override void OnActivated()
        {
            // The null check stops a second activation from starting a parallel healing loop.
            if (_coroutine == null)
            {
                if (_targetUnit == null)
                    SetTargetSelf();                
                _coroutine = StartCoroutine(Healing());
            }
        }

        protected override void OnDeactivated()
        {
            // Clearing the target makes the next activation fall back to the unit itself unless
            // SetTarget is called again.
            _targetUnit = null;
            this.SafeStopCoroutine(_coroutine);
            _coroutine = null;
            if (SoundService.IsLoopingPlaying(_abilitySoundId, gameObject))
                SoundService.StopLoopingAttachedToObject(_abilitySoundId, gameObject);
            EventBus.InvokeEvent("Repair.Finished", "");
        }

        protected override void OnReloaded()
        {
            EventBus.InvokeEvent("Repair.Reloaded", "");
        }

        private IEnumerator Healing()
        {
            var wait = new WaitForSeconds(_timeToHeal);
            // The first heal happens at once, then one per interval. With _timeToHeal 2 and
            // deactivation after 5 seconds, heals land at 0, 2 and 4 seconds.
            while (true)
            {
                // A target that is out of range or destroyed is skipped for this tick, but the
                // loop keeps running.
                if (_targetUnit != null && IsTargetInRange())
                {
                    if (_ownUnit.Robot.TargetUnit == null && _targetUnit != _owenHealth)
                        _ownUnit.PlayerMovement.TryRotate((_targetUnit.transform.position - transform.position).normalized);
                    var healingAmount = _targetUnit.Heal(_heal);
                    _waveStatistics.Add(_ownUnit, UnitStats.Heal, healingAmount);
                    // Passing true also finds an inactive marker; without a marker the VFX
                    // attaches to the target itself.
                    var healEffectMark = _targetUnit.GetComponentInChildren<UnitHealEffectMarker>(true);
                    var healOwner = healEffectMark != null ? healEffectMark.transform : _targetUnit.transform;
                    PlayVFX(EffectType.TankUnitRepair, healOwner);
                    _animation.PlayAbilityAsTrigger();
                }
                yield return wait;
            }   
        }

        private bool IsTargetInRange()
        {
            return Vector3.Distance(transform.position, _targetUnit.transform.position) <= _ownUnit.PlayerUnitAttack.Range;
        }
    }
}
