/*
 * Creates SoundElements by instantiating the prefab under the SoundsContainer transform, which
 * marks itself to persist across scene loads; every call yields a new instance.
 */
using LORNEREX.Runtime.Music.Elements;
using UnityEngine;

namespace LORNEREX.Runtime.Music.Services
{
    public class SoundElementFactory
    {
        private readonly Transform _spawnParent;
        private readonly SoundElement _prefab;

        public SoundElementFactory(SoundsContainer spawnParent, SoundElement prefab)
        {
            _prefab = prefab;
            _spawnParent = spawnParent.transform;
        }

        public SoundElement Create()
        {
            return Object.Instantiate(_prefab, _spawnParent);
        }
    }
}
