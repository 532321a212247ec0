/*
 * Serializable pair of a level number and the experience that level needs.
 */
using System;

namespace LORNEREX.Runtime.Data.Experience
{
    [Serializable]
    public struct LevelExperienceData
    {
        public int Level;
        public int NeededExperience;
    }
}
