/*
 * Defines a serializable reward description for achievements, in which each Has* flag turns on its
 * paired value (Exp, Passive, Active or Tool). Static extension helpers test whether an
 * achievement targets a bear and whether a reward grants anything. HasAnyReward combines the
 * experience, tool and ability flags, and HasAbilityReward covers both the active and the passive
 * flag.
 */
using System;
using LORNEREX.Runtime.Data.UnitModule;
using LORNEREX.Runtime.Gameplay.Data;
using LORNEREX.Runtime.Gameplay.Services;
using LORNEREX.Runtime.Infrastructure.AssetManagement;
using LORNEREX.Runtime.Infrastructure.DataService;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic
{
    [Serializable]
    public sealed class AchievementRewardModel
    {
        /// <summary>
        /// The tooltip on AchievementStaticDataBase.Reward ranks this flag first when it picks
        /// which bear receives the reward.
        /// </summary>
        [field: SerializeField]
        public bool ForAllBears { get; set; }

        [field: SerializeField]
        public bool HasExpReward { get; set; }

        [field: SerializeField]
        public int Exp { get; set; }
        
        [field: SerializeField]
        public bool HasPassiveReward { get; set; }

        [field: SerializeField]
        public PassiveAbilityID Passive { get; set; }
        
        
        [field: SerializeField]
        public bool HasActiveReward { get; set; }

        [field: SerializeField]
        public ActiveAbilityID Active { get; set; }
        
        [field: SerializeField]
        public bool HasToolReward { get; set; }

        [field: SerializeField]
        public ToolID Tool { get; set; }
    }

    /// <summary>
    /// These helpers read only the flags and TargetBear. A value such as Exp or Tool is ignored
    /// unless its flag is set.
    /// </summary>
    public static class AchievementStaticDataExtensions
    {
        /// <summary> Check that some bear is reward target </summary>
        public static bool HasTargetBear(this AchievementStaticDataBase data) =>
            data.TargetBear != BearID.None;

        /// <summary> Check that reward exist or not </summary>
        public static bool HasAnyReward(this AchievementRewardModel reward) =>
            reward.HasExpReward || reward.HasAbilityReward() || reward.HasToolReward;

        /// <summary> Check that Active or Passive reward exist </summary>
        public static bool HasAbilityReward(this AchievementRewardModel reward) =>
            reward.HasActiveReward || reward.HasPassiveReward;
    }
}
