// Stand-in for UnityEngine.Analytics (plain stand-in of the analytics service): Analytics.CustomEvent, AnalyticsResult.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok
    }

    public static class Analytics
    {
        /// <summary>There is no analytics service: the event is logged.</summary>
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            string data = eventData == null ? "" : string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value));
            Debug.Log("Analytics event " + customEventName + ": " + data);
            return AnalyticsResult.Ok;
        }
    }
}
