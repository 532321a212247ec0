/*
 * Serialized tuning values: a per-second fine and a health score multiplier.
 */
using System;

namespace LORNEREX.Runtime.Gameplay.Logic.TowerDefence.RatingSystem
{
    [Serializable]
    public sealed class RatingSettings
    {
        public float FinePerSecond;
        public float HealthScoreMultiplier;
    }
}
