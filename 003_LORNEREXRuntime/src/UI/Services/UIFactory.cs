using LORNEREX.Runtime.Gameplay.Services;
using LORNEREX.Runtime.Infrastructure.AssetManagement;
using LORNEREX.Runtime.Infrastructure.Services;
using LORNEREX.Runtime.UI.HUD;
using BRAMENEX.AssetManagementService;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.UI.Services
{
    /// <summary>
    /// Builds the scene's UI from the prefabs in Resources and keeps what it built in its registry.
    /// Instances come from the scene container, so their components get the scene's bindings.
    /// </summary>
    public sealed class UIFactory : FactoryBase<UIRegistry>, IUIFactory
    {
        private const string MainUIName = "MainUI";
        private const string GameplayHUDName = "GameplayHUD";
        private const string AchievementNotificationName = "AchievementNotification";

        private readonly IAssetProvider _assetProvider;
        private readonly DiContainer _container;

        public UIFactory(IAssetProvider assetProvider, DiContainer container)
        {
            _assetProvider = assetProvider;
            _container = container;
        }

        public MainUI CreateMainUI()
        {
            GameObject prefab = _assetProvider.LoadResource(MainUIName, AssetDirectory.UI.UI);
            Registry.MainUI = _container.InstantiatePrefabForComponent<MainUI>(prefab);
            return Registry.MainUI;
        }

        /// <summary>
        /// A level may bring its own HUD prefab; without one the default HUD is loaded.
        /// </summary>
        public GameplayHUD CreateGameplayHUD(GameObject hudPrefabOverride = null)
        {
            GameObject prefab = hudPrefabOverride != null
                ? hudPrefabOverride
                : _assetProvider.LoadResource(GameplayHUDName, AssetDirectory.UI.HUD);

            Registry.GameplayHUD = _container.InstantiatePrefabForComponent<GameplayHUD>(prefab);
            return Registry.GameplayHUD;
        }

        /// <summary>
        /// The notification is placed under MainUI when there is one.
        /// </summary>
        public AchievementNotification CreateAchievementNotification(AchievementBase achievement)
        {
            GameObject prefab = _assetProvider.LoadResource(AchievementNotificationName, AssetDirectory.UI.Elements);
            Transform parent = Registry.MainUI != null ? Registry.MainUI.transform : null;

            AchievementNotification notification = _container.InstantiatePrefabForComponent<AchievementNotification>(prefab, parent);
            notification.SetAchievement(achievement);
            Registry.AchievementNotifications.Add(notification);
            return notification;
        }
    }
}
