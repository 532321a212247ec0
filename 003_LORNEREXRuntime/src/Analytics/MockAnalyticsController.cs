/*
 * Analytics controller that does nothing: every call returns at once, nothing is sent and no
 * unique event is recorded.
 */
namespace LORNEREX.Runtime.Analytics
{
    public class MockAnalyticsController : IAnalyticsController
    {
        public void TrySendUniqueCustomEvent(AnalyticEventType eventType)
        {

        }

        public void SendCustomEvent(AnalyticEventType eventType, bool addCommonParams = true)
        {

        }

        public void SendCustomEvent(AnalyticEventType eventType, CustomAnalyticsParameters parameters, bool addCommonParams = true)
        {

        }
    }
}
