/*
 * An achievement asset whose Type is always Global; all of its data comes from
 * AchievementStaticDataBase.
 */
using LORNEREX.Runtime.Gameplay.Services;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic
{
    [CreateAssetMenu(menuName = "Dev/Achievements/GlobalAchievement", fileName = "GlobalAchievement_NAME")]
    public class GlobalAchievementStaticData : AchievementStaticDataBase
    {
        public override AchievementType Type => AchievementType.Global;
    }
}
