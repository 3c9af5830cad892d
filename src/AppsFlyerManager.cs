/*
 * Defines the event names and parameter keys sent to AppsFlyer, plus a persistent singleton
 * component that starts the SDK. Start initializes the SDK, sets the app ID from BundleVersion and
 * asks Unity for the advertising identifier, storing it in NetworkEntityData once it arrives.
 * Callers send events through the static trackEventLog, which needs no instance and is gated by
 * logEnabled.
 */
using System.Collections.Generic;
using UnityEngine;

public class AppsFlyerAppEventId
{
    public const string IAP_PURCHASE = "af_purchase";
    public const string IAP_REVENUE = "af_revenue";
    public const string IAP_CURRENCY = "af_currency";
    public const string IAP_QUANTITY = "af_quantity";
    public const string IAP_CONTENT_ID = "af_content_id";
    public const string IAP_CONTENT_TYPE = "af_content_type";
    public const string IAP_RECEIPT_ID = "af_receipt_id";

    public const string AD_RWD_REQUEST = "ca_ad_rv_requested";
    public const string AD_RWD_WATCHING = "ca_ad_rv_initiated";
    public const string AD_RWD_COMPLETED = "ca_ad_rv_completed";
    public const string AD_RWD_SCENE = "ca_scene";
    public const string AD_RWD_REWARD_VALUE = "ca_reward";
    public const string AD_RWD_REWARD_TYPE = "ca_reward_type";

    public const string AD_INTS_REQUEST = "ca_ad_interstitial_requested";
    public const string AD_INTS_IMPRESSION = "ca_ad_interstitial_impression";
    public const string AD_INTS_CLICK = "ca_ad_interstitial_click";
    public const string AD_INTS_EXIT = "ca_ad_interstitial_exit";
    /// <summary>
    /// Same key string as AD_RWD_SCENE, so reward and interstitial events report the scene under
    /// one parameter name.
    /// </summary>
    public const string AD_INTS_SCENE = "ca_scene";
    public const string AD_INTS_COMPLETED = "ca_ad_completed";
}

public class AppsFlyerManager : MonoBehaviour
{
    private static AppsFlyerManager _instance;

    /// <summary>
    /// Static switch read by trackEventLog; when false, events are dropped before reaching the SDK.
    /// </summary>
    public static bool logEnabled = true;

    public static AppsFlyerManager instance
    {
        get
        {
            // Reuses an instance already in the scene; otherwise builds a hidden, unsaved object
            // and adds the component to it.
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(AppsFlyerManager)) as AppsFlyerManager;

                if (_instance == null)
                {
                    var obj = new GameObject();
                    obj.hideFlags = HideFlags.HideAndDontSave;
                    _instance = obj.AddComponent<AppsFlyerManager>();
                }
            }

            return _instance;
        }
    }

    public void generate()
    {
        print("AppsFlyerManager is Generated!");

        return;
    }

    public static void trackEventLog(string _eventName, Dictionary<string, string> _params)
    {
        if (logEnabled == true)
        {
            AppsFlyer.trackRichEvent(_eventName, _params);
        }
    }

    void Awake()
    {
        // The first instance to wake survives scene loads; any later one destroys its own object,
        // so only one stays.
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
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

        Application.RequestAdvertisingIdentifierAsync((string advertisingId, bool trackingEnabled, string error) =>
        {
            Debug.LogWarning("================================= advertisingId " + advertisingId + " " + trackingEnabled.ToString() + " " + error);
            NetworkEntityData.AdvertisingID = advertisingId;
        });
        // Logged right after the request is issued, so it shows whatever AdvertisingID holds at
        // that moment, possibly before the callback has set it.
        Debug.Log("==========AppsFlyerManager ======================= advertisingId :" + NetworkEntityData.AdvertisingID);
    }

    public void DestroyMe()
    {
        DestroyImmediate(gameObject, true);//if we're currently in the editor, we have to use DestroyImmediate.
    }

}
