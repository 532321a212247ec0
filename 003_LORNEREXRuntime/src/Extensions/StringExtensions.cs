using Newtonsoft.Json;

namespace LORNEREX.Runtime.Extensions
{
    public static class StringExtensions
    {
        public static bool IsNullOrEmpty(this string value) => string.IsNullOrEmpty(value);

        public static string RemoveNewLines(this string value) => value.Replace("\r", string.Empty).Replace("\n", string.Empty);

        /// <summary>
        /// Removes every occurrence of the given text.
        /// </summary>
        public static string Remove(this string value, string removed) => value.Replace(removed, string.Empty);

        public static T ToDeserialized<T>(this string json) => JsonConvert.DeserializeObject<T>(json);

        /// <summary>
        /// Whether the app with this package name is installed on the device.
        /// </summary>
        public static bool IsInstalled(this string packageName) => new GetAppInfo().CheckInstalledApp(packageName);
    }
}
