using System;
using LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;

namespace LORNEREX.Runtime.StateMachine.ModuleSystem.Sensor
{
    /// <summary>
    /// Stops the ally search and keeps choosing the rival in range with the lowest ("min") or
    /// highest ("max") value by the comparison; finishes at once while the search runs on.
    /// </summary>
    public class FindEnemy : ICommand
    {
        private readonly FindAllyComponent _findAlly;
        private readonly FindEnemyComponent _findEnemy;
        private readonly Comparison<Enemy> _comparison;

        public string Name { get; }
        public EParameterType ParameterType => EParameterType.MinMax;
        public bool IsDone => true;

        public FindEnemy(string name, FindAllyComponent findAlly, FindEnemyComponent findEnemy, Comparison<Enemy> comparison)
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
            _findAlly.Stop();
            _findEnemy.StartFind(_comparison, findMax);
        }
    }
}
