/*
 * Contract for one analytics backend: receive a log flag, then send events by name with or without
 * parameters.
 */
namespace LORNEREX.Runtime.Analytics
{
    public interface IAnalyticsSender
    {
        void Initialize(bool isLogEnable);
        void SendCustomEvent(string eventName);
        void SendCustomEvent(string eventName, CustomAnalyticsParameters parameters);
    }
}
