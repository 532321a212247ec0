/*
 * Holds two integer constants shared by the tutorial code.
 */
namespace LORNEREX.Runtime.TutorialSystem
{
    public sealed class TutorialConstants
    {
        public const int ProgrammingLevel = 2;
        public const int OrderAfterTutorialPanels = 10;
    }
}
