/*
 * Maps a language key to that language's behaviour asset; DefaultBehavioursDatabase indexes it
 * with the translator's active language.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

namespace LORNEREX.Runtime.StateMachine
{
    [CreateAssetMenu(menuName = "Dev/StaticData/DefaultBehavioursDatabaseCollection", fileName = "DefaultBehavioursDatabaseCollection")]
    public class DefaultBehavioursDatabaseCollection : SerializedScriptableObject
    {
        [SerializeField] private Dictionary<string, DefaultBehavioursDatabaseAsset> _assetByLanguage;
        public IReadOnlyDictionary<string, DefaultBehavioursDatabaseAsset> AssetsByLanguage => _assetByLanguage;
    }
}
