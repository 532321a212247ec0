/*
 * Creates global achievements by ID and exposes its achievement registry.
 */
using LORNEREX.Runtime.Infrastructure.Services;

namespace LORNEREX.Runtime.Gameplay.Services
{
    public interface IAchievementFactory: IFactory<AchievementRegistry>
    {
        AchievementBase CreateGlobal(AchievementId name);
    }
}
