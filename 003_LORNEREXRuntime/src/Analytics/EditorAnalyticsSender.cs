/*
 * Logs every analytics event to the Unity console instead of sending it anywhere. Parameters are
 * rendered as one JSON-like line of key and value pairs.
 */
using System.Linq;
using UnityEngine;

namespace LORNEREX.Runtime.Analytics
{
    using Debug = UnityEngine.Debug;

    public class EditorAnalyticsSender : IAnalyticsSender
    {
        /// <summary>
        /// The log flag is ignored, so this sender logs whether or not it is set.
        /// </summary>
        public void Initialize(bool isLogEnable)
        {
        }

        public void SendCustomEvent(string eventName)
        {
            Debug.Log($"<color=yellow>[Analytics]</color> Send event {eventName}");
        }

        public void SendCustomEvent(string eventName, CustomAnalyticsParameters parameters)
        {
            string parametersString = $"{{{string.Join(", ", parameters.GetParametersAsObject().Select(kvp => $"\"{kvp.Key}\": \"{kvp.Value}\""))}}}";

            Debug.Log($"<color=yellow>[Analytics]</color> Send event {eventName} with parameters:\n{parametersString}");
        }
    }
}
