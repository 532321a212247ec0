/*
 * Defines the area-weapon module: its name, the variable and event names it publishes, and a
 * factory that builds the runtime module for one unit. Create treats the unit's weapon as an area
 * weapon, wires an attack command and a stop command to it, and hands both to AttackAreaModule
 * with the unit's robot.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits.Attack;
using LORNEREX.Runtime.Infrastructure.Services.EventBusService;
using LORNEREX.Runtime.StateMachine.ModuleSystem;
using LORNEREX.Runtime.StateMachine.ModuleSystem.Weapon;
using LORNEREX.Runtime.StateMachine.ModuleSystem.WeaponArea;
using UnityEngine;

namespace LORNEREX.Runtime.Data.UnitModule
{
    [CreateAssetMenu(fileName = nameof(AttackAreaModuleData), menuName = "Dev/Modules/" + nameof(AttackAreaModuleData))]
    public class AttackAreaModuleData : ModuleData
    {
        public override string Name => "MassWeapon";
        /// <summary>
        /// Each read allocates a new array, and every entry is prefixed with Name.
        /// </summary>
        public override IReadOnlyList<string> Variables => 
            new[] { "MassWeapon.TargetInRange", "MassWeapon.AlliesInRange", "MassWeapon.RivalsInRange", "MassWeapon.AlliesInDamageZone", "MassWeapon.RivalsInDamageZone"} ;
        public override IReadOnlyList<string> Events =>
            new[] { "MassWeapon.AttackPerformed", "MassWeapon.TargetEnteredRange", "MassWeapon.TargetLeftRange"};

        public override StateMachine.ModuleSystem.Module Create(PlayerUnit playerUnit, IGlobalEventBus globalEventBus)
        {
            // Hard cast: this throws InvalidCastException if the unit's weapon does not implement
            // IPlayerUnitAttackArea.
            var attackArea = (IPlayerUnitAttackArea)playerUnit.WeaponBase;
            // This array stays local and is not stored in CommandsArray, so Commands on this asset
            // returns the empty array set by the ModuleData constructor.
            ICommand[] commands =
            {
                new AttackArea(attackArea, playerUnit.Robot),
                new StopAreaAttack()
            };
            return new AttackAreaModule(Name, attackArea, playerUnit.Robot, commands);
        }
    }
}
