// Stand-in for the GameAnalytics Unity SDK (namespace GameAnalyticsSDK). It is not that SDK and sends
// nothing: events are only logged.
using UnityEngine;

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        public static void Initialize()
        {
            Debug.Log("[GameAnalytics] Initialize (stand-in: nothing is sent)");
        }

        public static void NewDesignEvent(string eventName)
        {
            Debug.Log("[GameAnalytics] NewDesignEvent " + eventName);
        }

        public static void NewDesignEvent(string eventName, float eventValue)
        {
            Debug.Log("[GameAnalytics] NewDesignEvent " + eventName + " " + eventValue);
        }
    }
}
