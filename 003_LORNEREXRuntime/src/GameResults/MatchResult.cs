/*
 * Float scores from one match, one for bears and one for units.
 */
namespace LORNEREX.Runtime.GameResults
{
    public struct MatchResult
    {
        public float BearScores;
        public float UnitScores;
    }
}
