/*
 * Integer counters keyed by string, where each operation has a Session twin; a reset exists only
 * for the session counters.
 */
namespace LORNEREX.Runtime.Statistics
{
    public interface IStatistics
    {
        int GetValue(string key);
        int Increment(string key);
        int GetSessionValue(string key);
        int IncrementSession(string key);
        void ResetSession(string key);
    }
}
