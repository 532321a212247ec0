/*
 * Tracks achievements through the full static-data catalogue, the unlocked and locked ID lists and
 * an unlock event. It also keeps a flag, with request and acknowledge calls, for showing an
 * engagement notification.
 */
using System;
using System.Collections.Generic;
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Infrastructure.Services;

namespace LORNEREX.Runtime.Gameplay.Services
{
    public interface IAchievementService
    {
        event Action<AchievementBase> AchievementUnlocked;

        /// <summary>
        /// Keyed by AchievementId, the same type used in the unlocked and locked lists.
        /// </summary>
        IReadOnlyDictionary<AchievementId, AchievementStaticDataBase> AllAchievements { get; }

        IReadOnlyList<AchievementId> UnlockedAchievements { get; }
        IReadOnlyList<AchievementId> LockedAchievements { get; }

        bool ShouldShowEngagementNotification { get; }

        /// <summary>
        /// Add takes AchievementBase instances, one or a sequence, while Register and Unregister
        /// below take only an ID.
        /// </summary>
        void Add(AchievementBase achievement);
        void Add(IEnumerable<AchievementBase> achievements);
        void RegisterUnlockedAchievement(AchievementId name);
        void UnregisterUnlockedAchievement(AchievementId name);
        void EngagementNotificationShowed();
        void RequestEngagementNotificationShow();
        bool IsUnlocked(AchievementId id);
    }
}
