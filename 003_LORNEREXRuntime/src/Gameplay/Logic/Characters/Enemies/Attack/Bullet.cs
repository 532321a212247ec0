/*
 * A pooled projectile that flies straight along its forward axis, damages the first valid
 * character it touches and records the damage in wave statistics. The pool calls SetPool,
 * Construct supplies the services, and Initialize arms the bullet for each shot with damage,
 * range, owner and an optional single allowed target. The bullet returns itself to the pool when
 * it hits, when it runs out of range, or when the battle is no longer in defence.
 */
using LORNEREX.Runtime.Gameplay.Logic.Characters.Modifiers;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle;
using LORNEREX.Runtime.Gameplay.Services.Effects;
using LORNEREX.Runtime.Music.Services;
using LORNEREX.Runtime.Sounds;
using LORNEREX.Runtime.Statistics;
using CR.PoolService;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies.Attack
{
    public class Bullet : MonoBehaviour, IPoolElement<Bullet>
    {
        [SerializeField]
        public LayerMask _layerMask;
        [SerializeField] 
        private float _speed = 1f;
        [SerializeField] 
        private float _damage = 1f;
        
        /// <summary>
        /// When set, only this character can be hit, and any other character is passed through. It
        /// is cleared on a hit so that a reused bullet does not keep it.
        /// </summary>
        public CharacterBase FriendlyTarget { get; private set; }
        
        /// <summary>
        /// Distance left before the bullet expires, counted down as it moves.
        /// </summary>
        private float _lastMoveDistance;
        private IGameObjectPool<Bullet> _pool;
        private IEffectsService _effectsService;
        private ISoundService _soundService;
        private IBattle _battle;
        private CharacterBase _owner;
        private IWaveStatistics _waveStatistics;

        public void Construct(
            IEffectsService effectsService, 
            ISoundService soundService, 
            IBattle battle,
            IWaveStatistics waveStatistics)
        {
            _soundService = soundService;
            _effectsService = effectsService;
            _battle = battle;
            _waveStatistics = waveStatistics;
        }

        public void Initialize(float damage, float maxDistance, CharacterBase owner, CharacterBase friendlyTarget = null)
        {
            _owner = owner;
            _damage = damage;
            _lastMoveDistance = maxDistance;
            FriendlyTarget = friendlyTarget;
        }

        public void FixedUpdate()
        {
            Move();
            CheckDistanceOut();
        }

        /// <summary>
        /// The checks run in order: battle phase, rigidbody, layer, friendly target, health. A
        /// collider with no attached rigidbody, on another layer, or without CharacterHealth is
        /// ignored, and the bullet keeps flying.
        /// </summary>
        private void OnTriggerEnter(Collider other)
        {
            if (_battle.IsDefence is false)
            {
                _pool.Release(this);
                return;
            }
            
            var rigidbody = other.attachedRigidbody;
            
            if (rigidbody == null)
                return;
            
            if (IsValidLayer(rigidbody.gameObject) is false)
                return;
            
            // A rigidbody without a CharacterBase passes this test and goes on to the health
            // check.
            if (FriendlyTarget != null && 
                other.attachedRigidbody.TryGetComponent(out CharacterBase character) && 
                character != FriendlyTarget)
            {
                return;
            }
            
            if (rigidbody.TryGetComponent(out CharacterHealth health) is false)
                return;

            float receivedDamage = health.ApplyDamage(_damage);

            // If ApplyDamage returns a negative value, the bullet keeps flying and records no
            // statistics, plays no effects and is not released. A result of zero still counts as a
            // hit.
            if (receivedDamage < 0)
                return;

            // Statistics depend on who fired. A player unit's damage goes to its own totals and to
            // the drone total. It also goes to a boosted total when its weapon has the
            // ReserveCapacity buff, and to the unit that granted a Loading fire rate buff. A kill
            // is counted if the target is dead after this hit. Damage from enemy bullets adds to
            // damage received, and any other owner records nothing.
            switch (_owner)
            {
                case PlayerUnit owner:
                    var weapon = owner.WeaponBase;
                    
                    _waveStatistics.Add(owner, UnitStats.Damage, receivedDamage);
                    _waveStatistics.Add(PlayerStats.DroneDamage, receivedDamage);
                    
                    if (weapon.HasBuff(DamageBuffType.ReserveCapacity))
                    {
                        _waveStatistics.Add(PlayerStats.ConstructorDroneDamageUnderBoost, receivedDamage);
                    }
                    
                    if (weapon.FireRate.HasModifier(FireRateBuffKeys.Loading))
                    {
                        var producer = weapon.FireRate.GetBuffOwner(FireRateBuffKeys.Loading) as PlayerUnit;
                        _waveStatistics.Add(producer, UnitStats.GeneratorUnitsDamageUnderAura, receivedDamage);
                    }
                    
                    if (rigidbody.GetComponent<CharacterDeath>().IsDead)
                    {
                        _waveStatistics.Add(owner, UnitStats.UnitsKilled, 1);
                    }
                    break;
                
                case Enemy owner:
                    _waveStatistics.Add(PlayerStats.DamageReceived, receivedDamage);
                    break;
            }
            
            // The hit effect and sound play at the target's transform, not at the contact point.
            var hitPosition = health.transform.position;
            _effectsService.SpawnVfX(EffectType.Hit, hitPosition, Quaternion.identity).Play();
            _soundService.PlayShotSound(SoundsID.UnitAttacked, hitPosition);
            FriendlyTarget = null;
            _pool.Release(this);
        }

        private bool IsValidLayer(GameObject other)
        {
            // Layer mask test: layer 8 gives bit 256, and the hit counts only if that bit is set
            // in the mask.
            return ((1 << other.layer) & _layerMask.value) != 0;
        }

        public void SetPool(IGameObjectPool<Bullet> pool)
        {
            _pool = pool;
        }

        private void Move()
        {
            if (_battle.IsDefence is false)
            {
                _pool.Release(this);
                return;
            }
            
            // Inside FixedUpdate, Time.deltaTime equals the fixed step. With speed 20 and a 0.02 s
            // step the bullet moves 0.4 units per step, so a maxDistance of 10 lasts 25 steps.
            float moveDistance = _speed * Time.deltaTime;
            transform.position += transform.forward * moveDistance;
            _lastMoveDistance -= moveDistance;
        }

        private void CheckDistanceOut()
        {
            if (_lastMoveDistance <= 0)
            {
                _pool.Release(this);
            }
        }
    }
}
