/*
 * Game condition that raises Happened when a timer expires. The timer is added to the manager in
 * the constructor rather than through a separate start call, and CleanUp removes it so it no
 * longer fires.
 */
using System;
using LORNEREX.Runtime.Gameplay.Logic.Battle.GameCondition;
using BRAMENEX.TimerService;

namespace LORNEREX.Runtime.Gameplay.Logic.TowerDefence.Battle.GameCondition
{
    public class TimeOutCondition : ICondition
    {
        private readonly TimeHandler _handler;
        private readonly ITimerManager _timerManager;

        public event Action Happened;

        public TimeOutCondition(ITimerManager timerManager, float timeOut)
        {
            _timerManager = timerManager;
            _handler = _timerManager.AddTimer(timeOut, OnTimeOut);
        }

        public void CleanUp()
        {
            _timerManager.Remove(_handler);
        }

        private void OnTimeOut()
        {
            Happened?.Invoke();
        }
    }
}
