/*
 * One-shot timer shared by the timer commands and TimerModule: Start sets a duration and zeroes
 * Time, then OnUpdate adds deltaTime until Time reaches it, pins Time there, goes inactive and
 * raises "Timer.Elapsed" once.
 */
using LORNEREX.Runtime.StateMachine.EventBus;
using UnityEngine;

namespace LORNEREX.Runtime.StateMachine.ModuleSystem.Timer
{
    public class TimeVariable
    {
        public float Time { get; private set; }
        
        private float _finishTime;
        private readonly LocalEventBus _eventBus;
        private bool _isActive = false;

        public TimeVariable(LocalEventBus eventBus)
        {
            _eventBus = eventBus;
        }

        public void OnUpdate(float deltaTime)
        {
            if (_isActive == false)
            {
                return;
            }
            
            if (Time < _finishTime)
            {
                Time += deltaTime;
            }
            
            if (Time >= _finishTime)
            {
                Time = _finishTime;
                _isActive = false;
                _eventBus.InvokeEvent("Timer.Elapsed");
            }
        }

        public void Start(float time)
        {
            Time = 0;
            // Durations below 0.2 are raised to 0.2, so Start(0) elapses only after 0.2 has
            // accumulated.
            _finishTime = Mathf.Clamp(time, 0.2f, float.MaxValue);
            _isActive = true;
        }

        public void Stop()
        {
            _isActive = false;
        }

        public void Reset()
        {
            // Reset reuses the last duration; before any Start that duration is 0, so the next
            // update raises Elapsed at once.
            Time = 0;
            _isActive = true;
        }
    }
}
