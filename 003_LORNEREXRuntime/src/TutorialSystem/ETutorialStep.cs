/*
 * Numbers tutorial steps explicitly: one group runs from 1 to 13 and a second starts at 100.
 * Because each member has a fixed value, inserting a member does not shift the numbers of the
 * others.
 */
namespace LORNEREX.Runtime.TutorialSystem
{
    public enum ETutorialStep
    {
        Welcome = 1,
        NotEnoughTime = 2,
        Basics = 3,
        UnitPurchasing = 4,
        FirstWave = 5,
        UnitUpgrade = 6,
        SecondWave = 7,
        AbilityReady = 8,
        AbilityFinished = 9,
        WellDone = 10,
        ProgrammingSelectUnit = 11,
        ProgrammingThisIsEditor = 12,
        ProgrammingEditorInstruction = 13,
        
        TutorialCompleted = 100,
        BaseDamaged = 101,
        FirstWin = 102,
        FirstLose = 103,
        Programming = 104,
        GiveFeedback = 105,
    }
}
