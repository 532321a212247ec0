/*
 * Ability that plays a looping sound and a load VFX, then kills its own unit through
 * GeneratorDeath. The death event triggers an explosion that, in defence, damages player units and
 * enemies within the radius of the attached SphereCollider. Allies other than the robot's owner
 * are hit first, then enemies, and each hit is recorded in wave statistics; enemy hits are also
 * credited to boost and aura sources. A TargetUnitRangeScanner built in Awake reports, by event
 * name, units that enter and leave the same radius.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.Gameplay.Logic.Characters.Modifiers;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits.Attack;
using LORNEREX.Runtime.Statistics;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits.Abilities
{
    [RequireComponent(typeof(SphereCollider))]
    public class ExplosionUnitAbility : BaseUnitAbility
    {
        [SerializeField] 
        private GeneratorDeath _death;
        
        [SerializeField]
        private float _explosionDamage = 1;

        [Inject] 
        private readonly IWaveStatistics _waveStatistics;
        
        private TargetUnitRangeScanner _eventInvoker;
        private float _radius;
        /// <summary>
        /// The squared radius is cached so that distance checks compare sqrMagnitude and skip a
        /// square root; a radius of 3 gives 9.
        /// </summary>
        private float _sqrRadius;
        
        public float Radius
        {
            get => _radius;
            private set
            {
                _radius = value;
                _sqrRadius = value * value;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            // Explode runs on the OnDead event, not directly from OnActivated.
            _death.OnDead += Explode;
            // Uses the collider's radius value as set; the transform's scale is not applied.
            Radius = GetComponent<SphereCollider>().radius;
            _eventInvoker = new TargetUnitRangeScanner(robot: Robot, transform: transform, range: Radius, eventNameTargetInRange: "Detonation.TargetEnteredZone", eventNameTargetOutRange: "Detonation.TargetLeftZone");
        }

        protected override void PrepareActivate()
        {
            base.PrepareActivate();
            // Checking first avoids starting a second copy of the loop if activation is prepared
            // again.
            if (!SoundService.IsLoopingPlaying(_abilitySoundId, gameObject))
                SoundService.TryPlayLoopingAttachedToObject(_abilitySoundId, gameObject, out _);
            _death.ShowLoadVFX();
        }

        protected override void OnActivated()
        {
            _death.DieByAbility();
        }

        private void Explode()
        {
            // The loop sound stops before the defence check, so it also stops when the explosion
            // deals no damage.
            if (SoundService.IsLoopingPlaying(_abilitySoundId, gameObject))
                SoundService.StopLoopingAttachedToObject(_abilitySoundId, gameObject);
            if (!BattleState.IsDefence)
                return;
            DamageAllies();
            DamageEnemies();
        }

        private void DamageEnemies()
        {
            if (Robot.EnemyUnits is not {Count: > 0})
                return;
            // Iterates over a copy so the loop is unaffected if applying damage changes
            // Robot.EnemyUnits; null entries are skipped.
            foreach (var enemy in new List<Enemies.Enemy>(Robot.EnemyUnits))
            {
                if (enemy == null)
                    continue;
                if ((transform.position - enemy.transform.position).sqrMagnitude > _sqrRadius)
                    continue;
                var damage = enemy.Health.ApplyDamage(_explosionDamage);
                _waveStatistics.Add(Robot.Owner, UnitStats.Damage, damage);
                _waveStatistics.Add(PlayerStats.DroneDamage, damage); 
                WeaponBase weapon = enemy.WeaponBase;
                // Damage to an enemy whose weapon has the ReserveCapacity buff or the Loading
                // fire-rate modifier is also credited to those effects. For Loading, the owner of
                // the modifier receives the aura statistic.
                if (weapon.HasBuff(DamageBuffType.ReserveCapacity))
                    _waveStatistics.Add(PlayerStats.ConstructorDroneDamageUnderBoost, damage);
                if (weapon.FireRate.HasModifier(FireRateBuffKeys.Loading))
                {
                    var loadingUnitConstructor = weapon.FireRate.GetBuffOwner(FireRateBuffKeys.Loading) as PlayerUnit;
                    _waveStatistics.Add(loadingUnitConstructor, UnitStats.GeneratorUnitsDamageUnderAura, damage);
                }
                // Checked after the damage is applied, so a kill by this explosion adds one to the
                // owner's kill count.
                if (enemy.Death.IsDead)
                    _waveStatistics.Add(Robot.Owner, UnitStats.UnitsKilled, 1); 
            }
        }

        private void DamageAllies()
        {
            if (Robot.PlayerUnits is not {Count: > 0})
                return;
            foreach (var playerUnit in new List<PlayerUnit>(Robot.PlayerUnits))
            {
                if (playerUnit == null)
                    continue;
                // The robot's owner is excluded from friendly fire.
                if (playerUnit == Robot.Owner)
                    continue;
                if ((transform.position - playerUnit.transform.position).sqrMagnitude > _sqrRadius)
                    continue;
                var damage = playerUnit.Health.ApplyDamage(_explosionDamage);
                _waveStatistics.Add(Robot.Owner, UnitStats.FriendlyFireDamage, damage);
                _waveStatistics.Add(PlayerStats.FriendlyFireDamage, damage); 
                _waveStatistics.Add(PlayerStats.DamageReceived, damage);
            }
        }

        protected override void OnDeactivated()
        {
        }

        protected override void OnReloaded()
        {
        }
    }
}
