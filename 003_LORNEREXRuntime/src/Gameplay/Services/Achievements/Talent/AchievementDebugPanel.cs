/*
 * Debug panel that lists every achievement as a button, tinted green when unlocked. Clicking a
 * button toggles it between unlocked and locked through the achievement service. The tint is set
 * back to white after each button, so the next entry is not coloured too.
 */
using System;
using System.Linq;
using LORNEREX.Runtime.Gameplay.Logic;
using LORNEREX.Runtime.Infrastructure.Services;
using BRAMENEX.DebugSystem;
using UnityEngine;
using Zenject;

namespace LORNEREX.Runtime.Gameplay.Services.Achievements.Talent
{
    public sealed class AchievementDebugPanel : IDebugPanel
    {
        [Inject] private readonly IAchievementService _achievementService;

        public string Name => "Achievement";

        public void Draw()
        {
            foreach ((AchievementId id, AchievementStaticDataBase _) in _achievementService.AllAchievements)
            {
                if (_achievementService.UnlockedAchievements.Contains(id))
                {
                    GUI.color = Color.green;
                }

                if (GUILayout.Button($"{id}"))
                {
                    // Checked again at click time, so the toggle follows the service's current
                    // state.
                    if (_achievementService.UnlockedAchievements.Contains(id))
                    {
                        _achievementService.UnregisterUnlockedAchievement(id);
                    }
                    else
                    {
                        _achievementService.RegisterUnlockedAchievement(id);
                    }
                }

                GUI.color = Color.white;
            }
        }
    }
}
