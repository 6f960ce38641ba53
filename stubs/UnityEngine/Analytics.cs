// Plain stand-in for Unity Analytics: calls are recorded and logged, nothing is sent.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Cloud.Analytics
{
    public static class UnityAnalytics
    {
        /// <summary>
        /// A public record of every custom event, which Unity's class does not have.
        /// </summary>
        public static readonly List<KeyValuePair<string, IDictionary<string, object>>> events = new List<KeyValuePair<string, IDictionary<string, object>>>();

        public static void StartSDK(string appId) { Debug.Log("Analytics: StartSDK " + appId); }
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            events.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, eventData));
            Debug.Log("Analytics: " + customEventName + " {" + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value)) + "}");
        }
    }
}
