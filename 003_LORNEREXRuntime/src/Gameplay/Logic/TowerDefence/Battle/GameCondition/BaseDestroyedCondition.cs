/*
 * Game condition that raises Happened when the player base reports it was destroyed. It subscribes
 * in its constructor, and CleanUp is what removes its handler from the base's event.
 */
using System;
using LORNEREX.Runtime.Gameplay.Logic.Battle.GameCondition;
using BRAMENEX.LogService;

namespace LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle.GameCondition
{
    public class BaseDestroyedCondition : ICondition
    {
        private readonly PlayerBase _playerBase;

        public event Action Happened;

        public BaseDestroyedCondition(PlayerBase playerBase)
        {
            _playerBase = playerBase;
            _playerBase.OnBaseDestroyed += OnBaseDestroyed;
        }

        public void CleanUp()
        {
            _playerBase.OnBaseDestroyed -= OnBaseDestroyed;
        }

        private void OnBaseDestroyed()
        {
            LogService.Log<BaseDestroyedCondition>(
                "BaseDestroyedCondition OnBaseDestroyed", LogLevel.GameplayInfo);
            Happened?.Invoke();
        }
    }
}
