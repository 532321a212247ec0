using LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.StateMachine.ModuleSystem.ConstNames;

namespace LORNEREX.Runtime.StateMachine.ModuleSystem.Sensor
{
    /// <summary>
    /// Stops the ally search and keeps choosing the nearest ("min") or farthest ("max") rival in
    /// range as the target; finishes at once while the search runs on.
    /// </summary>
    public class FindEnemyByDistance : ICommand
    {
        private readonly FindAllyComponent _findAlly;
        private readonly FindEnemyComponent _findEnemy;

        public string Name => CommandNames.Scaner.FindRivalByDistance;
        public EParameterType ParameterType => EParameterType.MinMax;
        public bool IsDone => true;

        public FindEnemyByDistance(FindAllyComponent findAlly, FindEnemyComponent findEnemy)
        {
            _findAlly = findAlly;
            _findEnemy = findEnemy;
        }

        public void OnUpdate(float deltaTime)
        {
        }

        public void OnStart(string directionParameter)
        {
            bool findMax = ParseParametersHelper.ParseMinMaxParameter(directionParameter);
            _findAlly.Stop();
            _findEnemy.StartFindByDistance(findMax);
        }
    }
}
