/*
 * Area ability that, while active, shows smoke particles, turns the unit toward a set target and
 * damages every player unit and enemy inside a box-shaped zone every _attackRate seconds. Each
 * tick rescans the zone into two lists, which AllyCount and EnemyCount expose and which keep their
 * last contents after deactivation. Damage dealt is recorded in wave statistics, and enemy hits
 * are also credited to boost and aura sources. Deactivation stops the coroutine, the smoke, the
 * animation and the looping sound, and raises Smoke.Finished on the event bus.
 */
using System.Collections;
using System.Collections.Generic;
using LORNEREX.Runtime.Extensions;
using LORNEREX.Runtime.Gameplay.Logic.Characters.Animations;
using LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies;
using LORNEREX.Runtime.Gameplay.Logic.Characters.Modifiers;
using LORNEREX.Runtime.Sounds;
using LORNEREX.Runtime.Statistics;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits.Abilities
{
    [RequireComponent(typeof(Collider))]
    public class SmokeUnitAbility : BaseUnitAbility
    {
        [SerializeField] 
        private float _attackRate = 1f;
    
        [SerializeField] 
        private float _damage = 10f;
    
        [SerializeField] 
        private List<ParticleSystem> _particleEffects;
    
        /// <summary>
        /// This list is refilled on every scan, so any values set in the inspector are cleared on
        /// the first tick.
        /// </summary>
        [SerializeField] 
        private List<CharacterBase> _playerUnits = new();
        
        [SerializeField] 
        private List<CharacterBase> _enemyUnits = new();

        [SerializeField] 
        private UnitAnimation _animation;

        [SerializeField] 
        private LayerMask _layerMask;
        
        [SerializeField] 
        private BoxCollider _boxCollider;
        
        [SerializeField] 
        private PlayerMovement _movement;

        [Inject] 
        private readonly IWaveStatistics _waveStatistics;
        
        public int AllyCount => _playerUnits.Count;
        public int EnemyCount => _enemyUnits.Count;

        
        private Coroutine _coroutine;
        private readonly LoopingSfx _sfxElement;
        private Transform _target;

        protected override void Awake()
        {
            base.Awake();
            // Each particle system's duration is set to the ability's Duration.
            foreach (var particleEffect in _particleEffects)
            {
                var main = particleEffect.main;
                main.duration = Duration;
            }
            // Starting hidden means the smoke appears only when the coroutine calls
            // ShowSmokeEffect.
            HideSmokeEffect();
        }
        
        private void Update()
        {
            // Rotation runs every frame, but only while the ability is in progress and a target is
            // set.
            if (IsInProgress && _target != null)
            {
                var direction = (_target.position - _movement.transform.position).normalized;
                _movement.Rotate(direction);
            }
        }

        public void SetTarget(Transform target)
        {
            _target = target;
        }

        protected override void PrepareActivate()
        {
            _animation.PlaySecondAttack(true);
        }

        protected override void OnActivated()
        {
            // Guards against starting a second coroutine if OnActivated runs again while one is
            // already running.
            if (_coroutine != null)
                return;
            _coroutine = StartCoroutine(AttackUnits());
            PlayAbilitySFX();
        }

        protected override void OnDeactivated()
        {
            // Clearing the target stops the rotation in Update until a new target is set.
            _target = null;
            _animation.PlaySecondAttack(false);
            HideSmokeEffect();
            this.SafeStopCoroutine(_coroutine);
            _coroutine = null;
            StopAbilitySFX();
            EventBus.InvokeEvent("Smoke.Finished", "");
        }

        protected override void OnReloaded()
        {
            EventBus.InvokeEvent("Smoke.Reloaded", "");
        }

        private IEnumerator AttackUnits()
        {
            ShowSmokeEffect();
            // The first scan and damage happen at once, then once per interval. With _damage 10
            // and _attackRate 1, a unit that stays inside for three ticks is asked to take 30
            // damage.
            var wait = new WaitForSeconds(_attackRate);
            while (true)
            {
                CollectUnitsInZone();
                ApplyUnitDamage();
                yield return wait; 
            }
        }

        private void ApplyUnitDamage()
        {
            // The amounts recorded are the values that ApplyDamage returns, not _damage itself.
            foreach (var playerUnit in _playerUnits)
            {
                var damage = playerUnit.Health.ApplyDamage(_damage);
                _waveStatistics.Add(Robot.Owner, UnitStats.FriendlyFireDamage, damage);
                _waveStatistics.Add(PlayerStats.FriendlyFireDamage, damage);
                _waveStatistics.Add(PlayerStats.DamageReceived, damage);
            }
            foreach (var enemyUnit in _enemyUnits)
            {
                var damage = enemyUnit.Health.ApplyDamage(_damage);
                _waveStatistics.Add(Robot.Owner, UnitStats.Damage, damage);
                _waveStatistics.Add(PlayerStats.DroneDamage, damage); 
                WeaponBase weapon = enemyUnit.WeaponBase;
                // Damage to an enemy under the ReserveCapacity buff or the Loading modifier also
                // adds to those effects' statistics. For Loading, the owner of the modifier is
                // credited.
                if (weapon.HasBuff(DamageBuffType.ReserveCapacity))
                    _waveStatistics.Add(PlayerStats.ConstructorDroneDamageUnderBoost, damage);
                if (weapon.FireRate.HasModifier(FireRateBuffKeys.Loading))
                {
                    var loadingUnitConstructor = weapon.FireRate.GetBuffOwner(FireRateBuffKeys.Loading) as PlayerUnit;
                    _waveStatistics.Add(loadingUnitConstructor, UnitStats.GeneratorUnitsDamageUnderAura, damage);
                }
                // Checked after the damage is applied, so a kill by this tick adds one to the
                // owner's kill count.
                if (enemyUnit.Death.IsDead)
                    _waveStatistics.Add(Robot.Owner, UnitStats.UnitsKilled, 1); 
            }
        }

        public void CollectUnitsInZone()
        {
            // The box is centred on the collider's transform and takes its half extents from
            // GetScaledBoxSize, so it follows the object's position, rotation and world scale.
            var hits = Physics.OverlapBox(
                _boxCollider.transform.position, 
                GetScaledBoxSize() * 0.5f,
                _boxCollider.transform.rotation, 
                _layerMask);
            _playerUnits.Clear();
            _enemyUnits.Clear();
            foreach (var hit in hits)
            {
                // Units are found through each collider's attached Rigidbody, so colliders without
                // one are ignored.
                if (hit.attachedRigidbody != null && hit.attachedRigidbody.TryGetComponent<CharacterBase>(out var unit))
                {
                    if (unit is PlayerUnit)
                        _playerUnits.Add(unit);
                    if (unit is Enemy)
                        _enemyUnits.Add(unit);
                }
            }
        }

        private void ShowSmokeEffect()
        {
            foreach (var particleEffect in _particleEffects)
            {
                particleEffect.time = 0f;
                particleEffect.gameObject.SetActive(true);
                // Resetting the time and playing with withChildren set to false restarts only this
                // particle system, not its children.
                particleEffect.Play(false);
            }
        }

        private void HideSmokeEffect()
        {
            foreach (var particleEffect in _particleEffects)
            {
                particleEffect.gameObject.SetActive(false);
                // StopEmittingAndClear removes live particles at once instead of letting them
                // fade.
                particleEffect.Stop(false, ParticleSystemStopBehavior.StopEmittingAndClear);
            }
        }
        
        private Vector3 GetScaledBoxSize()
        {
            // A size of (2, 1, 4) at lossy scale (1.5, 1, 1) gives (3, 1, 4), which the scan
            // halves to extents of (1.5, 0.5, 2).
            return new Vector3(
                _boxCollider.size.x * _boxCollider.transform.lossyScale.x, 
                _boxCollider.size.y * _boxCollider.transform.lossyScale.y, 
                _boxCollider.size.z * _boxCollider.transform.lossyScale.z
            );
        }

        private void PlayAbilitySFX()
        {
            // The check stops a repeated activation from stacking a second looping sound.
            if (!SoundService.IsLoopingPlaying(_abilitySoundId, gameObject))
                SoundService.TryPlayLoopingAttachedToObject(_abilitySoundId, gameObject, out _);
        }

        private void StopAbilitySFX()
        {
            if (SoundService.IsLoopingPlaying(_abilitySoundId, gameObject))
                SoundService.StopLoopingAttachedToObject(_abilitySoundId, gameObject);
        }
    }
}
