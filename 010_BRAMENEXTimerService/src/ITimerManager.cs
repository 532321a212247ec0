/*
 * Schedules one-shot delayed callbacks and cancels them by returned handle or all together.
 */
using System;

namespace BRAMENEX.TimerService
{
    public interface ITimerManager
    {
        TimeHandler AddTimer(float time, Action action);

        void Remove(TimeHandler timeHandler);

        void ClearAll();
    }
}
