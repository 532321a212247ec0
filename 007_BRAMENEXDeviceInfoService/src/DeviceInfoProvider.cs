/*
 * Supplies this device's identity: Initialize reuses a DeviceInfo saved under a fixed key, or
 * builds one from the platform's unique device identifier and saves it. Info stays null until
 * Initialize has run.
 */
using CR.DataService;
using UnityEngine.Device;
using Zenject;

namespace BRAMENEX.DeviceInfoService
{
    public sealed class DeviceInfoProvider : IDeviceInfoProvider, IInitializable
    {
        private const string DataDeviceInfoKey = "DeviceInfo";

        public DeviceInfoProvider(IDataService dataService)
        {
            _dataService = dataService;
        }

        public DeviceInfo Info { get; private set; }

        public void Initialize()
        {
            // A stored null counts as missing, so a new identity replaces it.
            if (_dataService.TryGet<DeviceInfo>(DataDeviceInfoKey, out var info) && info != null)
            {
                Info = info;
                return;
            }

            Info = CreateNewInfo();
            _dataService.Save(DataDeviceInfoKey, Info);
        }
        private static DeviceInfo CreateNewInfo()
        {
            DeviceInfo def = new DeviceInfo(SystemInfo.deviceUniqueIdentifier);
            return def;
        }

        private readonly IDataService _dataService;
    }
}
