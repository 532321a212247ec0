/*
 * Wraps string PlayerPrefs access: Set saves after each write, and TryGet returns false for a
 * missing key or an empty value.
 */
using UnityEngine;

namespace LORNEREX.Runtime.Infrastructure.DataService
{
    public class PlayerPrefsStorage
    {
        public static void Set(string key, string value)
        {
            PlayerPrefs.SetString(key, value);
            PlayerPrefs.Save();
        }
        
        public static bool TryGet(string key, out string value)
        {
            value = PlayerPrefs.GetString(key);

            return !string.IsNullOrEmpty(value);
        }
    }
}
