using UnityEngine;
using System.Collections.Generic;
using GoogleMobileAds.Api;
using System;

public class AdNetworkManager : MonoBehaviour
{
    private static AdNetworkManager _instance;
    public static AdNetworkManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(AdNetworkManager)) as AdNetworkManager;

                if (_instance == null)
                {
                    var obj = new GameObject();
                    obj.hideFlags = HideFlags.HideAndDontSave;
                    _instance = obj.AddComponent<AdNetworkManager>();
                }
            }

            return _instance;
        }
    }

    public bool bMoreReward;
    private BannerView bannerView;
    private InterstitialAd interstitial;
    private RewardBasedVideoAd rewardBasedVideo;
    
    void Awake()
    {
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

    public void Init()
    {
    }

    // Returns an ad request with custom ad targeting.
    //https://developers.google.com/android/reference/com/google/android/gms/ads/AdRequest#TAG_FOR_CHILD_DIRECTED_TREATMENT
    AdRequest CreateAdRequest()
    {
        return new AdRequest.Builder()
                .TagForChildDirectedTreatment(true)
                .Build();

    }

    void Start()
    {
#if UNITY_EDITOR
        string appId = "unexpected_platform";
#elif UNITY_ANDROID
        string appId = "YOUR_ADMOB_APP_ID";	//UNITY, Android
#elif UNITY_IOS
        string appId = "YOUR_ADMOB_APP_ID";
#else
        string appId = "unexpected_platform";
#endif

        MobileAds.SetiOSAppPauseOnBackground(true);
        MobileAds.Initialize(appId);

        // Get singleton reward based video ad reference.
        rewardBasedVideo = RewardBasedVideoAd.Instance;

        // RewardBasedVideoAd is a singleton, so handlers should only be registered once.
        rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
        rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
        rewardBasedVideo.OnAdOpening += HandleRewardBasedVideoOpened;
        rewardBasedVideo.OnAdStarted += HandleRewardBasedVideoStarted;
        rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
        rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
        rewardBasedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;

        RequestRewardBasedVideo();
       
    }

    void Update()
    {
        if(bMoreReward && !IsRwdAdLoaded())
        {
            bMoreReward = false;
            RequestRewardBasedVideo();
        }
        
    }

    private System.Action rewardCallBack = null;

    string rwdType;
    int rwdValue;

    public void RequestRewardBasedVideo(){

#if UNITY_EDITOR
        string adUnitId = "unexpected_platform";
#elif UNITY_ANDROID
        string adUnitId = "YOUR_REWARDED_AD_UNIT_ID_ANDROID";   //AD unit id / android
#elif UNITY_IOS
        string adUnitId = "YOUR_REWARDED_AD_UNIT_ID_IOS";
#else
        string adUnitId = "unexpected_platform";
#endif

        this.rewardBasedVideo.LoadAd(this.CreateAdRequest(), adUnitId);
    }


    public bool IsRwdAdLoaded()
    {
        bool bRet = true;

        if (rewardBasedVideo != null) {
            bRet = rewardBasedVideo.IsLoaded();
        }

        return bRet;
    }

    public void ShowRewardAd(string _rwdType, int _rwdValue, System.Action _rewardCallBack = null)
    {
        if(IRVManager.instance.ServerPick.Equals(eServerPick.Dev) && !IRVManager.instance.ShowADInDevMode)
        {
            if (_rewardCallBack != null)
                _rewardCallBack();
            return;
        }

        this.rwdType = _rwdType;
        this.rwdValue = _rwdValue;

        if (!IsRwdAdLoaded())
        {
            return;
        }

        rewardCallBack = _rewardCallBack;
        CallAFTrackEventByReward(AppsFlyerAppEventId.AD_RWD_REQUEST);//샵에서 광고 시작될때
        this.rewardBasedVideo.Show();
    }

    public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {
        print("HandleRewardBasedVideoLoaded event received");
    }

    public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        print("HandleRewardBasedVideoFailedToLoad event received with message: " + args.Message);
        bMoreReward = true;
    }

    public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
    {
        print("HandleRewardBasedVideoOpened event received");
    }

    public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
    {
        print("HandleRewardBasedVideoStarted event received");
        bMoreReward = true;
    }

    public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        print("HandleRewardBasedVideoClosed event received");
        bMoreReward = true;
    }

    

    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        string type = args.Type;
        double amount = args.Amount;
        print("HandleRewardBasedVideoRewarded event received for "
                        + amount.ToString() + " " + type);

        if (rewardCallBack != null)
        {
            rewardCallBack();
        }

        CallAFTrackEventByReward(AppsFlyerAppEventId.AD_RWD_COMPLETED);//끝까지 보고 보상 받았을때 이벤트 발송
    }

    public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
    {
        print("HandleRewardBasedVideoLeftApplication event received");
    }

    //interstital (full ad)

    public void RequestInterstitial()
    {
#if UNITY_EDITOR
        string adUnitId = "unexpected_platform";
#elif UNITY_ANDROID
        string adUnitId = "YOUR_INTERSTITIAL_AD_UNIT_ID_ANDROID"; 	//AD unit id / android
#elif UNITY_IOS
        string adUnitId = "YOUR_INTERSTITIAL_AD_UNIT_ID_IOS";
#else
        string adUnitId = "unexpected_platform";
#endif

        // Clean up interstitial ad before creating a new one.
        if (interstitial != null)
        {
            interstitial.Destroy();
        }

        // Create an interstitial.
        this.interstitial = new InterstitialAd(adUnitId);

        // Register for ad events.
        this.interstitial.OnAdLoaded += this.HandleInterstitialLoaded;
        this.interstitial.OnAdFailedToLoad += this.HandleInterstitialFailedToLoad;
        this.interstitial.OnAdOpening += this.HandleInterstitialOpened;
        this.interstitial.OnAdClosed += this.HandleInterstitialClosed;
        this.interstitial.OnAdLeavingApplication += this.HandleInterstitialLeftApplication;

        // Load an interstitial ad.
        this.interstitial.LoadAd(this.CreateAdRequest());
    }

    public bool IsInterstitialAdLoaded()
    {
        return this.interstitial != null && this.interstitial.IsLoaded();
    }

    public void ShowInterstitialAd()
    {
        if (this.IsInterstitialAdLoaded())
        {
            this.interstitial.Show();
        }
        else
        {
            print("Interstitial is not ready yet");
        }
    }

    // Called when an ad request has successfully loaded.
    public void HandleInterstitialLoaded(object sender, EventArgs args)
    {
        print("HandleInterstitialLoaded event received");
    }

    // Called when an ad request failed to load.
    public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        print("HandleInterstitialFailedToLoad event received with message: " + args.Message);
    }

    // Called when an ad is shown.
    public void HandleInterstitialOpened(object sender, EventArgs args)
    {
        print("HandleInterstitialOpened event received");
    }

    // Called when the ad is closed.
    public void HandleInterstitialClosed(object sender, EventArgs args)
    {
        print("HandleInterstitialClosed event received");
    }

    // Called when the ad click caused the user to leave the application.
    public void HandleInterstitialLeftApplication(object sender, EventArgs args)
    {
        print("HandleInterstitialLeftApplication event received");
    }


    private void CallAFTrackEventByReward(string _adTypeName)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            Dictionary<string, string> eventValue = new Dictionary<string, string>();
            eventValue.Add(AppsFlyerAppEventId.AD_RWD_SCENE,eSceneType.ON_SHOP.ToString());
            eventValue.Add(AppsFlyerAppEventId.AD_RWD_REWARD_TYPE,rwdType);
            eventValue.Add(AppsFlyerAppEventId.AD_RWD_REWARD_VALUE,rwdValue.ToString());

            AppsFlyerManager.trackEventLog(_adTypeName,eventValue);
        }
    }

    public void DestroyMe()
    {
        DestroyImmediate(gameObject, true);//if we're currently in the editor, we have to use DestroyImmediate.
    }
}
