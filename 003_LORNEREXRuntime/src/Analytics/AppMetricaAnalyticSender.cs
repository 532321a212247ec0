/*
 * Forwards analytics events to the AppMetrica SDK. When the log flag passed to Initialize is set,
 * it also echoes each sent event to the Unity console.
 */
using System.Linq;
using UnityEngine;

namespace LORNEREX.Runtime.Analytics
{
    using Debug = UnityEngine.Debug;

    public class AppMetricaAnalyticSender : IAnalyticsSender
    {
        /// <summary>
        /// False until Initialize runs, so a sender that was never initialized does not log sent
        /// events.
        /// </summary>
        private bool _isLogEnable;

        public void Initialize(bool isLogEnable)
        {
            _isLogEnable = isLogEnable;

            if (_isLogEnable)
            {
                Debug.Log("Initialized");
            }
        }

        public void SendCustomEvent(string eventName)
        {
            // With no AppMetrica instance, the event is dropped and an error is logged, whatever
            // the log flag says.
            if (AppMetrica.Instance == null)
            {
                Debug.LogError($"Can't send event. AppMetrica instance isn't exists");
                return;
            }
            
            AppMetrica.Instance.ReportEvent(eventName);
            
            if (_isLogEnable)
            {
                Debug.Log($"<color=yellow>[Analytics]</color> Send event {eventName}");
            }
        }

        public void SendCustomEvent(string eventName, CustomAnalyticsParameters parameters)
        {
            if (AppMetrica.Instance == null)
            {
                Debug.LogError($"Can't send event. AppMetrica instance isn't exists");
                return;
            }
            
            AppMetrica.Instance.ReportEvent(eventName, parameters.GetParametersAsObject());
            
            if (_isLogEnable == false)
            {
                return;
            }
            
            // Builds a JSON-like line such as {"PlayerId": "null"}, with each value written as its
            // ToString text.
            string parametersString = $"{{{string.Join(", ", parameters.GetParametersAsObject().Select(kvp => $"\"{kvp.Key}\": \"{kvp.Value}\""))}}}";

            Debug.Log($"<color=yellow>[Analytics]</color> Send event {eventName} with parameters:\n{parametersString}");
        }
    }
}
