/*
 * Exposes weapon readings as variables for the robot: whether the attack reports its target in
 * range, as 1 or 0, and how many enemy or allied units stand within the weapon's range of the
 * robot's position; unknown keys give NaN and false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LORNEREX.Runtime.Gameplay.Logic.Characters;
using LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits.Attack;
using LORNEREX.Runtime.StateMachine.EventBus;
using UnityEngine;

namespace LORNEREX.Runtime.StateMachine.ModuleSystem.Weapon
{
    public class AttackModule : Module, IVariableStorage
    {
        private readonly BasePlayerUnitAttack _playerUnitAttack;
        private readonly IRobotVariables _variables;

        public AttackModule(string name, BasePlayerUnitAttack playerUnitAttack, IRobotVariables variables, ICommand[] commands):base(name, commands)
        {
            _variables = variables;
            _playerUnitAttack = playerUnitAttack;
        }

        public bool TryGetValue(string key, out float value)
        {
            value = float.NaN;

            switch (key)
            {
                case "Weapon.TargetInRange":
                    value = _playerUnitAttack.IsTargetInRange() ? 1 : 0;
                    return true;
                
                case "Weapon.RivalsInRange":
                    value = GetAllyCount(_variables.EnemyUnits);
                    return true;
                
                case "Weapon.AlliesInRange":
                    value = GetAllyCount(_variables.PlayerUnits);
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Counts units of whichever list is passed; the check is inclusive, uses raw Unity
        /// distance against BasePlayerUnitAttack.Range and is recomputed on each query.
        /// </summary>
        private int GetAllyCount(IReadOnlyList<CharacterBase> units)
        {
            return units.Count(unit => 
                Vector3.Distance(unit.transform.position, _variables.CurrentPosition) <= _playerUnitAttack.Range);
        }
    }
}
