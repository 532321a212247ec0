/*
 * Pairs a range scanner, which raises zone entry and exit events for the robot's target, with
 * on-demand counts of enemy and player units inside the same radius, exposed as variables. The
 * scanner's timer advances once per module update, ahead of the base Module update. The counts are
 * not cached: each TryGetValue call walks the unit list again, so the result matches positions at
 * the moment of the read.
 */
using System.Collections.Generic;
using System.Linq;
using LORNEREX.Runtime.Gameplay.Logic.Characters;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits.Attack;
using LORNEREX.Runtime.StateMachine.ModuleSystem.ConstNames;
using LORNEREX.Runtime.StateMachine.Unit;
using UnityEngine;

namespace LORNEREX.Runtime.StateMachine.ModuleSystem.Explosion
{
    /// <summary>
    /// Counts rivals and allies inside the blast radius around the robot and raises
    /// Detonation.TargetEnteredZone/TargetLeftZone for the robot's target.
    /// </summary>
    public class ExplosionModule : Module, IVariableStorage
    {
        private readonly Robot _robot;
        private readonly float _radius;
        /// <summary>
        /// Built once in the constructor from the robot's transform and the same radius that
        /// CountInZone uses.
        /// </summary>
        private readonly TargetUnitRangeScanner _zoneScanner;

        public ExplosionModule(string name, Robot robot, float radius, ICommand[] commands) : base(name, commands)
        {
            _robot = robot;
            _radius = radius;
            _zoneScanner = new TargetUnitRangeScanner(robot, robot.transform, radius,
                EventName.Detonation.TargetEnteredZone, EventName.Detonation.TargetLeftZone);
        }

        public override void OnUpdate(float deltaTime)
        {
            _zoneScanner.UpdateTimer();
            base.OnUpdate(deltaTime);
        }

        public bool TryGetValue(string key, out float value)
        {
            // Unknown keys leave NaN here and return false, so callers can tell a missing variable
            // from a real count.
            value = float.NaN;

            switch (key)
            {
                // Each key picks one side's unit list, and the same CountInZone filter applies to
                // both.
                case "Detonation.RivalsInZone":
                    value = CountInZone(_robot.EnemyUnits);
                    return true;

                case "Detonation.AlliesInZone":
                    value = CountInZone(_robot.PlayerUnits);
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Inclusive, and the robot's own unit is not counted.
        /// </summary>
        private int CountInZone(IReadOnlyList<CharacterBase> units)
        {
            // Distance is full 3D from CurrentPosition, including height, unlike the flat distance
            // the movement commands use. Null entries are skipped. Example: with a radius of 3, a
            // unit exactly 3 away counts and one at 3.01 does not.
            return units.Count(unit => unit != null && unit != _robot.Owner &&
                Vector3.Distance(unit.transform.position, _robot.CurrentPosition) <= _radius);
        }
    }
}
