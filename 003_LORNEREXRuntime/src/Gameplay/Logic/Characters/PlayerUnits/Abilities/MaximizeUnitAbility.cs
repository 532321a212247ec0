/*
 * Ability that, while active, multiplies the weapon's fire rate by a set factor under the Maximize
 * key and scales the attack animation speed by the inverse factor. It restores both on
 * deactivation and announces the finish and the reload on the event bus.
 */
using LORNEREX.Runtime.Gameplay.Logic.Characters.Animations;
using LORNEREX.Runtime.Gameplay.Logic.Characters.Modifiers;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits.Abilities
{
    public class MaximizeUnitAbility : BaseUnitAbility
    {
        [SerializeField]
        private WeaponBase _weaponBase;
        [SerializeField]
        private float _fireRateMultiplier = 0.5f;
        [SerializeField] 
        private UnitAnimation _unitAnimation;

        protected override void PrepareActivate()
        {
            base.PrepareActivate();
            SoundService.PlayShotSound(_abilitySoundId, transform.position);
        }

        protected override void OnActivated()
        {
            _weaponBase.FireRate.AddModifier(FireRateBuffKeys.Maximize, _fireRateMultiplier, Robot.Owner);
            // With the default multiplier of 0.5, the attack animation runs at coefficient 2; the
            // multiplier must not be zero.
            _unitAnimation.SetAttackAnimationSpeedCoefficient(1f / _fireRateMultiplier);
        }

        protected override void OnDeactivated()
        {
            _weaponBase.FireRate.RemoveModifier(FireRateBuffKeys.Maximize);
            EventBus.InvokeEvent("Overdrive.Finished", "");
            _unitAnimation.SetAttackAnimationSpeedCoefficient(1f);
        }

        protected override void OnReloaded()
        {
            _unitAnimation.SetAttackAnimationSpeedCoefficient(1f);
            EventBus.InvokeEvent("Overdrive.Reloaded", "");
        }
    }
}
