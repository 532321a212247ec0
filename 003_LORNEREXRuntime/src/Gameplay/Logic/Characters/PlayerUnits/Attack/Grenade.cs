/*
 * Pooled projectile that moves towards a fixed target point each frame at _velocity units per
 * second, explodes on arrival, and returns itself to its pool after _releaseDelay seconds. Before
 * flight the spawner sets the pool, calls Construct with the sound and statistics services, then
 * Initialize with target, radius, damage and owner; Initialize also hides explosion particles left
 * over from a previous use. On explosion each collider in _layerMask within the radius whose
 * attached rigidbody carries CharacterHealth takes damage, and the result goes into wave
 * statistics depending on whether the owner is a player unit or an enemy. Subclasses can change
 * the path through Move and GetMovePosition.
 */
using System.Collections;
using LORNEREX.Runtime.Extensions;
using LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies;
using LORNEREX.Runtime.Music.Services;
using LORNEREX.Runtime.Sounds;
using LORNEREX.Runtime.Statistics;
using CR.PoolService;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits.Attack
{
    public class Grenade : MonoBehaviour, IPoolElement<Grenade>
    {
        [SerializeField] private float _velocity = 10;
        [SerializeField] private float _releaseDelay = 1;
        [SerializeField] private LayerMask _layerMask;
        [SerializeField] private ParticleSystem _vfx;
        [SerializeField] private SoundsID _explodeSoundsId;
        
        private Vector3 _target;
        private Vector3 _startPoint;
        private float _radius;
        private float _damage;
        private IGameObjectPool<Grenade> _pool;
        private ISoundService _soundService;
        private IWaveStatistics _waveStatistics;
        private CharacterBase _owner;

        protected float Velocity => _velocity;

        /// <summary>
        /// Keeps Update from moving or exploding again during the release delay; it is cleared just
        /// before release so a reused instance starts undetonated.
        /// </summary>
        protected bool IsDetonated { get; private set; }

        protected Vector3 Target => _target;
        protected Vector3 StartPoint => _startPoint;

        public void SetPool(IGameObjectPool<Grenade> pool) => _pool = pool;

        public void Construct(ISoundService soundService, IWaveStatistics waveStatistics)
        {
            _soundService = soundService;
            _waveStatistics = waveStatistics;
        }

        public virtual void Initialize(Vector3 at, Vector3 target, float radius, float damage, CharacterBase owner)
        {
            _radius = radius;
            _target = target;
            _damage = damage;
            _startPoint = at;
            _owner = owner;
            _vfx.Stop(true);
            _vfx.gameObject.SetActive(false);
        }

        protected virtual void Update()
        {
            if (IsDetonated)
                return;
            
            // With the base MoveTowards step the position lands exactly on the target, so the
            // explosion happens on the frame after arrival.
            if (Vector3.Distance(transform.position, _target) < 0.01f)
            {
                Explosion();
                return;
            }

            Move();
        }

        protected virtual void Move()
        {
            transform.position = GetMovePosition();
        }

        protected virtual Vector3 GetMovePosition()
        {
            // Step length per frame is velocity times frame time, e.g. 10 × 0.02 s = 0.2 units,
            // and MoveTowards never passes the target.
            return Vector3.MoveTowards(transform.position, _target, _velocity * Time.deltaTime);
        }

        private void Explosion()
        {
            IsDetonated = true;
            // Overlap uses the current position and only layers in _layerMask.
            Collider[] collider = Physics.OverlapSphere(transform.position, _radius, _layerMask);

            foreach (Collider character in collider)
                ApplyDamage(character);

            _vfx.gameObject.SetActive(true);
            _vfx.Play(true);
            _soundService.PlayShotSound(_explodeSoundsId, transform.position);

            StartCoroutine(ReleaseDelay());
        }

        /// <summary>
        /// Colliders without an attached rigidbody, or whose rigidbody object has no
        /// CharacterHealth, are skipped. A character with several colliders on one rigidbody is
        /// processed once per collider.
        /// </summary>
        private void ApplyDamage(Collider character)
        {
            Rigidbody characterRigidbody = character.attachedRigidbody;

            if (characterRigidbody == null)
                return;

            if (!characterRigidbody.TryGetComponent(out CharacterHealth characterHealth))
                return;

            float damageDone = characterHealth.ApplyDamage(_damage);
            
            // The owner's type selects the bookkeeping: a player unit's hits count as its own and
            // drone damage, an enemy owner's hits count as damage the player received, and any
            // other owner records nothing.
            switch (_owner)
            {
                case PlayerUnit playerUnit:
                {
                    _waveStatistics.Add(playerUnit, UnitStats.Damage, damageDone);
                    _waveStatistics.Add(PlayerStats.DroneDamage, damageDone);
                    
                    WeaponBase weapon = playerUnit.WeaponBase;
                    
                    // Extra statistics are recorded while the owner's weapon carries the
                    // reserve-capacity damage buff.
                    if (weapon.HasBuff(DamageBuffType.ReserveCapacity))
                        _waveStatistics.Add(PlayerStats.ConstructorDroneDamageUnderBoost, damageDone);

                    // Damage dealt under the loading fire-rate buff is also credited to the unit
                    // that granted that buff.
                    if (weapon.FireRate.HasModifier(Modifiers.FireRateBuffKeys.Loading))
                    {
                        PlayerUnit fireRateBuffOwner = weapon.FireRate.GetBuffOwner(Modifiers.FireRateBuffKeys.Loading) as PlayerUnit;
                        _waveStatistics.Add(fireRateBuffOwner, UnitStats.GeneratorUnitsDamageUnderAura, damageDone);
                    }

                    // CharacterDeath is expected on the same object as the rigidbody; a kill is
                    // counted when the target is dead after this hit.
                    if (characterRigidbody.GetComponent<CharacterDeath>().IsDead)
                        _waveStatistics.Add(playerUnit, UnitStats.UnitsKilled, 1);
                    break;
                }
                case Enemy enemy:
                    _waveStatistics.Add(PlayerStats.DamageReceived, damageDone);
                    break;
            }
        }

        /// <summary>
        /// Waits so the explosion effect and sound can finish before the object returns to the
        /// pool.
        /// </summary>
        private IEnumerator ReleaseDelay()
        {
            yield return new WaitForSeconds(_releaseDelay);

            IsDetonated = false;
            _pool.Release(this);
        }
    }
}
