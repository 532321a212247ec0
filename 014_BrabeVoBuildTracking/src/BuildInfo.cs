/*
 * Holds a build's index, commit and date, each defaulting to "N/A".
 */
using UnityEngine;

namespace BrabeVo.BuildTracking
{
    public class BuildInfo : ScriptableObject
    {
        public string Index = "N/A";
        public string Commit = "N/A";
        public string Date = "N/A";
    }
}
