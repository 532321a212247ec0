/*
 * Shows a notification for each unlocked achievement: the UI factory builds the element, and a
 * coroutine shows it and hides it again after five seconds. The subscription is made in Start and
 * removed in OnDestroy, so the injected services must be set before Start runs.
 */
using System.Collections;
using LORNEREX.Runtime.Gameplay.Services;
using LORNEREX.Runtime.UI.Services;
using Zenject;

namespace LORNEREX.Runtime.UI
{
    public class MainUI : UnityEngine.MonoBehaviour
    {
        private const float ShowNotificationDuration = 5f;

        private IUIFactory _uiFactory;
        private IAchievementService _achievementService;
        
        [Inject]
        private void Construct(IUIFactory uiFactory, IAchievementService achievementService)
        {
            _uiFactory = uiFactory;
            _achievementService = achievementService;
        }

        void Start()
        {
            _achievementService.AchievementUnlocked += OnAchievementUnlocked;
        }

        private void OnDestroy()
        {
            _achievementService.AchievementUnlocked -= OnAchievementUnlocked;
        }

        private void OnAchievementUnlocked(AchievementBase achievement)
        {
            AchievementNotification notification = _uiFactory.CreateAchievementNotification(achievement);
            // Each unlock gets its own coroutine, so several notifications can be shown at once.
            StartCoroutine(ShowUIElement(notification, ShowNotificationDuration));
        }

        private IEnumerator ShowUIElement(UIElementBase element, float seconds)
        {
            element.Show();

            // This is a real-time wait, so the five seconds still pass when Time.timeScale is
            // zero.
            yield return new UnityEngine.WaitForSecondsRealtime(seconds);

            element.Hide();
        }
    }
}
