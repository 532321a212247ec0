using System;
using LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;

namespace LORNEREX.Runtime.StateMachine.ModuleSystem.Sensor
{
    /// <summary>
    /// Stops the rival search and keeps choosing the ally in range with the lowest ("min") or
    /// highest ("max") value by the comparison; finishes at once while the search runs on.
    /// </summary>
    public class FindAlly : ICommand
    {
        private readonly FindAllyComponent _findAlly;
        private readonly FindEnemyComponent _findEnemy;
        private readonly Comparison<PlayerUnit> _comparison;

        public string Name { get; }
        public EParameterType ParameterType => EParameterType.MinMax;
        public bool IsDone => true;

        public FindAlly(string name, FindAllyComponent findAlly, FindEnemyComponent findEnemy, Comparison<PlayerUnit> comparison)
        {
            Name = name;
            _findAlly = findAlly;
            _findEnemy = findEnemy;
            _comparison = comparison;
        }

        public void OnUpdate(float deltaTime)
        {
        }

        public void OnStart(string directionParameter)
        {
            bool findMax = ParseParametersHelper.ParseMinMaxParameter(directionParameter);
            _findEnemy.Stop();
            _findAlly.StartFind(_comparison, findMax);
        }
    }
}
