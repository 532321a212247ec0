/*
 * Achievement identifiers and achievement categories, each member with an explicit integer value.
 */
namespace LORNEREX.Runtime.Gameplay.Services
{
    public enum AchievementId
    {
        Trainee = 0,
        Jun = 1,
        Middle = 2,
        Senior = 3,
        Lead = 4,
        Programmer1 = 5,
        Programmer2 = 6,
        Programmer3 = 7,
        Programmer4 = 8,
        Copter = 9,
        Defender1 = 10,
        Defender2 = 11,
        Defender3 = 12,
        Defender4 = 13,
        Defender5 = 14,
        LED = 15,
        /// <summary>
        /// Numbering jumps from 15 to 20 here, leaving 16 to 19 unused; keep explicit values when
        /// adding members.
        /// </summary>
        Constructor1 = 20,
        Constructor2 = 21,
        Constructor3 = 22,
    }

    public enum AchievementType
    {
        None = 0,
        Global = 1,
        ApiaryProtection = 2
    }
}
