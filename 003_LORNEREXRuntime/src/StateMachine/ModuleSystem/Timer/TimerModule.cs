/*
 * Timer module that each frame advances its TimeVariable, emits periodic tick events and then runs
 * its commands; its only variable is "Timer.Value", the elapsed time.
 */
using LORNEREX.Runtime.StateMachine.EventBus;

namespace LORNEREX.Runtime.StateMachine.ModuleSystem.Timer
{
    public class TimerModule : Module, IVariableStorage
    {
        private readonly TimeVariable _timeVariable;
        private readonly LocalEventBus _eventBus;
        private readonly float interval = 0.2f;
        private float timerAuto;
        private int count = 1;
        
        public TimerModule(string name, TimeVariable timeVariable, ICommand[] commands, LocalEventBus eventBus):
            base(name, commands)
        {
            _timeVariable = timeVariable;
            _eventBus = eventBus;
        }

        public override void OnUpdate(float deltaTime)
        {
            _timeVariable.OnUpdate(deltaTime);
            
            // At most one "Timer.Tick" per call, fired when the accumulator exceeds 0.2, with the
            // remainder carried over: a 0.5 frame gives one tick and leaves 0.3. Because count
            // starts at 1, "Timer.Tick1S" comes on the fourth tick, then every fifth.
            timerAuto += deltaTime;
            if (timerAuto > interval)
            {
                timerAuto -= interval;
                _eventBus.InvokeEvent("Timer.Tick");

                count++;
                if (count % 5 == 0)
                {
                    _eventBus.InvokeEvent("Timer.Tick1S");
                }
            }
            
            base.OnUpdate(deltaTime);
        }

        public bool TryGetValue(string key, out float value)
        {
            value = float.NaN;
            
            if (key == "Timer.Value")
            {
                value = _timeVariable.Time;
                return true;
            }

            return false;
        }

        public override void Stop()
        {
            base.Stop();
            _timeVariable.Stop();
        }
    }
}
