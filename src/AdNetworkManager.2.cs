using System;
using System.Collections.Generic;
using UnityEngine;
using GoogleMobileAds.Api;

public partial class AdNetworkManager : MonoBehaviour
{
    public static AdNetworkManager instance
    {
        get
        {
            if ( _instance == null )
            {
                _instance = FindObjectOfType( typeof ( AdNetworkManager ) ) as AdNetworkManager;

                if ( _instance == null )
                {
                    var _go = new GameObject();

                    _go.hideFlags = HideFlags.HideAndDontSave;
                    _instance = _go.AddComponent<AdNetworkManager>();
                }
            }
            return _instance;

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

    public void	Init()
    {

    }

    private AdRequest CreateAdRequest()
    {
        return new AdRequest.Builder()
            .TagForChildDirectedTreatment(true)
            .Build();
    }

    private void Start()
    {
        string appId = "ca-app-pub-XXXXXXXXXXXXXXXX~XXXXXXXXXX";

        MobileAds.SetiOSAppPauseOnBackground(true);
        // Initialize the Google Mobile Ads SDK.
        MobileAds.Initialize(appId);

        // Get singleton reward based video ad reference.
        this.rewardBasedVideo = RewardBasedVideoAd.Instance;

        // Called when an ad request has successfully loaded.
        rewardBasedVideo.OnAdLoaded += this.HandleRewardBasedVideoLoaded;
        // Called when an ad request failed to load.
        rewardBasedVideo.OnAdFailedToLoad += this.HandleRewardBasedVideoFailedToLoad;
        // Called when an ad is shown.
        rewardBasedVideo.OnAdOpening += this.HandleRewardBasedVideoOpened;
		
        rewardBasedVideo.OnAdStarted += this.HandleRewardBasedVideoStarted;
		
        // Called when the user should be rewarded for watching a video.
        rewardBasedVideo.OnAdRewarded += this.HandleRewardBasedVideoRewarded;
        // Called when the ad is closed.
        rewardBasedVideo.OnAdClosed += this.HandleRewardBasedVideoClosed;
        // Called when the ad click caused the user to leave the application.
        rewardBasedVideo.OnAdLeavingApplication += this.HandleRewardBasedVideoLeftApplication;


        this.RequestRewardBasedVideo();
    }

   
    private void Update()
    {
        if( bMoreReward)
        {
            bMoreReward = false;
            
            if (IsRwdAdLoaded() == false)
            {
                RequestRewardBasedVideo();
            }
        }
    }

    public void RequestRewardBasedVideo()
    {
        string adUnitId = "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX";

        this.rewardBasedVideo.LoadAd(CreateAdRequest(), adUnitId);
    }

    public bool IsRwdAdLoaded()
    {
        bool bReward = true;

        if (rewardBasedVideo != null)
        {
            bReward = rewardBasedVideo.IsLoaded();
        }

        return bReward ;
    }

    public void ShowRewardAd(string _rwdType, int _rwdValue, Action _rewardCallBack = null)
    {
        rwdType = _rwdType;
        rwdValue = _rwdValue;

        if (IsRwdAdLoaded() == false)
        {
            return;
        }

        rewardCallBack = _rewardCallBack;


        CallAFTrackEventByReward("ca_ad_rv_requested");

        this.rewardBasedVideo.Show();
    }


    public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleRewardBasedVideoLoaded event received");
    }

    public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        MonoBehaviour.print(
            "HandleRewardBasedVideoFailedToLoad event received with message: "
                             + args.Message);
    }

    public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleRewardBasedVideoOpened event received");
    }

    public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleRewardBasedVideoStarted event received");
        bMoreReward = true;


    }

    public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleRewardBasedVideoClosed event received");
        bMoreReward = true;
    }


    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        string type = args.Type;
        double amount = args.Amount;
        MonoBehaviour.print(
            "HandleRewardBasedVideoRewarded event received for "
                        + amount.ToString() + " " + type);

        if (rewardCallBack != null)
        {
            rewardCallBack();
        }

        // af tracking
        CallAFTrackEventByReward("ca_ad_rv_completed");
    }


    public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleRewardBasedVideoLeftApplication event received");
    }

    public void RequestInterstitial()
    {
        #if UNITY_EDITOR
        string adUnitId = "unused";
    #else
        string adUnitId = "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX";
    #endif

        // Clean up interstitial ad before creating a new one.
        if (this.interstitial != null)
        {
            this.interstitial.Destroy();
        }

        // Create an interstitial.
        this.interstitial = new InterstitialAd(adUnitId);

        interstitial.OnAdLoaded += HandleInterstitialLoaded;
        interstitial.OnAdFailedToLoad += HandleInterstitialFailedToLoad;
        interstitial.OnAdOpening += HandleInterstitialOpened;
        interstitial.OnAdClosed += HandleInterstitialClosed;
        interstitial.OnAdLeavingApplication += HandleInterstitialLeftApplication;

        // Load an interstitial ad.
        this.interstitial.LoadAd(CreateAdRequest());
    }


    public bool IsInterstitialAdLoaded()
    {
        return interstitial != null && interstitial.IsLoaded();
    }

    public void ShowInterstitialAd()
    {
        if (this.IsInterstitialAdLoaded())
        {
            this.interstitial.Show();
        }
        else
        {
            MonoBehaviour.print("Interstitial is not ready yet");
        }
    }

    public void HandleInterstitialLoaded(object sender, EventArgs args)
    {
   
        MonoBehaviour.print("HandleInterstitialLoaded event received");
    }

    public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        MonoBehaviour.print("HandleInterstitialFailedToLoad event received with message: "
                            + args.Message);
    }

    public void HandleInterstitialOpened(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleInterstitialOpened event received");
    }

    public void HandleInterstitialClosed(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleInterstitialClosed event received");
    }

    public void HandleInterstitialLeftApplication(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleInterstitialLeftApplication event received");
    }


    void CallAFTrackEventByReward(string _adTypeName)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            Dictionary<string, string> eventValue = new Dictionary<string, string>();

            eventValue.Add("ca_scene", "ON_SHOP");
            eventValue.Add("ca_reward_type", rwdType);
            eventValue.Add("ca_reward", rwdValue.ToString());

            AppsFlyerManager.trackEventLog(_adTypeName, eventValue);
        }
    }


    public void DestroyMe()
    {
        DestroyImmediate(gameObject, true);
    }




}
