/*
 * Keeps one AppsFlyer component alive across scenes, starts the SDK in Start, and exposes a static
 * call that forwards named events with string parameters to it. The advertising ID is requested
 * asynchronously and written into NetworkEntityData only when the platform's callback fires; other
 * code reads it from there.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class AppsFlyerManager : MonoBehaviour
{
    /// <summary>
    /// Returns the existing instance, or creates a hidden GameObject and adds the component.
    /// AddComponent runs Awake at once, which sets _instance and marks the object to survive scene
    /// loads.
    /// </summary>
    public static AppsFlyerManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(AppsFlyerManager)) as AppsFlyerManager;

                if (_instance == null)
                {
                    var _go = new GameObject();

                    _go.hideFlags = HideFlags.HideAndDontSave;
                    _instance = _go.AddComponent<AppsFlyerManager>();
                }
            }
            return _instance;

        }
    }

    public void generate() { print("AppsFlyerManager is Generated!"); }

    public static bool logEnabled = true;



    /// <summary>
    /// Static, so callers need no instance; with logEnabled false every event is dropped.
    /// </summary>
    public static void trackEventLog(string _eventName, Dictionary<string, string> _params)
    {
        if (logEnabled == true)
        {
            AppsFlyer.trackRichEvent(_eventName, _params);
        }
    }

    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            GameObject.DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }


    void Start()
    {
        AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY");
        AppsFlyer.setAppID(BundleVersion.bundleid);

        Application.RequestAdvertisingIdentifierAsync(
            delegate (string advertisingId, bool trackingEnabled, string error)
            {
                Debug.LogWarning("================================= advertisingId " + advertisingId + " " + trackingEnabled + " " + error);
                NetworkEntityData.AdvertisingID = advertisingId;
            });
        Debug.Log("==========AppsFlyerManager ======================= advertisingId :" + NetworkEntityData.AdvertisingID);
    }

    public void DestroyMe()
    {
        DestroyImmediate(gameObject, true);
    }


}
