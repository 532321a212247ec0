/*
 * Asset type for bear-level achievements, created from the editor's Create menu; it adds no fields
 * to its base.
 */
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Infrastructure.Services;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Services.Achievements.Models
{
    [CreateAssetMenu(menuName = "Dev/Achievements/BearLevelAchievement",
        fileName = "BearLevelAchievement")]
    public sealed class BearLevelAchievementStaticData : GlobalAchievementStaticData
    {
    }
}
