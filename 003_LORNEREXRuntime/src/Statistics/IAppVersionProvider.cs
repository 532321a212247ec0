/*
 * Exposes two version strings, InstallVersion and CurrentVersion, as read-only properties.
 */
namespace LORNEREX.Runtime.Statistics
{
    public interface IAppVersionProvider
    {
        string InstallVersion { get; }
        string CurrentVersion { get; }
    }
}
