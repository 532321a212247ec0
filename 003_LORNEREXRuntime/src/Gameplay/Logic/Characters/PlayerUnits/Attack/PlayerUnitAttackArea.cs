/*
 * Area attack that lobs a pooled Grenade at a point given through SetTarget. TryAttack checks that
 * the point is in range and starts a coroutine that turns the unit to face the point, runs the
 * animation callback, waits _launchGrenadeDelay with the muzzle effect hidden, then replays the
 * effect and spawns the grenade with this unit's radius, damage and owner. It announces attacks
 * and range changes under the mass-weapon event names instead of the single-target ones.
 */
using System;
using System.Collections;
using LORNEREX.Runtime.Extensions;
using LORNEREX.Runtime.Music.Services;
using LORNEREX.Runtime.Statistics;
using CR.PoolService;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits.Attack
{
    [RequireComponent(typeof(SphereCollider))]
    public class PlayerUnitAttackArea : BasePlayerUnitAttack, IPlayerUnitAttackArea
    {
        [SerializeField] private float _radius;
        [SerializeField] private float _launchGrenadeDelay;
        [SerializeField] private ParticleSystem _vfx;
        [SerializeField] private Transform _firePoint;

        private IGameObjectPool<Grenade> _grenadePool;
        private Vector3 _target;
        private IWaveStatistics _waveStatistics;

        public float GrenadeRadius => _radius;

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

        /// <summary>
        /// Must be set before TryAttack; until then the target is the zero vector.
        /// </summary>
        public void SetTarget(Vector3 target) => _target = target;

        protected override bool TryAttack(Action animationCallback)
        {
            if (IsInRange(_target) == false)
                return false;

            // Returns true at once while the grenade is launched later, so each successful call
            // starts its own launch coroutine.
            StartCoroutine(LaunchGrenade(animationCallback));
            EventBus.InvokeEvent("MassWeapon.AttackPerformed", "");
            
            return true;
        }

        private IEnumerator LaunchGrenade(Action animationCallback)
        {
            // Direction is computed once, so later movement of the unit or the point does not
            // change the aim.
            var shootDirection = GetShootDirection();

            // Turns one Rotate step per frame until the unit-length forward vector lies within
            // 0.01 of the shoot direction.
            while (Vector3.Distance(shootDirection, _movement.transform.forward) > 0.01f)
            {
                _movement.Rotate(shootDirection);
                yield return null;
            }
            
            animationCallback?.Invoke();
            
            // Stopping the particles first makes the replay after the delay start from the
            // beginning.
            _vfx.gameObject.SetActive(false);
            _vfx.Stop(true);
            yield return new WaitForSeconds(_launchGrenadeDelay);
            _vfx.gameObject.SetActive(true);
            _vfx.Play(true);
            
            // The grenade is spawned at the fire point with the fire point's local rotation.
            Grenade grenade = _grenadePool.Get(_firePoint.position, _firePoint.localRotation);
            grenade.Construct(SoundService, _waveStatistics);
            // Construct comes before Initialize so the grenade has its services before it can
            // explode; Damage is read now, after the delay, not when TryAttack was called.
            grenade.Initialize(_firePoint.position, _target, _radius, Damage, Robot.Owner);
            
            PlayAttackSFX();
        }

        private Vector3 GetShootDirection() =>
            (_target - _movement.CurrentPosition).normalized;
    }
}
