// Stand-in for the AppsFlyer Unity plugin (old 4.x API, global class AppsFlyer), as
// AppsFlyerManager.cs calls it: attribution analytics. What is sent is logged (Debug.Log).
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class AppsFlyer
{
    public static void init(string devKey)
    {
        Debug.Log("[AppsFlyer] init");
    }

    public static void setAppID(string appleAppId)
    {
        Debug.Log("[AppsFlyer] setAppID " + appleAppId);
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        StringBuilder sb = new StringBuilder("[AppsFlyer] trackRichEvent ").Append(eventName);
        if (eventValues != null)
            foreach (KeyValuePair<string, string> pair in eventValues)
                sb.Append(' ').Append(pair.Key).Append('=').Append(pair.Value);
        Debug.Log(sb.ToString());
    }
}
