/*
 * Asset type created from the Create menu that adds no fields to APAchievementStaticData.
 */
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Infrastructure.Services;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Services.Achievements.Models
{
    [CreateAssetMenu(menuName = "Dev/Achievements/EditorProgrammerAchievement",
        fileName = "EditorProgrammerAchievement")]
    public sealed class EditorProgrammerAchievementStaticData : APAchievementStaticData
    {
    }
}
