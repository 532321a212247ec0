/*
 * Binds IDateTimeProvider to one shared DateTimeProvider instance in the container that runs this
 * Zenject installer.
 */
using Zenject;

namespace BRAMENEX.DateTimeService
{
    public sealed class DateTimeServiceInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.Bind<IDateTimeProvider>().To<DateTimeProvider>().AsSingle();
        }
    }
}
