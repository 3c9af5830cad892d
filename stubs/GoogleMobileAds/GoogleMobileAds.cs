// Stand-in for Google Mobile Ads (GoogleMobileAds.Api, the old v3 plugin API) as
// AdNetworkManager.cs calls it. No ad ever fills: every load ends, on the frame loop, with
// OnAdFailedToLoad ("No fill") after about a second, the time an ad server takes to answer; so
// IsLoaded stays false, Show shows nothing and no reward is ever given.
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

    internal static class NoFill
    {
        // Seconds (unscaled) an ad request takes to come back unfilled.
        public const float AnswerSeconds = 1f;
        public const string Message = "No fill";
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

        private RewardBasedVideoAd()
        {
        }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            FrameQueue.EnsureRunner();
            FrameQueue.Post(() =>
            {
                if (OnAdFailedToLoad != null)
                    OnAdFailedToLoad(this, new AdFailedToLoadEventArgs { Message = NoFill.Message });
            }, NoFill.AnswerSeconds);
        }

        public bool IsLoaded()
        {
            return false;
        }

        public void Show()
        {
            Debug.Log("[Mobile Ads] rewarded video not loaded; nothing to show");
        }
    }

    public class InterstitialAd
    {
        private readonly string _adUnitId;
        private bool _destroyed;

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
                if (!_destroyed && OnAdFailedToLoad != null)
                    OnAdFailedToLoad(this, new AdFailedToLoadEventArgs { Message = NoFill.Message });
            }, NoFill.AnswerSeconds);
        }

        public bool IsLoaded()
        {
            return false;
        }

        public void Show()
        {
            Debug.Log("[Mobile Ads] interstitial " + _adUnitId + " not loaded; nothing to show");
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
