/*
 * Ranged attack that fires pooled bullets. TryAttack only checks that the current target is in
 * range, starts the animation and announces the attack; the bullet is spawned later, when the
 * animation reaches its attack frame and OnTriggerAttackInAnimation runs. The bullet pool is
 * chosen by the linked ability: red while it is in progress, blue otherwise. A bullet aimed at a
 * friendly player unit gets the PlayerUnit layer added to its mask, while any other shot is
 * limited to the EnemyUnit layer.
 */
using LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies.Attack;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits.Abilities;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle;
using LORNEREX.Runtime.Statistics;
using CR.PoolService;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits.Attack
{
    [RequireComponent(typeof(SphereCollider))]
    public class PlayerUnitDistanceAttack : BasePlayerUnitAttack
    {
        /// <summary>
        /// Bullets travel 15% beyond the attack range, e.g. range 10 gives a maximum distance of
        /// 11.5.
        /// </summary>
        private const float LongDistanceMultiplier = 1.15f;
        
        [SerializeField] private Transform _firePoint;
        [SerializeField] private BaseUnitAbility _ability;
        
        /// <summary>
        /// Set on each shot to the target when it is a player unit, otherwise null.
        /// </summary>
        private CharacterBase _friendlyTarget;

        [Inject(Id = BulletType.StaplerRed)] private readonly IGameObjectPool<Bullet> _bulletRedPool;
        [Inject(Id = BulletType.StaplerBlue)] private readonly IGameObjectPool<Bullet> _bulletBluePool;
        [Inject] private readonly IBattle _battle;
        [Inject] private readonly IWaveStatistics _waveStatistics;

        protected override string GetEventNameTargetInRange() =>
            "Weapon.TargetEnteredRange";

        protected override string GetEventNameTargetOutRange() =>
            "Weapon.TargetLeftRange";

        protected override bool TryAttack(System.Action animationCallback)
        {
            CharacterBase target = Robot.TargetUnit;

            if (IsInRange(target.transform.position) == false)
                return false;

            animationCallback?.Invoke();
            
            EventBus.InvokeEvent("Weapon.AttackPerformed", "");

            return true;
        }

        protected override void OnTriggerAttackInAnimation()
        {
            base.OnTriggerAttackInAnimation();
            
            // Read again at the animation frame, since the target may have changed or gone since
            // TryAttack; a missing target fires nothing.
            CharacterBase target = Robot.TargetUnit;
            
            if (target == null)
                return;
            
            if (target is PlayerUnit == true)
                _friendlyTarget = target;
            else
                _friendlyTarget = null;

            // Aim is taken from the fire point to the target's current position.
            Vector3 direction = (target.transform.position - _firePoint.position).normalized;

            Bullet bullet = GetPool().Get(
                _firePoint.position,
                Quaternion.LookRotation(direction));

            float longDistance = Range * LongDistanceMultiplier;
                    
            bullet.Initialize(Damage, longDistance, Robot.Owner, _friendlyTarget);

            // Pooled bullets keep their mask between uses: a friendly shot adds the PlayerUnit
            // layer to whatever mask the bullet has, while an enemy shot replaces it with
            // EnemyUnit only.
            if (_friendlyTarget != null)
                bullet._layerMask = bullet._layerMask | (1 << LayerMask.NameToLayer("PlayerUnit"));
            else
                bullet._layerMask = LayerMask.GetMask("EnemyUnit");

            // Services are passed after Initialize and the mask are set.
            bullet.Construct(EffectsService, SoundService, _battle, _waveStatistics);
        }
        
        private IGameObjectPool<Bullet> GetPool() =>
            _ability.IsInProgress
                ? _bulletRedPool
                : _bulletBluePool;
    }
}
