/*
 * Drives the shared time updater from Zenject's fixed tick, passing Time.fixedDeltaTime each call.
 * Timers therefore count down in fixed-step seconds rather than frame time.
 */
using Zenject;
using UnityEngine;

namespace BRAMENEX.TimerService
{
    public sealed class TimerUpdateController : IFixedTickable
    {
        private readonly ITimeUpdater _timeUpdater;

        public TimerUpdateController(ITimeUpdater timeUpdater)
        {
            _timeUpdater = timeUpdater;
        }

        public void FixedTick()
        {
            _timeUpdater.Update(Time.fixedDeltaTime);
        }
    }
}
