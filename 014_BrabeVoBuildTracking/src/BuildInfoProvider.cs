/*
 * On Start, loads a BuildInfo asset from Resources and combines it with the application's product
 * name, version and platform. It then raises two events: first the full display string, then a
 * short version string.
 */
using UnityEngine;
using UnityEngine.Events;

namespace BrabeVo.BuildTracking
{
    public class BuildInfoProvider : MonoBehaviour
    {
        public UnityEvent<string> OnApplicationVersionGot;
        public UnityEvent<string> OnBuildInfoGot;

        private const string BuildInfoPath = "BuildInfo";
        private const string InfoDisplayFormat = "{0} v{1} (build:{2}:{3}:{4}) {5}";

        private void Start()
        {
            var buildInfo = ReadTrackingPackageBuildInfo();

            var buildInfoString = GetFormattedInfo(buildInfo);
            OnBuildInfoGot.Invoke(buildInfoString);

            OnApplicationVersionGot.Invoke(GetApplicationVersion(buildInfo));
        }

        private static BuildInfo ReadTrackingPackageBuildInfo()
        {
            var info = Resources.Load<BuildInfo>(BuildInfoPath);
            // Falls back to a new instance when no asset is found, so the "N/A" defaults are shown
            // instead of a null reference.
            return info != null ? info : ScriptableObject.CreateInstance<BuildInfo>();
        }

        private static string GetFormattedInfo(BuildInfo info)
        {
            return string.Format(
                InfoDisplayFormat,
                Application.productName,
                Application.version,
                info.Index,
                info.Commit,
                info.Date,
                Application.platform);
        }

        private static string GetApplicationVersion(BuildInfo info)
        {
            // For example, with version 1.2 and Index 45 this yields "v1.2.45".
            return $"v{Application.version}.{info.Index}";
        }
    }
}
