/*
 * Serializable container for application ids and a list of package names, filled from the
 * inspector wherever it is embedded.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LORNEREX.Runtime.Data
{
    [System.Serializable]
    public sealed class ApplicationData
    {
        [field: SerializeField] public string TestApplicationId { get; set; }
        [field: SerializeField] public string ReleaseApplicationId { get; set; }
        [field: SerializeField] public string LauncherPackageName { get; set; }
        [SerializeField] private List<string> _velrevanAppsPackageNames;
        
        /// <summary>
        /// Editor and development builds get the test id; other builds get the release id.
        /// </summary>
        public string ApplicationId => UnityEngine.Debug.isDebugBuild ? TestApplicationId : ReleaseApplicationId;
        public IReadOnlyList<string> VelrevanAppsPackageNames => _velrevanAppsPackageNames;
    }
}
