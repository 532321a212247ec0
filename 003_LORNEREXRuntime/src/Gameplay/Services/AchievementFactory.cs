using System;
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Gameplay.Services.Achievements;
using LORNEREX.Runtime.Gameplay.Services.Achievements.Models;
using LORNEREX.Runtime.Infrastructure.Services;
using Zenject;

namespace LORNEREX.Runtime.Gameplay.Services
{
    /// <summary>
    /// Builds the achievement that matches an id's static data type through the scene container,
    /// gives it its data and starts it listening; Dispose stops them all with the level.
    /// </summary>
    public class AchievementFactory : FactoryBase<AchievementRegistry>, IAchievementFactory, IDisposable
    {
        private readonly DiContainer _container;
        private readonly IStaticDataService _staticDataService;

        public AchievementFactory(DiContainer container, IStaticDataService staticDataService)
        {
            _container = container;
            _staticDataService = staticDataService;
        }

        /// <summary>
        /// Returns null for an id without static data or with a data type no achievement uses.
        /// </summary>
        public AchievementBase CreateGlobal(AchievementId name)
        {
            if (_staticDataService.Achievements.TryGetValue(name, out AchievementStaticDataBase data) == false)
                return null;

            AchievementBase achievement = data switch
            {
                BearLevelAchievementStaticData _ => _container.Resolve<BearLevelAchievement>(),
                WaveAchievementStaticData _ => _container.Resolve<WaveAchievement>(),
                EditorProgrammerAchievementStaticData _ => _container.Resolve<ProgrammerAchievement>(),
                _ => null
            };

            if (achievement == null)
                return null;

            achievement.InjectData(data);
            achievement.Subscribe();
            Registry.Register(achievement);
            return achievement;
        }

        public void Dispose()
        {
            foreach (AchievementBase achievement in Registry.Achievements.Values)
                achievement.Unsubscribe();

            Registry.Clear();
        }
    }
}
