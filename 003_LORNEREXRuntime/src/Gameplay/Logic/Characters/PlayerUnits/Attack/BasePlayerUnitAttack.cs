/*
 * Base for a player unit's weapon. It sizes a trigger collider to Range, counts allied and enemy
 * bodies inside that trigger, turns the unit toward an in-range target while it stands still, and
 * runs the attack cycle. AttackEnemy checks readiness and then hands the subclass's TryAttack a
 * callback that starts the attack animation; the animation calls OnAttack, which runs the
 * OnTriggerAttackInAnimation hook and plays the attack sound. Robot supplies the target, owner and
 * event bus shared with subclasses, and the effect and sound services arrive through injection.
 */
using LORNEREX.Runtime.Gameplay.Logic.Characters.Animations;
using LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies;
using LORNEREX.Runtime.Gameplay.Services;
using LORNEREX.Runtime.Gameplay.Services.Effects;
using LORNEREX.Runtime.Music.Services;
using LORNEREX.Runtime.Sounds;
using LORNEREX.Runtime.StateMachine.Unit;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits.Attack
{
    [RequireComponent(typeof(Collider))]
    public abstract class BasePlayerUnitAttack : WeaponBase, IBasePlayerUnitAttack
    {
        /// <summary>
        /// Attack reach in world units. OnValidate sizes the trigger from it, the range scanner
        /// receives it, and it bounds IsInRange.
        /// </summary>
        [field: SerializeField]
        public float Range { get; private set; } = 1f;

        [SerializeField] private bool _rotateToAttackedTarget = true;

        [Space] [SerializeField] protected Robot Robot;
        [SerializeField] protected PlayerMovement _movement;
        [SerializeField] private Collider _collider;
        [SerializeField] private UnitAnimation _animation;
        [SerializeField] private SoundsID _attackSoundId;

        /// <summary>
        /// Built in Awake with the in-range and out-of-range event names supplied by the subclass,
        /// and ticked every Update.
        /// </summary>
        private TargetUnitRangeScanner _eventsInvokerInRange;

        protected LORNEREX.Runtime.StateMachine.EventBus.LocalEventBus EventBus => Robot.EventBus;
        protected IEffectsService EffectsService { get; private set; }
        protected ISoundService SoundService { get; private set; }

        public int AllyCount { get; private set; }
        public int EnemyCount { get; private set; }

        protected abstract string GetEventNameTargetInRange();
        protected abstract string GetEventNameTargetOutRange();
        protected abstract bool TryAttack(System.Action animationCallback);

        [Inject]
        private void Construct(IEffectsService effectsService, ISoundService sfxService)
        {
            SoundService = sfxService;
            EffectsService = effectsService;
        }

        protected virtual void Awake()
        {
            // Places the previous attack one FireRate.Value before time zero instead of at zero.
            LastAttackTime = -FireRate.Value;
            _eventsInvokerInRange =
                new TargetUnitRangeScanner(Robot, transform, Range, GetEventNameTargetInRange(),
                    GetEventNameTargetOutRange());
            // Sounds raised by the animation are routed through PlaySound; the handler is removed
            // again in OnDestroy.
            _animation.OnPlayedSound += PlaySound;
        }

        private void OnDestroy()
        {
            _animation.OnPlayedSound -= PlaySound;
        }

        private void OnValidate()
        {
            // Editor-time sizing. A sphere gets radius Range. A capsule is stretched forward, so
            // Range 2 gives height 2.66, radius 1 and center (0, 0, 1). Other collider types are
            // left unchanged.
            if (_collider is SphereCollider sphereCollider)
            {
                sphereCollider.radius = Range;
            }

            else if (_collider is CapsuleCollider capsuleCollider)
            {
                capsuleCollider.height = Range * 1.33f;
                capsuleCollider.radius = Range / 2;
                capsuleCollider.center = new Vector3(0, 0, Range / 2);
            }
        }

        private void Update()
        {
            _eventsInvokerInRange.UpdateTimer();

            if (IsTargetInRange() && _rotateToAttackedTarget)
            {
                var direction = Robot.TargetUnit.transform.position - Robot.Owner.transform.position;
                // Flattening the direction keeps the turn about the vertical axis only.
                direction.y = 0;
                // TryRotate does nothing while the unit is moving, so aiming only happens while
                // the unit stands.
                _movement.TryRotate(direction);
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            // Only colliders with a Rigidbody are counted. The components are looked up on that
            // body, so one body carrying both PlayerUnit and Enemy adds to both counts.
            if (other.attachedRigidbody == null)
                return;

            if (other.attachedRigidbody.TryGetComponent<PlayerUnit>(out var playerUnit))
            {
                Robot.TempPlayerUnit = playerUnit;
                AllyCount++;
            }

            if (other.attachedRigidbody.TryGetComponent<Enemy>(out var enemy))
            {
                Robot.TempEnemyUnit = enemy;
                EnemyCount++;
            }
        }

        private void OnTriggerExit(Collider other)
        {
            // Mirrors OnTriggerEnter and decrements the counts for the same bodies.
            if (other.attachedRigidbody == null)
                return;

            if (other.attachedRigidbody.TryGetComponent<PlayerUnit>(out var playerUnit))
            {
                Robot.TempPlayerUnit = playerUnit;
                AllyCount--;
            }

            if (other.attachedRigidbody.TryGetComponent<Enemy>(out var enemy))
            {
                Robot.TempEnemyUnit = enemy;
                EnemyCount--;
            }
        }

        public void AttackEnemy()
        {
            if (!IsReadyToAttack())
                return;
           
            // The cooldown restarts only when the subclass reports that the attack went ahead.
            if (TryAttack(StartAttackAnimation))
                LastAttackTime = Time.time;
        }

        /// <summary>
        /// Passed to TryAttack; the animation then calls OnAttack at its attack moment.
        /// </summary>
        private void StartAttackAnimation() => _animation.PlayAttack(OnAttack);

        public bool IsTargetInRange()
        {
            return Robot.TargetUnit != null &&
                   !Robot.TargetUnit.Death.IsDead &&
                   IsInRange(Robot.TargetUnit.transform.position);
        }

        protected void OnAttack()
        {
            OnTriggerAttackInAnimation();
            PlayAttackSFX();
        }

        protected virtual void PlayAttackSFX() => PlaySound(_attackSoundId);

        private void PlaySound(SoundsID key) => SoundService.PlayShotSound(key, transform.position);

        protected virtual void OnTriggerAttackInAnimation()
        {
        }


        /// <summary>
        /// Vector3.positiveInfinity is treated as "no position". Distance is measured from this
        /// weapon's transform, so Range 1 accepts a point 0.9 away and rejects one 1.1 away.
        /// </summary>
        protected bool IsInRange(Vector3 position) =>
            position != Vector3.positiveInfinity && Vector3.Distance(position, transform.position) <= Range;

        protected void ShowVFX(EffectType type, Vector3 at, Quaternion rotation)
        {
            EffectsService.SpawnVfX(type, at, rotation);
        }
    }
}
