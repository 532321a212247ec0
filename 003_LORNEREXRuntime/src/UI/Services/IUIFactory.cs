/*
 * Builds the main UI, the gameplay HUD (optionally from an override prefab) and achievement
 * notifications, extending the generic IFactory bound to UIRegistry.
 */
using LORNEREX.Runtime.Gameplay.Services;
using LORNEREX.Runtime.Infrastructure.Services;
using LORNEREX.Runtime.UI.HUD;
using UnityEngine;

namespace LORNEREX.Runtime.UI.Services
{
    public interface IUIFactory : IFactory<UIRegistry>
    {
        MainUI CreateMainUI();
        GameplayHUD CreateGameplayHUD(GameObject hudPrefabOverride = null);
        AchievementNotification CreateAchievementNotification(AchievementBase achievement);
    }
}
