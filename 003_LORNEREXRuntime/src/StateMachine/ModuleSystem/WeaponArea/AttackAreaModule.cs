/*
 * Exposes area-weapon readings as variables: counts of allies and enemies within weapon range of
 * the robot, counts of each within the grenade radius around the current target, and whether the
 * attack reports its target in range. It also answers "Weapon.TargetInRange", the same key
 * AttackModule uses; unknown keys give NaN and false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LORNEREX.Runtime.Gameplay.Logic.Characters;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits.Attack;
using UnityEngine;

namespace LORNEREX.Runtime.StateMachine.ModuleSystem.WeaponArea
{
    public class AttackAreaModule : Module, IVariableStorage
    {
        private readonly IPlayerUnitAttackArea _playerUnitAttack;
        private readonly IRobotVariables _variables;

        public AttackAreaModule(string name, IPlayerUnitAttackArea playerUnitAttack, IRobotVariables variables,
            ICommand[] commands) : base(name, commands)
        {
            _variables = variables;
            _playerUnitAttack = playerUnitAttack;
        }

        public bool TryGetValue(string key, out float value)
        {
            value = float.NaN;

            switch (key)
            {
                case "MassWeapon.AlliesInRange":
                    value = GetUnitsInAttackZone(_variables.PlayerUnits);
                    return true;
                
                case "MassWeapon.RivalsInRange":
                    value = GetUnitsInAttackZone(_variables.EnemyUnits);
                    return true;
                
                case "MassWeapon.AlliesInDamageZone":
                    // Without a target the damage-zone counts return 0, because
                    // GetUnitsInDamageZone dereferences TargetUnit.transform.
                    value = _variables.TargetUnit != null ? GetUnitsInDamageZone(_variables.PlayerUnits) : 0;
                    return true;
                
                case "MassWeapon.RivalsInDamageZone":
                    value = _variables.TargetUnit != null ? GetUnitsInDamageZone(_variables.EnemyUnits) : 0;
                    return true;
                
                case "Weapon.TargetInRange":
                    value = _playerUnitAttack.IsTargetInRange() ? 1 : 0;
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Inclusive raw Unity distance from the robot, compared with the weapon's Range.
        /// </summary>
        private int GetUnitsInAttackZone(IReadOnlyList<CharacterBase> units)
        {
            return units.Count(unit => 
                Vector3.Distance(unit.transform.position, _variables.CurrentPosition) <= _playerUnitAttack.Range);
        }
        
        /// <summary>
        /// Centred on the target, not the robot: a unit counts when within GrenadeRadius of the
        /// target's position, boundary included, so the target itself counts when it is in the
        /// list.
        /// </summary>
        private int GetUnitsInDamageZone(IReadOnlyList<CharacterBase> units)
        {
            return units.Count(unit => 
                Vector3.Distance(unit.transform.position, _variables.TargetUnit.transform.position) <= _playerUnitAttack.GrenadeRadius);
        }
    }
}
