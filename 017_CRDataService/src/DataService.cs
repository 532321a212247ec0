using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Zenject;

namespace CR.DataService
{
    /// <summary>
    /// Keeps the whole storage in memory and writes it, encoded and encrypted, to PlayerPrefs
    /// (saved on disk) with its IV beside it. The migrator's hooks run on every load.
    /// </summary>
    public sealed class DataService : IDataService
    {
        public const string StoragePrefsKey = "DataService";
        public const string IvPrefsKey = "DataService_IV";

        private readonly IDataEncoder _encoder;
        private readonly IEncryptionService _encryptionService;
        private readonly IDataMigrator _migrator;
        private Dictionary<string, object> _storage;

        public DataService(IDataEncoder encoder, IEncryptionService encryptionService,
            [InjectOptional] IDataMigrator migrator)
        {
            _encoder = encoder;
            _encryptionService = encryptionService;
            _migrator = migrator;
        }

        private Dictionary<string, object> Storage => _storage ??= Load();

        public bool TryGet<T>(string key, out T value) => TryGet(key, out value, default);

        public bool TryGet<T>(string key, out T value, T defaultValue)
        {
            if (!Storage.TryGetValue(key, out var stored))
            {
                value = defaultValue;
                return false;
            }

            if (stored is T typed)
            {
                value = typed;
                return true;
            }

            if (stored == null)
            {
                value = default;
                return true;
            }

            // Numbers come back as long and untyped collections as JSON tokens; they are converted
            // to the type asked for and kept so that later reads share the instance.
            var serializer = JsonSerializer.Create(JsonDataEncoder.Settings);
            value = JToken.FromObject(stored, serializer).ToObject<T>(serializer);
            Storage[key] = value;
            return true;
        }

        public void Set<T>(string key, T value) => Storage[key] = value;

        public void Save<T>(string key, T value)
        {
            Set(key, value);
            Save();
        }

        public void Save()
        {
            var (encrypted, iv) = _encryptionService.Encrypt(_encoder.Encode(Storage), null);
            PlayerPrefs.SetString(StoragePrefsKey, encrypted);
            PlayerPrefs.SetString(IvPrefsKey, iv);
            PlayerPrefs.Save();
        }

        private Dictionary<string, object> Load()
        {
            if (!PlayerPrefs.HasKey(StoragePrefsKey))
            {
                return new Dictionary<string, object>();
            }

            try
            {
                var encoded = _encryptionService.Decrypt(PlayerPrefs.GetString(StoragePrefsKey),
                    PlayerPrefs.GetString(IvPrefsKey));
                if (_migrator != null)
                {
                    encoded = _migrator.BeforeDecode(encoded);
                }

                var storage = _encoder.Decode(encoded);
                _migrator?.Migrate(storage);
                return storage;
            }
            catch (Exception exception)
            {
                // Unreadable saves (another key, damaged data) leave the game with empty storage;
                // they stay in PlayerPrefs until the next Save overwrites them.
                Debug.LogError($"Saves could not be read: {exception.Message}");
                return new Dictionary<string, object>();
            }
        }
    }
}
