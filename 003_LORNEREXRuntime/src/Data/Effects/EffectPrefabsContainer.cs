/*
 * Asset that lists effect prefab containers, created from the Dev static data menu.
 */
using UnityEngine;

namespace LORNEREX.Runtime.Data.Effects
{
    [CreateAssetMenu(
        fileName = "EffectPrefabsContainer",
        menuName = "Dev/StaticData/Effects/Create Effect Prefabs Container",
        order = 0)]
    public class EffectPrefabsContainer : ScriptableObject
    {
        public EffectPrefabContainer[] Containers;
    }
}
