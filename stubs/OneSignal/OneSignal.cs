// Stand-in for the OneSignal Unity SDK (old 2.x API, global class OneSignal), as IRVManager.cs and
// MNNetwork.cs call it: push notifications. Set-up and the external user id are logged
// (Debug.Log); no push service is reached, so no notification is ever opened.
using UnityEngine;

public class OSNotificationOpenedResult
{
}

public class OneSignal
{
    public enum LOG_LEVEL
    {
        NONE,
        FATAL,
        ERROR,
        WARN,
        INFO,
        DEBUG,
        VERBOSE
    }

    public enum OSInFocusDisplayOption
    {
        None,
        InAppAlert,
        Notification
    }

    public delegate void NotificationOpened(OSNotificationOpenedResult result);

    public class UnityBuilder
    {
        public string appID;
        public NotificationOpened notificationOpenedDelegate;

        public UnityBuilder HandleNotificationOpened(NotificationOpened inNotificationOpenedDelegate)
        {
            notificationOpenedDelegate = inNotificationOpenedDelegate;
            return this;
        }

        public void EndInit()
        {
            Debug.Log("[OneSignal] init " + appID);
        }
    }

    private static OSInFocusDisplayOption _inFocusDisplayType = OSInFocusDisplayOption.InAppAlert;

    public static OSInFocusDisplayOption inFocusDisplayType
    {
        get { return _inFocusDisplayType; }
        set
        {
            _inFocusDisplayType = value;
            Debug.Log("[OneSignal] inFocusDisplayType " + value);
        }
    }

    public static void SetLogLevel(LOG_LEVEL inLogLevel, LOG_LEVEL inVisualLevel)
    {
        Debug.Log("[OneSignal] SetLogLevel " + inLogLevel + " " + inVisualLevel);
    }

    public static UnityBuilder StartInit(string appID)
    {
        return new UnityBuilder { appID = appID };
    }

    public static void SetExternalUserId(string externalId)
    {
        Debug.Log("[OneSignal] SetExternalUserId " + externalId);
    }
}
