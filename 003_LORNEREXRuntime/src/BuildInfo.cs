/*
 * ScriptableObject asset from the Dev/Build menu storing version and build-number strings.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "BuildConfig", menuName = "Dev/Build/BuildConfig")]
public class BuildInfo : ScriptableObject
{
    public string Version;
    public string BuildNumber;
}
