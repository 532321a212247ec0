/*
 * Builds the sensor module for a player unit. Create finds the unit's ally finder, enemy finder
 * and VisibleArea among its children and starts both finders with the same interval. It then
 * builds ten target-finding commands: distance and comparer-based searches for rivals and allies,
 * plus a stop command. The robot, the detect radius and the commands go to SensorModule. Variables
 * and Events return the names of the module's values and events, each one prefixed with Name.
 */
using LORNEREX.Runtime.Gameplay.Logic.Characters;
using LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.Infrastructure.Services.EventBusService;
using LORNEREX.Runtime.StateMachine.ModuleSystem;
using LORNEREX.Runtime.StateMachine.ModuleSystem.Sensor;
using UnityEngine;

namespace LORNEREX.Runtime.Data.UnitModule
{
    [CreateAssetMenu(fileName = "SensorModuleData", menuName = "Dev/Modules/SensorModuleData")]
    public class SensorModuleData : ModuleData
    {
        /// <summary>
        /// Interval handed to both finders' Init; it is set per asset and is 0.3 unless changed.
        /// </summary>
        [SerializeField] private float _deltaFindTime = 0.3f;
        
        public override string Name => "Scaner";
        /// <summary>
        /// A new array is built on every read.
        /// </summary>
        public override System.Collections.Generic.IReadOnlyList<string> Variables => new[]
        {
            "Scaner.AlliesInRange",
            "Scaner.RivalsInRange",
        };

        public override System.Collections.Generic.IReadOnlyList<string> Events => new[]
        {
            "Scaner.TargetAcquired",
            "Scaner.TargetNotFound",
        };
        /// <summary>
        /// Each call overwrites CommandsArray with the commands of the unit just built.
        /// </summary>
        public override Module Create(PlayerUnit playerUnit, IGlobalEventBus globalEventBus)
        {
            var robot = playerUnit.Robot;
            // GetComponentInChildren gives null when a component is missing, so the unit's
            // hierarchy must hold all three components or the Init and DetectRadius calls throw.
            var findAllyComponent = playerUnit.GetComponentInChildren<FindAllyComponent>();
            var findEnemyComponent = playerUnit.GetComponentInChildren<FindEnemyComponent>();

            var radar = playerUnit.GetComponentInChildren<VisibleArea>();
            var visibleArea = radar.DetectRadius;
            
            
            findAllyComponent.Init(_deltaFindTime);
            findEnemyComponent.Init(_deltaFindTime);
            
            // Every find command receives both finders, whichever side it searches, and the array
            // is both stored in CommandsArray and passed to the module.
            CommandsArray = new ICommand[]
            {
                //Find target
                
                //Найти ближайшего врага -
                new FindEnemyByDistance(findAllyComponent, findEnemyComponent),
                
                //Найти врага - с наименьшим здоровьем
                new FindEnemy("FindRivalByIntegrity", findAllyComponent, findEnemyComponent,
                    (left, right) =>
                    {
                        // Each comparer orders null before any unit and treats two nulls as equal,
                        // then compares in ascending order: health 30 against 80 returns -1, 80
                        // against 30 returns 1, and equal values return 0.
                        if (left == null && right == null) return 0;
                        if (left == null) return -1;
                        if (right == null) return 1;

                        // Health.Current is compared directly; equal health returns 0 and leaves
                        // the tie to the finder.
                        if (left.Health.Current < right.Health.Current) return -1;
                        if (left.Health.Current > right.Health.Current) return 1;
                        return 0;
                    }),

                new FindEnemy("FindRivalBySpeed", findAllyComponent, findEnemyComponent,
                    (left, right) =>
                    {
                        if (left == null && right == null) return 0;
                        if (left == null) return -1;
                        if (right == null) return 1;

                        // Same null rules, ordered by the values GetVelocity() returns.
                        if (left.Movement.GetVelocity() < right.Movement.GetVelocity()) return -1;
                        if (left.Movement.GetVelocity() > right.Movement.GetVelocity()) return 1;
                        return 0;
                    }),
                
                new FindEnemy("FindRivalByDps", findAllyComponent, findEnemyComponent,
                    (left, right) =>
                    {
                        if (left == null && right == null) return 0;
                        if (left == null) return -1;
                        if (right == null) return 1;

                        // Ranks by the weapon's Dps with the same null rules.
                        if (left.WeaponBase.Dps < right.WeaponBase.Dps) return -1;
                        if (left.WeaponBase.Dps > right.WeaponBase.Dps) return 1;
                        return 0;
                    }),
                
                new FindEnemy("FindRivalByDamageToBase", findAllyComponent, findEnemyComponent,
                    (left, right) =>
                    {
                        if (left == null && right == null) return 0;
                        if (left == null) return -1;
                        if (right == null) return 1;

                        // Ranks by the AI's DamageToBase with the same null rules.
                        if (left.AI.DamageToBase < right.AI.DamageToBase) return -1;
                        if (left.AI.DamageToBase > right.AI.DamageToBase) return 1;
                        return 0;
                    }),
                
                //Найти ближайшего союзника
                new FindAllyByDistance(findAllyComponent, findEnemyComponent),
                
                //Найти союзника - с наименьшим здоровьем
                new FindAlly("FindAllyByIntegrity", findAllyComponent, findEnemyComponent,
                    (left, right) =>
                    {
                        // Ally comparers repeat the rival rules: null first, then ascending
                        // health, velocity or Dps.
                        if (left == null && right == null) return 0;
                        if (left == null) return -1;
                        if (right == null) return 1;

                        if (left.Health.Current < right.Health.Current) return -1;
                        if (left.Health.Current > right.Health.Current) return 1;
                        return 0;
                    }),

                new FindAlly("FindAllyBySpeed", findAllyComponent, findEnemyComponent,
                    (left, right) =>
                    {
                        if (left == null && right == null) return 0;
                        if (left == null) return -1;
                        if (right == null) return 1;

                        if (left.Movement.GetVelocity() < right.Movement.GetVelocity()) return -1;
                        if (left.Movement.GetVelocity() > right.Movement.GetVelocity()) return 1;
                        return 0;
                    }),
                
                new FindAlly("FindAllyByDps", findAllyComponent, findEnemyComponent,
                    (left, right) =>
                    {
                        if (left == null && right == null) return 0;
                        if (left == null) return -1;
                        if (right == null) return 1;

                        if (left.WeaponBase.Dps < right.WeaponBase.Dps) return -1;
                        if (left.WeaponBase.Dps > right.WeaponBase.Dps) return 1;
                        return 0;
                    }),
                
                new StopSensor(findAllyComponent, findEnemyComponent)
            };
            
            return new SensorModule(robot, visibleArea, CommandsArray);
        }
    }
}
