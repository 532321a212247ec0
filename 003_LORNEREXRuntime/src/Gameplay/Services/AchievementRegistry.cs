using System.Collections.Generic;
using LORNEREX.Runtime.Infrastructure.Services;

namespace LORNEREX.Runtime.Gameplay.Services
{
    /// <summary>
    /// The achievements the achievement factory has built for the level, keyed by id.
    /// </summary>
    public class AchievementRegistry : IRegistry
    {
        private readonly Dictionary<AchievementId, AchievementBase> _achievements =
            new Dictionary<AchievementId, AchievementBase>();

        public IReadOnlyDictionary<AchievementId, AchievementBase> Achievements => _achievements;

        public void Register(AchievementBase achievement) => _achievements[achievement.BaseData.Id] = achievement;

        public void Clear() => _achievements.Clear();
    }
}
