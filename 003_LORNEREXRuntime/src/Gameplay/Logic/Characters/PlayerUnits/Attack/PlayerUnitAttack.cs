/*
 * Same attack flow as the melee attack, for a unit whose range is defined with a sphere collider:
 * the animation callback runs first, then an in-range target takes Damage directly, the owner gets
 * damage, buff and kill statistics, a hit effect plays at the target and the attack is announced
 * on the robot's event bus.
 */
using LORNEREX.Runtime.Gameplay.Logic.Characters.Modifiers;
using LORNEREX.Runtime.Gameplay.Services.Effects;
using LORNEREX.Runtime.Statistics;
using UnityEngine;
using Zenject;
using Random = UnityEngine.Random;

namespace LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits.Attack
{
    [RequireComponent(typeof(SphereCollider))]
    public class PlayerUnitAttack : BasePlayerUnitAttack
    {
        [Inject] private readonly IWaveStatistics _statistics;

        protected override string GetEventNameTargetInRange() =>
            "Weapon.TargetEnteredRange";

        protected override string GetEventNameTargetOutRange() =>
            "Weapon.TargetLeftRange";

        protected override bool TryAttack(System.Action animationCallback)
        {
            // Runs before the range check, so the animation plays even when the attack fails.
            animationCallback?.Invoke();
            
            // Read without a null check; a target must be set before this runs.
            CharacterBase target = Robot.TargetUnit;

            if (IsInRange(target.transform.position) == false)
                return false;

            float damageDone = target.Health.ApplyDamage(Damage);

            // Negative damage means the hit failed; zero still counts as performed.
            if (damageDone < 0)
                return false;

            PlayerUnit playerUnit = Robot.Owner;
                
            _statistics.Add(playerUnit, UnitStats.Damage, damageDone);
            _statistics.Add(PlayerStats.DroneDamage, damageDone);
                    
            WeaponBase weapon = playerUnit.WeaponBase;
                    
            if (weapon.HasBuff(DamageBuffType.ReserveCapacity))
                _statistics.Add(PlayerStats.ConstructorDroneDamageUnderBoost, damageDone);

            // Damage under the loading fire-rate buff is also credited to the unit that granted
            // the buff.
            if (weapon.FireRate.HasModifier(FireRateBuffKeys.Loading))
            {
                PlayerUnit fireRateBuffOwner = weapon.FireRate.GetBuffOwner(FireRateBuffKeys.Loading) as PlayerUnit;
                _statistics.Add(fireRateBuffOwner, UnitStats.GeneratorUnitsDamageUnderAura, damageDone);
            }

            // Evaluated after damage, so the killing blow adds one to the owner's kill count.
            if (target.Death.IsDead)
                _statistics.Add(playerUnit, UnitStats.UnitsKilled, 1);
            
            ShowVFX(EffectType.Hit, target.transform.position, Quaternion.identity);
            EventBus.InvokeEvent("Weapon.AttackPerformed", "");

            return true;
        }
    }
}
