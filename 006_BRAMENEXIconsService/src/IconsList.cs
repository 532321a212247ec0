/*
 * Inspector-edited asset of string keys paired with sprites, exposed read-only so IconsProvider
 * can merge several lists into one lookup.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRAMENEX.IconsService
{
    [CreateAssetMenu(
        menuName = "Dev/Settings/IconsList",
        fileName = "IconsList")]
    public sealed class IconsList : ScriptableObject
    {
        [SerializeField] private SerializableKeyValuePair<string, Sprite>[] _icons;

        public IReadOnlyList<SerializableKeyValuePair<string, Sprite>> Icons => _icons;
    }
}
