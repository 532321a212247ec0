/*
 * Serves sprites by string key from one dictionary built in the constructor out of all injected
 * IconsList assets; a missing key gives null rather than throwing.
 */
using System.Collections.Generic;
using BRAMENEX.LogService;
using UnityEngine;

namespace BRAMENEX.IconsService
{
    public interface IIconsProvider
    {
        bool Has(string key);
        bool TryGet(string key, out Sprite value);
        Sprite Get(string key);
    }

    public sealed class IconsProvider : IIconsProvider
    {
        private readonly Dictionary<string, Sprite> _collection = new();

        public IconsProvider(List<IconsList> lists)
        {
            foreach (IconsList list in lists)
                foreach ((string key, Sprite value) in list.Icons)
                    _collection.Add(key, value);
        }

        public bool Has(string key) => _collection.ContainsKey(key);

        public bool TryGet(string key, out Sprite value)
        {
            // Checking first keeps a miss from reaching Get, which would log an error.
            if (Has(key))
            {
                value = Get(key);
                return true;
            }

            value = null;
            return false;
        }

        public Sprite Get(string key)
        {
            if (_collection.TryGetValue(key, out Sprite value)) 
                return value;
            LogService.LogService.Log<IconsProvider>($"Icon `{key}` not found", LogLevel.Error);
            return null;
        }
    }
}
