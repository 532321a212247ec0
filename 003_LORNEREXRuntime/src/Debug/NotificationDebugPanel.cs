using LORNEREX.Runtime.Gameplay.Debug;
using LORNEREX.Runtime.Gameplay.Services;
using BRAMENEX.DebugSystem;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.Debug
{
    /// <summary>
    /// Opens the menu's engagement notification on demand and shows or sets the flag that makes
    /// the menu offer it on its own.
    /// </summary>
    public sealed class NotificationDebugPanel : IDebugPanel
    {
        [Inject] private readonly IDebugNotificationPresenter _notificationPresenter;
        [Inject] private readonly IAchievementService _achievementService;

        public string Name => "Notification";

        public void Draw()
        {
            GUILayout.Label($"Engagement notification pending: {_achievementService.ShouldShowEngagementNotification}");

            if (GUILayout.Button("Show engagement notification"))
            {
                _notificationPresenter.ShowNotificationUnchecked();
            }

            GUILayout.BeginHorizontal();
            // The pending flag is what the menu checks when it opens.
            if (GUILayout.Button("Request on next menu"))
            {
                _achievementService.RequestEngagementNotificationShow();
            }

            if (GUILayout.Button("Mark as shown"))
            {
                _achievementService.EngagementNotificationShowed();
            }

            GUILayout.EndHorizontal();
        }
    }
}
