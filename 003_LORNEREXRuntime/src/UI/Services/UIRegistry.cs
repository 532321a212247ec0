using System.Collections.Generic;
using LORNEREX.Runtime.Infrastructure.Services;
using LORNEREX.Runtime.UI.HUD;

namespace LORNEREX.Runtime.UI.Services
{
    /// <summary>
    /// The UI that UIFactory created in the current scene; a field stays null until its Create call.
    /// </summary>
    public sealed class UIRegistry : IRegistry
    {
        public MainUI MainUI { get; set; }
        public GameplayHUD GameplayHUD { get; set; }
        public List<AchievementNotification> AchievementNotifications { get; } = new List<AchievementNotification>();
    }
}
