/*
 * Asset data for wave achievements: the level index and wave number that count. Both are set in
 * the inspector through serialized backing fields.
 */
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Infrastructure.Services;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Services.Achievements.Models
{
    [CreateAssetMenu(menuName = "Dev/Achievements/WaveAchievement", fileName = "WaveAchievement")]
    public sealed class WaveAchievementStaticData : APAchievementStaticData
    {
        [field: SerializeField]
        public int TargetLevelNumber { get; private set; }
        [field: SerializeField]
        public int TargetWave { get; private set; }
    }
}
