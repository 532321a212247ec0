/*
 * Serializable experience figures: one professional bear with its experience, plus game experience
 * per bear, starting as an empty map.
 */
using System;
using System.Collections.Generic;
using LORNEREX.Runtime.Gameplay.Logic;

namespace LORNEREX.Runtime.GameResults
{
    [Serializable]
    public sealed class LevelExpModel
    {
        public BearID ProfessionalBear;
        public float ProfessionalExperience;
        public Dictionary<BearID, float> GameExperience = new Dictionary<BearID, float>();
    }
}
