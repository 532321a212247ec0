/*
 * Registers the timer service so one TimerManager serves both ITimerManager and ITimeUpdater. The
 * ticked instance is therefore the one that receives new timers.
 */
using Zenject;

namespace BRAMENEX.TimerService
{
    public sealed class TimerServiceInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            // NonLazy builds the controller at startup, so it is ticked without being injected
            // anywhere.
            Container.Bind<IFixedTickable>().To<TimerUpdateController>().AsSingle().NonLazy();
            Container.Bind(typeof(ITimerManager), typeof(ITimeUpdater)).To<TimerManager>().AsSingle();
        }
    }
}
