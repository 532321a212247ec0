/*
 * Contract with a single call that finalizes level results.
 */
namespace LORNEREX.Runtime.GameResults
{
    public interface ILevelExpController
    {
        void FinalizeResults();
    }
}
