/*
 * Grenade attack for a unit whose SmokeUnitAbility blocks normal attacks while in progress.
 * TryAttack refuses if the target is out of range, the ability is in progress or a launch is
 * pending; otherwise it starts a coroutine that turns the unit towards the SetTarget point until
 * it is within _rotateAngleAccurancy degrees, then runs the animation callback. The grenade itself
 * is spawned in OnTriggerAttackInAnimation when the animation reaches its attack frame.
 * _attackCoroutine acts as a busy flag from TryAttack until the grenade is thrown or the ability
 * cuts the attack short.
 */
using System;
using System.Collections;
using LORNEREX.Runtime.Extensions;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits.Abilities;
using LORNEREX.Runtime.Music.Services;
using LORNEREX.Runtime.Statistics;
using CR.PoolService;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits.Attack
{
    [RequireComponent(typeof(SphereCollider))]
    public class PlayerUnitSmokerAttack : BasePlayerUnitAttack, IPlayerUnitAttackArea
    {
        [SerializeField] private float _radius;
        [SerializeField] private ParticleSystem _vfx;
        [SerializeField] private Transform _firePoint;
        [SerializeField] private SmokeUnitAbility _ability;
        
        private IGameObjectPool<Grenade> _grenadePool;
        private Vector3 _target;
        private Coroutine _attackCoroutine;
        private IWaveStatistics _waveStatistics;

        public float GrenadeRadius => _radius;
        
        /// <summary>
        /// Tolerance in degrees between the unit's forward vector and the shoot direction at which
        /// turning stops.
        /// </summary>
        [SerializeField] private float _rotateAngleAccurancy = 5;

        [Inject]
        private void Construct(IGameObjectPool<Grenade> grenadePool, IWaveStatistics waveStatistics)
        {
            _grenadePool = grenadePool;
            _waveStatistics = waveStatistics;
        }

        protected override string GetEventNameTargetInRange() =>
            "MassWeapon.TargetEnteredRange";

        protected override string GetEventNameTargetOutRange() =>
            "MassWeapon.TargetLeftRange";

        protected override void Awake()
        {
            base.Awake();
            
            _vfx.gameObject.SetActive(false);
        }

        public void SetTarget(Vector3 target) => _target = target;

        protected override bool TryAttack(Action animationCallback)
        {
            // The pending-launch check allows at most one launch at a time.
            if (IsTargetInRange() == false || _ability.IsInProgress || _attackCoroutine != null)
                return false;

            _attackCoroutine = StartCoroutine(LaunchGrenade(animationCallback));
            EventBus.InvokeEvent("MassWeapon.AttackPerformed", "");
            
            return true;
        }

        private IEnumerator LaunchGrenade(Action animationCallback)
        {
            Vector3 shootDirection = GetShootDirection();

            // Turning also stops as soon as the ability starts, so the attack can be dropped
            // without finishing the turn.
            while (Vector3.Angle(_movement.transform.forward, shootDirection) > _rotateAngleAccurancy
                   && _ability.IsInProgress == false)
            {
                _movement.Rotate(shootDirection);
                yield return null;
            }

            // If the ability took over during the turn, the attack is dropped and the busy flag
            // cleared so attacks can resume after the ability.
            if (_ability.IsInProgress)
            {
                _attackCoroutine = null;
                yield break;
            }
            
            animationCallback?.Invoke();
                    
            // The effect is hidden here so the launch at the animation frame restarts it from the
            // beginning.
            _vfx.gameObject.SetActive(false);
            _vfx.Stop(true);
        }
        
        protected override void OnTriggerAttackInAnimation()
        {
            base.OnTriggerAttackInAnimation();
            
            // Covers the ability starting between the animation start and its attack frame: no
            // grenade is thrown and the busy flag is cleared.
            if (_ability.IsInProgress)
            {
                _attackCoroutine = null;
                return;
            }
            
            _vfx.gameObject.SetActive(true);
            _vfx.Play(true);
            Grenade grenade = _grenadePool.Get(_firePoint.position, _firePoint.localRotation);
            grenade.Construct(SoundService, _waveStatistics);
            // Damage is read at the animation frame, not when TryAttack ran.
            grenade.Initialize(_firePoint.position, _target, _radius, Damage, Robot.Owner);
            
            PlayAttackSFX();

            // Only this method and the ability-abort paths clear the flag, so further attacks stay
            // blocked until the animation reaches its attack frame.
            _attackCoroutine = null;
        }

        private Vector3 GetShootDirection() =>
            (_target - _movement.CurrentPosition).normalized;
    }
}
