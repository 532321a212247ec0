// Stand-in for I2 Localization (I2.Loc): PersistentStorage settings, kept in PlayerPrefs. Not the real library.
using UnityEngine;

namespace I2.Loc
{
    public static class PersistentStorage
    {
        public static string GetSetting_String(string key, string defaultValue)
        {
            return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetString(key, defaultValue) : defaultValue;
        }

        public static void SetSetting_String(string key, string value)
        {
            PlayerPrefs.SetString(key, value);
        }

        public static void DeleteSetting(string key)
        {
            PlayerPrefs.DeleteKey(key);
        }
    }
}
