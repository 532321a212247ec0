/*
 * Asset mapping each speed type to a float value, exposed to callers as a read-only list of pairs
 * in the order set in the inspector.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.Gameplay.Services.BattleSpeed;
using BRAMENEX.IconsService;
using UnityEngine;

namespace LORNEREX.Runtime.Data.GameSpeed
{
    [CreateAssetMenu(
        fileName = "GameSpeedSettings",
        menuName = "Dev/StaticData/GameSpeed/Create Game Speed Settings",
        order = 0)]
    public class GameSpeedSettings : ScriptableObject
    {
        [SerializeField] private SerializableKeyValuePair<SpeedType, float>[] _speeds;
        
        public IReadOnlyList<SerializableKeyValuePair<SpeedType, float>> Speeds => _speeds;
    }
}
