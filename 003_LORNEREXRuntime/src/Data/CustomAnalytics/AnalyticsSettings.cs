/*
 * Asset holding analytics settings: a map from each event type to its name string, a logging
 * switch for senders, and a save key. The Odin SerializedScriptableObject base lets the dictionary
 * be serialized.
 */
using System.Collections.Generic;
using LORNEREX.Runtime.Analytics;
using Sirenix.OdinInspector;
using UnityEngine;

namespace LORNEREX.Runtime.Data.CustomAnalytics
{
    [CreateAssetMenu(
        fileName = "AnalyticsSettings",
        menuName = "Dev/Settings/Analytics/Create Analytics Settings",
        order = 0)]
    public class AnalyticsSettings : SerializedScriptableObject
    {
        public Dictionary<AnalyticEventType, string> AnalyticEventNames;
        
        public bool IsLogEnabledInSenders;
        
        public string SaveKey = "AnalyticsSave";
        
    }
}
