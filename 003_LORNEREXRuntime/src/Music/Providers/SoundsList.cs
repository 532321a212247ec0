/*
 * Inspector-created asset holding an array of SoundsID to clip-settings pairs, exposed read-only;
 * SoundsProvider merges every given list into one lookup.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.Sounds;
using BRAMENEX.IconsService;
using UnityEngine;

namespace LORNEREX.Runtime.Music.Providers
{
    [CreateAssetMenu(fileName = "SoundsList", menuName = "Dev/Settings/SoundsList")]
    public class SoundsList : ScriptableObject
    {
        [SerializeField]
        private SerializableKeyValuePair<SoundsID, AudioClipContainer>[]  _sounds;

        public IReadOnlyList<SerializableKeyValuePair<SoundsID, AudioClipContainer>> Sounds => _sounds;
    }
}
