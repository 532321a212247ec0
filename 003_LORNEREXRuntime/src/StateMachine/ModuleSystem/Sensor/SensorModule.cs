/*
 * Exposes the robot's scanner readings as variables: TryGetValue answers two keys by counting
 * allied or enemy units whose distance from the robot's current position is at most the range
 * given at construction, and reports NaN with false for any other key.
 */
using System;
using System.Linq;
using UnityEngine;

namespace LORNEREX.Runtime.StateMachine.ModuleSystem.Sensor
{
    public class SensorModule : Module, IVariableStorage
    {
        private readonly IRobotVariables _robotVariables;
        private readonly float _range;

        public SensorModule(IRobotVariables robotVariables, float range, ICommand[] commands) : base("Scaner", commands)
        {
            _range = range;
            _robotVariables = robotVariables;
        }

        public bool TryGetValue(string key, out float value)
        {
            switch (key)
            {
                case "Scaner.AlliesInRange":
                    value = GetAllyUnitInRange();
                    return true;
                
                case "Scaner.RivalsInRange":
                    value = GetEnemyUnitInRange();
                    return true;
                
                default:
                    value = float.NaN;
                    return false;
            }
        }

        /// <summary>
        /// Counts are recomputed on every query from IRobotVariables in raw Unity distance, with
        /// the boundary inclusive; the int count is returned as a float.
        /// </summary>
        private float GetAllyUnitInRange()
        {
            return _robotVariables.PlayerUnits.Count(unit => 
                Vector3.Distance(_robotVariables.CurrentPosition, unit.transform.position) <= _range);
        }

        private float GetEnemyUnitInRange()
        {
            return _robotVariables.EnemyUnits.Count(unit => 
                Vector3.Distance(_robotVariables.CurrentPosition, unit.transform.position) <= _range);
        }
    }
}
