/*
 * Pairs a callback with its remaining delay, which the manager decrements every tick.
 */
using System;

namespace BRAMENEX.TimerService
{
    public class Timer
    {
        public readonly Action Action;
        public float Time;
        public Timer(float time, Action action)
        {
            Action = action;
            Time = time;
        }
    }
}
