// Stand-in for the Facebook SDK for Unity (Facebook.Unity.FB), as MNFacebook.cs and MNAppEvent.cs
// call it: analytics only. Init completes on the frame loop (IsInitialized, then the callback);
// app activations and app events are logged (Debug.Log), nothing is sent anywhere.
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using StandInSupport;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        // A fresh boot of the stand-in engine (EngineLoop.Reset) starts uninitialised.
        static FB()
        {
            EngineLoop.Resetting += () => IsInitialized = false;
        }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            Init(null, null, true, true, true, false, true, authResponse, "en_US", onHideUnity, onInitComplete);
        }

        public static void Init(string appId, string clientToken = null, bool cookie = true, bool logging = true, bool status = true,
            bool xfbml = false, bool frictionlessRequests = true, string authResponse = null, string javascriptSDKLocale = "en_US",
            HideUnityDelegate onHideUnity = null, InitDelegate onInitComplete = null)
        {
            Debug.Log("[Facebook] Init " + appId);
            FrameQueue.EnsureRunner();
            FrameQueue.Post(() =>
            {
                IsInitialized = true;
                if (onInitComplete != null) onInitComplete();
            });
        }

        public static void ActivateApp()
        {
            Debug.Log("[Facebook] ActivateApp");
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            StringBuilder sb = new StringBuilder("[Facebook] LogAppEvent ").Append(logEvent);
            if (valueToSum.HasValue) sb.Append(" valueToSum=").Append(valueToSum.Value);
            if (parameters != null)
                foreach (KeyValuePair<string, object> pair in parameters)
                    sb.Append(' ').Append(pair.Key).Append('=').Append(pair.Value);
            Debug.Log(sb.ToString());
        }
    }
}
