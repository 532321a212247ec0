/*
 * Defines the single-target weapon module: its name, the variable and event names it publishes,
 * and a Create factory. Create takes the unit's PlayerUnitAttack, builds an attack command and a
 * stop command around it, and returns an AttackModule holding both together with the unit's robot.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits.Attack;
using LORNEREX.Runtime.Infrastructure.Services.EventBusService;
using LORNEREX.Runtime.StateMachine.ModuleSystem;
using LORNEREX.Runtime.StateMachine.ModuleSystem.Weapon;
using UnityEngine;

namespace LORNEREX.Runtime.Data.UnitModule
{
    [CreateAssetMenuAttribute(fileName = nameof(AttackModuleData), menuName = "Dev/Modules/" + nameof(AttackModuleData))]
    public class AttackModuleData : ModuleData
    {
        /// <summary>
        /// Name is also the prefix of every entry in Variables and Events below.
        /// </summary>
        public override string Name => "Weapon";
        public override IReadOnlyList<string> Variables =>
            new[] { "Weapon.TargetInRange", "Weapon.RivalsInRange", "Weapon.AlliesInRange"} ;
        public override IReadOnlyList<string> Events =>
            new[] { "Weapon.AttackPerformed", "Weapon.TargetEnteredRange", "Weapon.TargetLeftRange"};

        public override StateMachine.ModuleSystem.Module Create(PlayerUnit playerUnit, IGlobalEventBus globalEventBus)
        {
            BasePlayerUnitAttack playerUnitAttack = playerUnit.PlayerUnitAttack;
            // This array is not stored in CommandsArray, so Commands on this asset keeps the empty
            // array from the ModuleData constructor.
            ICommand[] commands =
            {
                new AttackTarget(playerUnitAttack, playerUnit.Robot),
                new StopAttack()
            };

            return new AttackModule(Name, playerUnitAttack, playerUnit.Robot, commands);
        }
    }
}
