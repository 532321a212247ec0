/*
 * Sender whose methods all do nothing. Placed in the controller's sender list, it receives events
 * and discards them.
 */
namespace LORNEREX.Runtime.Analytics
{
    public class MockAnalyticsSender : IAnalyticsSender
    {
        public void Initialize(bool isLogEnable)
        {
            
        }
        
        public void SendCustomEvent(string eventName)
        {
            
        }

        public void SendCustomEvent(string eventName, CustomAnalyticsParameters parameters)
        {
            
        }
    }
}
