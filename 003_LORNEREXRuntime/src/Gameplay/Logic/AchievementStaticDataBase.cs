/*
 * Abstract base for achievement assets, with an ID, an optional target bear, an icon, a progress
 * goal, a rarity flag and a reward. Each subclass fixes Type to one AchievementType.
 */
using LORNEREX.Runtime.Gameplay.Data;
using LORNEREX.Runtime.Gameplay.Services;
using UnityEngine;

namespace LORNEREX.Runtime.Gameplay.Logic
{
    public abstract class AchievementStaticDataBase : ScriptableObject
    {
        [field: SerializeField]
        public AchievementId Id { get; private set; }

        /// <summary>
        /// Each concrete subclass returns a constant here instead of storing the type in the asset.
        /// </summary>
        public abstract AchievementType Type { get; }

        /// <summary>
        /// BearID.None means no specific bear; HasTargetBear compares against exactly this value.
        /// </summary>
        [field: SerializeField, Tooltip("Если указано - работает только для конкретного медведя. Если нет - для всех")]
        public BearID TargetBear { get; protected set; }

        [field: SerializeField]
        public Sprite Icon { get; protected set; }

        /// <summary>
        /// The progress count that completes the achievement.
        /// </summary>
        [field: SerializeField]
        public int TargetProgress { get; protected set; }

        [field: SerializeField]
        public bool IsRare { get; protected set; }

        [field: SerializeField, Tooltip(
             "Выдется на медведя по след. правилам:\n" +
             "    - Если выставлен флаг ForAllBears награда выдается всем\n" +
             "    - Иначе, если выставлен TargetBear награда выдается на него\n" +
             "    - Иначе, если ачивка получена в бою, то на медведя с которым юзер пошел в бой\n" +
             "    - В остальных случаях, награда выдается на профильного медведя")]
        public AchievementRewardModel Reward { get; protected set; }
    }
}
