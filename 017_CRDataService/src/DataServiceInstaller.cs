using Zenject;

namespace CR.DataService
{
    /// <summary>
    /// Binds the save storage; EncryptionSettings and an optional IDataMigrator come from the game's
    /// installers.
    /// </summary>
    public sealed class DataServiceInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.Bind<IEncryptionService>().To<AesEncryptionService>().AsSingle();
            Container.Bind<IDataEncoder>().To<JsonDataEncoder>().AsSingle();
            Container.Bind<IDataService>().To<DataService>().AsSingle();
        }
    }
}
