/*
 * Game condition that logs and raises Happened when the enemy spawner reports that all waves are
 * completed. It subscribes in its constructor, and CleanUp is needed to detach it from the
 * spawner.
 */
using System;
using LORNEREX.Runtime.Gameplay.Logic.Battle.GameCondition;
using LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle;
using BRAMENEX.LogService;

namespace LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle.GameCondition
{
    public class WavesCompletedCondition : ICondition
    {
        public event Action Happened;

        private readonly EnemySpawner _enemySpawner;

        public WavesCompletedCondition(EnemySpawner enemySpawner)
        {
            _enemySpawner = enemySpawner;
            _enemySpawner.OnWavesCompleted += OnWavesCompleted;
        }

        public void CleanUp()
        {
            _enemySpawner.OnWavesCompleted -= OnWavesCompleted;
        }

        private void OnWavesCompleted()
        {
            LogService.Log<BaseDestroyedCondition>("WavesCompletedCondition OnWavesCompleted",
                LogLevel.GameplayInfo);
            Happened?.Invoke();
        }
    }
}
