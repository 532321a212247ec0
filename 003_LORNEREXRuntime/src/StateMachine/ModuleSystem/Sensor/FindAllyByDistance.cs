using LORNEREX.Runtime.Gameplay.Logic.Characters.Enemies;
using LORNEREX.Runtime.Gameplay.Logic.Characters.PlayerUnits;
using LORNEREX.Runtime.StateMachine.ModuleSystem.ConstNames;

namespace LORNEREX.Runtime.StateMachine.ModuleSystem.Sensor
{
    /// <summary>
    /// Stops the rival search and keeps choosing the nearest ("min") or farthest ("max") ally in
    /// range as the target; finishes at once while the search runs on.
    /// </summary>
    public class FindAllyByDistance : ICommand
    {
        private readonly FindAllyComponent _findAlly;
        private readonly FindEnemyComponent _findEnemy;

        public string Name => CommandNames.Scaner.FindAllyByDistance;
        public EParameterType ParameterType => EParameterType.MinMax;
        public bool IsDone => true;

        public FindAllyByDistance(FindAllyComponent findAlly, FindEnemyComponent findEnemy)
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
            _findEnemy.Stop();
            _findAlly.StartFindByDistance(findMax);
        }
    }
}
