// Stand-in for Google Mobile Ads (GoogleMobileAds.Api, the old v3 plugin API) as
// AdNetworkManager.cs calls it. Every ad fills: a load ends, on the frame loop, with OnAdLoaded
// after about a second, the time an ad server takes to answer, and IsLoaded is then true. Show
// plays the loaded ad to its end (a few seconds of unscaled time; it draws nothing): a rewarded
// ad sends OnAdOpening and OnAdStarted, then OnAdRewarded and OnAdClosed; an interstitial sends
// OnAdOpening, then OnAdClosed. A shown ad is used up: the next one must be loaded.
using System;
using UnityEngine;
using StandInSupport;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId)
        {
            Debug.Log("[Mobile Ads] Initialize " + appId);
        }

        public static void SetiOSAppPauseOnBackground(bool pause)
        {
            Debug.Log("[Mobile Ads] SetiOSAppPauseOnBackground " + pause);
        }
    }

    public class AdRequest
    {
        public bool? TagForChildDirectedTreatment { get; private set; }

        public class Builder
        {
            private bool? _childDirected;

            public Builder TagForChildDirectedTreatment(bool tagForChildDirectedTreatment)
            {
                _childDirected = tagForChildDirectedTreatment;
                return this;
            }

            public AdRequest Build()
            {
                return new AdRequest { TagForChildDirectedTreatment = _childDirected };
            }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    internal static class Fill
    {
        // Seconds (unscaled) an ad request takes to come back filled.
        public const float AnswerSeconds = 1f;
        // Seconds (unscaled) a shown ad plays before it ends.
        public const float PlaySeconds = 5f;
    }

    public class RewardBasedVideoAd
    {
        private static RewardBasedVideoAd _instance;

        // A fresh boot of the stand-in engine (EngineLoop.Reset) starts with a fresh singleton.
        static RewardBasedVideoAd()
        {
            EngineLoop.Resetting += () => _instance = null;
        }

        public static RewardBasedVideoAd Instance
        {
            get
            {
                if (_instance == null) _instance = new RewardBasedVideoAd();
                return _instance;
            }
        }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        private bool _loaded;

        private RewardBasedVideoAd()
        {
        }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            FrameQueue.EnsureRunner();
            FrameQueue.Post(() =>
            {
                _loaded = true;
                if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
            }, Fill.AnswerSeconds);
        }

        public bool IsLoaded()
        {
            return _loaded;
        }

        public void Show()
        {
            if (!_loaded)
            {
                Debug.Log("[Mobile Ads] rewarded video not loaded; nothing to show");
                return;
            }
            _loaded = false;
            Debug.Log("[Mobile Ads] rewarded video plays");
            if (OnAdOpening != null) OnAdOpening(this, EventArgs.Empty);
            if (OnAdStarted != null) OnAdStarted(this, EventArgs.Empty);
            FrameQueue.Post(() =>
            {
                if (OnAdRewarded != null) OnAdRewarded(this, new Reward { Type = "reward", Amount = 1 });
                if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
            }, Fill.PlaySeconds);
        }
    }

    public class InterstitialAd
    {
        private readonly string _adUnitId;
        private bool _destroyed;
        private bool _loaded;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public InterstitialAd(string adUnitId)
        {
            _adUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            FrameQueue.EnsureRunner();
            FrameQueue.Post(() =>
            {
                if (_destroyed) return;
                _loaded = true;
                if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
            }, Fill.AnswerSeconds);
        }

        public bool IsLoaded()
        {
            return _loaded;
        }

        public void Show()
        {
            if (!_loaded)
            {
                Debug.Log("[Mobile Ads] interstitial " + _adUnitId + " not loaded; nothing to show");
                return;
            }
            _loaded = false;
            Debug.Log("[Mobile Ads] interstitial " + _adUnitId + " plays");
            if (OnAdOpening != null) OnAdOpening(this, EventArgs.Empty);
            FrameQueue.Post(() =>
            {
                if (!_destroyed && OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
            }, Fill.PlaySeconds);
        }

        /// <summary>After Destroy the ad sends no more events.</summary>
        public void Destroy()
        {
            _destroyed = true;
        }
    }

    /// <summary>A banner; the code only holds a field of this type.</summary>
    public class BannerView
    {
    }
}
