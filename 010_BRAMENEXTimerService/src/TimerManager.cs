/*
 * Keeps pending one-shot timers keyed by handle and counts each down by the delta given to Update.
 * A timer fires once and is discarded when its remaining time reaches zero. Expiry runs in two
 * passes because Update walks the same dictionary that AddTimer and Remove change.
 */
using System;
using System.Collections.Generic;

namespace BRAMENEX.TimerService
{
    public class TimerManager : ITimeUpdater, ITimerManager
    {
        private readonly Dictionary<TimeHandler, Timer> _timers = new Dictionary<TimeHandler, Timer>();

        public TimeHandler AddTimer(float time, Action action)
        {
            var timer = new Timer(time, action);
            var timeHandler = new TimeHandler();
            // Each call makes a new handle, so equal delays or actions never collide.
            _timers.Add(timeHandler, timer);
            return timeHandler;
        }

        public void Remove(TimeHandler timeHandler)
        {
            // Unknown or already-fired handles are ignored.
            if (_timers.ContainsKey(timeHandler))
            {
                _timers.Remove(timeHandler);
            }
        }

        public void Update(float deltaTime)
        {       
            // Expired handles are gathered first because removing entries while enumerating the
            // dictionary would throw.
            var endTimers = new List<TimeHandler>();

            foreach (var timer in _timers)
            {
                timer.Value.Time -= deltaTime;
                // A delay of zero or less fires on the first Update; for example, 1.0 with 0.02
                // steps expires after about 50 ticks.
                if (timer.Value.Time <= 0)
                {
                    endTimers.Add(timer.Key);
                }
            }

            foreach (var endTimer in endTimers)
            {
                // An earlier callback in this loop may have removed this timer or cleared all
                // timers.
                if (!_timers.TryGetValue(endTimer, out var tempTimer))
                {
                    continue;
                }
                // The timer is removed before invoking, so it cannot fire again and a Remove
                // inside its own callback does nothing.
                _timers.Remove(endTimer);
                tempTimer.Action?.Invoke();
            }
        }

        public void ClearAll()
        {
            _timers.Clear();
        }
    }
}
