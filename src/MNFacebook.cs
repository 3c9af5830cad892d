/*
 * Keeps one Facebook SDK helper alive across scene loads. It initializes the SDK with a given app
 * id and forwards app events to it. Init and a resume from pause both end in FB.ActivateApp once
 * the SDK is ready. LogEvent calls made before FB.IsInitialized is true are dropped.
 */
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;

public class MNFacebook : MonoBehaviour
{
    public static MNFacebook instance;
    
    public const string FACEBOOK_APPID_TESTAPP = "YOUR_FACEBOOK_TEST_APP_ID";
    public const string FACEBOOK_APPID = "YOUR_FACEBOOK_APP_ID";
    
    private void Awake()
    {
        // A later copy destroys its own GameObject at once, so the first instance to wake stays as
        // instance.
        if (instance)
        {
            DestroyImmediate(gameObject);
        }
        else
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
            Debug.LogWarning("Awake Facebook");
        }
    }
    
    public void Init(string appId)
    {
        if (!FB.IsInitialized) {
            // InitCallback activates the app only if initialization succeeded. An SDK that is
            // already up is activated directly.
            FB.Init(appId, null, true, true, true, false, true, null, "en_US", null, InitCallback);
        } else {
            FB.ActivateApp();
        }
    }
    
    void InitCallback() {
        if (FB.IsInitialized) {
            FB.ActivateApp();
        } else {
            Debug.Log("Failed to Initialize the Facebook SDK");
        }
    }

    public void LogEvent(string eventName, Dictionary<string, object> parameters)
    {
        if (!FB.IsInitialized)
            return;
        
        float? sumValue = null;
        
        // valueToSum is removed from the caller's dictionary and logged as the summed amount. For
        // example, {valueToSum: 2.5, level: 3} logs 2.5 with only level as a parameter.
        if (parameters.ContainsKey("valueToSum"))
        {
            sumValue = System.Convert.ToSingle(parameters["valueToSum"]);
            parameters.Remove("valueToSum");
        }
        
        FB.LogAppEvent(eventName, sumValue, parameters);
    }
    
    public void LogEvent(string eventName, string parameterName, object parameterValue)
    {
        if (!FB.IsInitialized)
            return;

        // A parameter named valueToSum becomes the summed amount with no parameters. Any other
        // name becomes a one-entry dictionary.
        if (parameterName.Equals("valueToSum"))
            FB.LogAppEvent(eventName, System.Convert.ToSingle(parameterValue));
        else
        {
            Dictionary<string, object> param = new Dictionary<string, object>();
            param[parameterName] = parameterValue;
            FB.LogAppEvent(eventName, null, param);
        }
    }

    void Start()
    {
        
    }

    void Update()
    {
        
    }
    
    void OnApplicationPause(bool pauseStatus)
    {
        // Only a resume (pauseStatus false) activates the app. If the SDK is not initialized yet,
        // the callback-only overload initializes it first.
        if (!pauseStatus)
        {
            // Check the pauseStatus to see if we are in the foreground
            // or background
            if (FB.IsInitialized)
            {
                FB.ActivateApp();
            }
            else
            {
                //Handle FB.Init
                FB.Init(() =>
                {
                    FB.ActivateApp();
                });
            }
        }
    }
}
