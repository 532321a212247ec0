/*
 * Loads the bootstrap configuration from a file in the config asset directory the first time the
 * class is used, and exposes the bootstrap mode it holds as Type.
 */
using System.IO;
using LORNEREX.Runtime.Data.Wrappers;
using LORNEREX.Runtime.Extensions;
using LORNEREX.Runtime.Infrastructure.AssetManagement;
using UnityEngine;

namespace LORNEREX.Runtime.Infrastructure
{
    public static class BootstrapMode
    {
        public static BootstrapType Type => _config.BootstrapMode;
        
        private static BootstrapConfigWrapper _config;

        private static readonly string[] _configParams;
        
        private static bool TypeWasChanged = false;

        /// <summary>
        /// Static constructor: the file is read once per app domain. If reading or deserializing
        /// throws, the class cannot be used afterwards, because every later access raises
        /// TypeInitializationException.
        /// </summary>
        static BootstrapMode()
        {
            LoadConfig();
        }

        public static void SetType(BootstrapType type)
        {
        }

        private static void LoadConfig()
        {
            _config = File.ReadAllText(GetConfigPath()).ToDeserialized<BootstrapConfigWrapper>();
        }

        private static string GetConfigPath()
        {
            return Path.Combine(AssetDirectory.Config.Root, AssetName.Config.Bootstrap);
        }
    }
}
