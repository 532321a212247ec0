/*
 * Holder bundling an activity file, an artifact path and parsed JSON content, each assigned once
 * in the constructor and never reassigned.
 */
using System.IO;
using Newtonsoft.Json.Linq;

namespace LORNEREX.Runtime.Infrastructure.BackendServer
{
    public class ActivityRequestData
    {
        public readonly FileInfo ActivityFile;
        public readonly string ArtifactPath;
        /// <summary>
        /// Readonly fixes only the reference; the JObject's contents stay mutable.
        /// </summary>
        public readonly JObject Content;

        public ActivityRequestData(FileInfo activityFile, string artifactPath, JObject content)
        {
            ActivityFile = activityFile;
            ArtifactPath = artifactPath;
            Content = content;
        }
    }
}
