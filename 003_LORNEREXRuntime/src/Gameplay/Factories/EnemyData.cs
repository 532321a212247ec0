using System.Collections.Generic;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Factories
{
    /// <summary>
    /// Every enemy the level can spawn, one entry per EnemyName.
    /// </summary>
    [CreateAssetMenu(menuName = "Dev/StaticData/EnemyData", fileName = "EnemyData")]
    public class EnemyData : ScriptableObject
    {
        public List<EnemyConfigPair> EnemyPrefabPairs = new List<EnemyConfigPair>();
    }
}
