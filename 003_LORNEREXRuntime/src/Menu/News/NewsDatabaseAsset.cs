/*
 * ScriptableObject, created from the Dev/Databases/NewsDatabase menu, that holds
 * inspector-authored news entries and exposes them read-only.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LORNEREX.Runtime.Menu.News
{
    [CreateAssetMenu(menuName = "Dev/Databases/NewsDatabase", fileName = "NewsDatabase")]
    public sealed class NewsDatabaseAsset : ScriptableObject
    {
        [SerializeField] private NewsModel[] _models;
        
        public IReadOnlyList<NewsModel> Models => _models;
    }
}
