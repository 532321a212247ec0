/*
 * Saved progress of one achievement, with its unlock flag.
 */
using System;

namespace LORNEREX.Runtime.Gameplay.Saves
{
    [Serializable]
    public class PlayerAchievementInfo
    {
        public int Progress;
        public bool IsUnlocked;
    }
}
