/*
 * Gives Unity code on Android a key-value store shared across a set of app packages. Initialize
 * reads the current activity's package name and content resolver through the Java bridge. It wraps
 * the current package in _selfStorage and each other given package in a Storage, kept in a
 * dictionary keyed by package name. Get and Has ask the current package first and then the others,
 * while Set writes only to the current package. Every call needs Initialize to have finished on
 * Android first; otherwise it logs an error and returns an empty string, false or nothing.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Application = UnityEngine.Device.Application;

namespace CommonStorage
{
    public static class CommonStorageController
    {
        // Кэширует хранидища.
        private static readonly Dictionary<string, Storage> Storages = new Dictionary<string, Storage>();

        // Текущее приложение.
        private static Storage _selfStorage;

        public static bool IsInitialized { get; private set; }

        // Инициализация контроллера менеджера хранилища.
        // packageNames - список имён пакетов, кроме текущего.
        public static void Initialize(IEnumerable<string> packageNames)
        {
            // Returning here leaves IsInitialized false, so later Get, Has and Set calls only log
            // errors.
            if (Application.platform != RuntimePlatform.Android)
            {
                return;
            }

            var activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
            // package name
            var currentPackageName = activity.Call<AndroidJavaObject>("getApplicationContext").Call<string>("getPackageName");
            // The one content resolver is shared by every Storage created below.
            var contentResolver = activity.Call<AndroidJavaObject>("getContentResolver");

            _selfStorage = new Storage(currentPackageName, contentResolver);

            foreach (var packageName in packageNames)
            {
                // The own package is skipped because it is already held in _selfStorage and would
                // otherwise be queried twice.
                if (packageName == currentPackageName)
                {
                    continue;
                }

                var storage = new Storage(packageName, contentResolver);

                // Indexer assignment lets a repeated package name replace the earlier entry
                // instead of throwing.
                Storages[packageName] = storage;
            }

            IsInitialized = true;
        }

        // Выдает данные по ключу.
        // key - ключ.
        public static string Get(string key)
        {
            if (!IsInitialized)
            {
                Debug.LogError("Can't get data from common storage. Storage isn't initialized!");
                return string.Empty;
            }

            if (string.IsNullOrEmpty(key))
            {
                Debug.LogError("Key can't be null or empty!");
                return string.Empty;
            }

            // The own storage wins: if this app and another package both hold the key, this app's
            // value is returned.
            if (_selfStorage.Has(key))
            {
                return _selfStorage.Get(key);
            }

            // Dictionary order is not guaranteed, so when several other packages hold the key,
            // which one answers is unspecified.
            foreach (var storage in Storages.Values)
            {
                if (storage.Has(key))
                {
                    return storage.Get(key);
                }
            }

            // A key found nowhere gives an empty string, the same result as the error cases above.
            return string.Empty;
        }

        // Проверяет, есть ли значение по ключу.
        // key - ключ.
        public static bool Has(string key)
        {
            if (!IsInitialized)
            {
                Debug.LogError("Can't get data from common storage. Storage isn't initialized!");
                return false;
            }

            if (string.IsNullOrEmpty(key))
            {
                Debug.LogError("Key can't be null or empty!");
                return false;
            }

            if (_selfStorage.Has(key))
            {
                return true;
            }
            return Storages.Values.Any(storage => storage.Has(key));
        }

        // Устанавливает пару ключ-значение в хранилище.

        public static void Set(string key, string value)
        {
            if (!IsInitialized)
            {
                Debug.LogError("Can't set data in common storage. Storage isn't initialized!");
                return;
            }

            if (Application.platform != RuntimePlatform.Android)
            {
                return;
            }

            // Empty values are refused, so a stored empty value is never written through this
            // method.
            if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(value))
            {
                Debug.LogError("Key and value should be not null! Key: " + key + "; Value: " + value);
                return;
            }

            // Only the current package is written; the other packages are read here but never
            // changed.
            _selfStorage.Set(key, value);
        }
    }
}
