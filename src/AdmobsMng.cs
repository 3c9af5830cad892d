/*
 * Declares enums naming the app-event SDKs, funnel event names and ad network callback states.
 */
using UnityEngine;

public enum eAppEventSDK
{
    Facebook,
    Firebase,
}

public enum eAppeventName
{
    INITIAL_LAUNCH_FUNNEL,
    LAUNCH_FUNNEL,
}

public enum AdNetworkState
{
    Started,
    Rewarded,
    Closed,
    Failed,
}
