/*
 * Melee attack for a player robot: each attack runs the animation callback, then, if the robot's
 * current target is within range, applies Damage to it directly and credits the result to the
 * robot's owner in wave statistics, with extra entries under the reserve-capacity and loading
 * buffs and on a kill. A hit effect is shown at the target and the attack is announced on the
 * robot's event bus.
 */
using LORNEREX.Runtime.Gameplay.Logic.Characters.Modifiers;
using LORNEREX.Runtime.Gameplay.Services.Effects;
using LORNEREX.Runtime.Statistics;
using UnityEngine;
using Zenject;
using Random = UnityEngine.Random;

namespace LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits.Attack
{
    [RequireComponent(typeof(CapsuleCollider))]
    public class MeleePlayerUnitAttack : BasePlayerUnitAttack
    {
        [Inject] private readonly IWaveStatistics _statistics;

        protected override string GetEventNameTargetInRange() =>
            "Weapon.TargetEnteredRange";

        protected override string GetEventNameTargetOutRange() =>
            "Weapon.TargetLeftRange";

        protected override bool TryAttack(System.Action animationCallback)
        {
            // The callback runs before the range check, so the animation plays even when the
            // method then returns false.
            animationCallback?.Invoke();
            
            // A target must be set before this is called; its transform is read without a null
            // check.
            CharacterBase target = Robot.TargetUnit;

            if (IsInRange(target.transform.position) == false)
                return false;

            float damageDone = target.Health.ApplyDamage(Damage);

            // Only a negative result counts as a failed hit; zero damage still records statistics
            // and effects.
            if (damageDone < 0)
                return false;

            // All damage is credited to the robot's owning player unit.
            PlayerUnit playerUnit = Robot.Owner;
                
            _statistics.Add(playerUnit, UnitStats.Damage, damageDone);
            _statistics.Add(PlayerStats.DroneDamage, damageDone);
                    
            WeaponBase weapon = playerUnit.WeaponBase;
                    
            if (weapon.HasBuff(DamageBuffType.ReserveCapacity))
                _statistics.Add(PlayerStats.ConstructorDroneDamageUnderBoost, damageDone);

            if (weapon.FireRate.HasModifier(FireRateBuffKeys.Loading))
            {
                PlayerUnit fireRateBuffOwner = weapon.FireRate.GetBuffOwner(FireRateBuffKeys.Loading) as PlayerUnit;
                _statistics.Add(fireRateBuffOwner, UnitStats.GeneratorUnitsDamageUnderAura, damageDone);
            }

            // Checked after the hit, so a blow that kills the target adds one to the owner's kill
            // count.
            if (target.Death.IsDead)
                _statistics.Add(playerUnit, UnitStats.UnitsKilled, 1);
            
            ShowVFX(EffectType.Hit, target.transform.position, Quaternion.identity);
            // Lets the robot's state machine react to a completed attack.
            EventBus.InvokeEvent("Weapon.AttackPerformed", "");

            return true;
        }
    }
}
