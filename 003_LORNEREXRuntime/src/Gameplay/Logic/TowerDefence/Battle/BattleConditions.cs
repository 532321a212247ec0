using System;
using System.Collections.Generic;
using LORNEREX.Runtime.Gameplay.Logic.Battle.GameCondition;

namespace LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle
{
    /// <summary>
    /// Watches the win and lose conditions of a battle and reports which side a met condition
    /// favours; CleanUp releases every condition.
    /// </summary>
    public class BattleConditions
    {
        /// <summary>
        /// The argument is true when a win condition happened, false for a lose condition.
        /// </summary>
        public event Action<bool> ConditionCompleted;

        private readonly List<ICondition> _winConditions;
        private readonly List<ICondition> _loseConditions;

        public BattleConditions(List<ICondition> winConditions, List<ICondition> loseConditions)
        {
            _winConditions = winConditions;
            _loseConditions = loseConditions;

            foreach (ICondition condition in _winConditions)
                condition.Happened += OnWin;

            foreach (ICondition condition in _loseConditions)
                condition.Happened += OnLose;
        }

        public void CleanUp()
        {
            foreach (ICondition condition in _winConditions)
            {
                condition.Happened -= OnWin;
                condition.CleanUp();
            }

            foreach (ICondition condition in _loseConditions)
            {
                condition.Happened -= OnLose;
                condition.CleanUp();
            }
        }

        private void OnWin() => ConditionCompleted?.Invoke(true);

        private void OnLose() => ConditionCompleted?.Invoke(false);
    }
}
