/*
 * Serializable holder for the event types already sent once by the analytics controller.
 */
using System;
using System.Collections.Generic;

namespace LORNEREX.Runtime.Analytics
{
    [Serializable]
    public class AnalyticsSaveData
    {
        public List<AnalyticEventType> SavedEvents;
    }
}
