/*
 * An achievement asset whose Type is always ApiaryProtection; all of its data comes from
 * AchievementStaticDataBase.
 */
using LORNEREX.Runtime.Gameplay.Services;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic
{
    [CreateAssetMenu(menuName = "Dev/Achievements/APAchievement", fileName = "APAchievement_NAME")]
    public class APAchievementStaticData : AchievementStaticDataBase
    {
        public override AchievementType Type => AchievementType.ApiaryProtection;
    }
}
