/*
 * Merges all given SoundsList assets into one dictionary keyed by SoundsID. Get logs an error and
 * returns null for an unknown ID. TryGet checks first, so a miss through it stays silent and
 * yields null with false.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.Sounds;
using BRAMENEX.LogService;

namespace LORNEREX.Runtime.Music.Providers
{
    public sealed class SoundsProvider : ISoundsProvider
    {
        private readonly Dictionary<SoundsID, AudioClipContainer> _soundsCollection = new();

        
        public SoundsProvider(List<SoundsList> lists)
        {
            foreach (var list in lists)
            {
                foreach (var (key, value) in list.Sounds)
                {
                    // Dictionary.Add throws on a repeated ID, whether within one list or across
                    // lists, so construction fails on duplicates.
                    _soundsCollection.Add(key, value);
                }
            }
        }

        public bool Has(SoundsID key)
        {
            return _soundsCollection.ContainsKey(key);
        }

        public bool TryGet(SoundsID key, out AudioClipContainer value)
        {
            if (Has(key))
            {
                value = Get(key);
                return true;
            }

            value = default;
            return false;
        }

        public AudioClipContainer Get(SoundsID key)
        {
            if (_soundsCollection.TryGetValue(key, out var clip))
            {
                return clip;
            }
            
            LogService.Log<SoundsProvider>($"AudioClip `{key}` not found", LogLevel.Error);
            return null;
        }
    }
}
