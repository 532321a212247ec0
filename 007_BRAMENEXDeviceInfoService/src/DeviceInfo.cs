/*
 * Serializable holder of one device identifier, fixed once the constructor sets it.
 */
using System;

namespace BRAMENEX.DeviceInfoService
{
    [Serializable]
    public sealed class DeviceInfo
    {
        public DeviceInfo(string id)
        {
            Id = id;
        }

        public readonly string Id;
    }
}
