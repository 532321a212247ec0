using System;
using LORNEREX.Runtime.Infrastructure.BackendServer;
using LORNEREX.Runtime.Infrastructure.Services;
using CR.DataService;
using BRAMENEX.LogService;
using Zenject;

namespace LORNEREX.Runtime.Statistics
{
    public sealed class AppVersionProvider : IInitializable, IAppVersionProvider
    {
        private readonly IStaticDataService _staticDataService;
        private readonly IDataService _dataService;

        public string InstallVersion { get; private set; }
        public string CurrentVersion { get; private set; }

        private const string DataKey = "InstallVersion";

        public AppVersionProvider(IStaticDataService staticDataService, IDataService dataService)
        {
            _staticDataService = staticDataService;
            _dataService = dataService;
        }

        public void Initialize()
        {
            string version = UnityWebRequestHelper.ClientVersionValue;
            if (string.IsNullOrEmpty(version))
            {
                BuildInfo buildConfig = _staticDataService.GetBuildConfig();
                // Uses BuildInfo's conversion to bool as the presence check before reading
                // Version.
                version = buildConfig ? buildConfig.Version : "0.0.0.0";
            }

            CurrentVersion = version;
            
            // The install version is written only when the key is missing, so after an update from
            // 1.0 to 1.2 InstallVersion stays 1.0 and CurrentVersion becomes 1.2.
            if (_dataService.TryGet(DataKey, out string installVersion))
            {
                InstallVersion = installVersion;
                return;
            }

            InstallVersion = CurrentVersion;
            _dataService.Save(DataKey, InstallVersion);
        }
    }
}
