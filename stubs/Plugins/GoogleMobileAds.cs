// Stand-in for Google Mobile Ads (an ad service, not rebuilt). Ads load on the next frame
// (OnAdLoaded), or fail to (OnAdFailedToLoad) while StandIn.Ads.NoFill is set, as the setting
// GOOGLE_ADS_NO_FILL=1 starts it; showing a loaded rewarded video raises opening, started,
// rewarded and closed; banners record Show, Hide and Destroy and report a smart banner's height
// for the screen.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public enum AdPosition
    {
        Top = 0,
        Bottom = 1,
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; internal set; }
    }

    public class Reward : EventArgs
    {
        public string Type { get; internal set; }
        public double Amount { get; internal set; }
    }

    public static class MobileAds
    {
        public static void Initialize(string appId)
        {
            Engine.Record("ads", "initialize " + appId);
        }
    }

    public class RewardBasedVideoAd
    {
        private static RewardBasedVideoAd instance;
        private bool loaded;

        static RewardBasedVideoAd()
        {
            Engine.Resetting += () => instance = null;
        }

        public static RewardBasedVideoAd Instance
        {
            get { return instance ?? (instance = new RewardBasedVideoAd()); }
        }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public bool IsLoaded()
        {
            return loaded;
        }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            StandIn.Ads.Load("rewarded video " + adUnitId, () =>
            {
                loaded = true;
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            }, failed => OnAdFailedToLoad?.Invoke(this, failed));
        }

        public void Show()
        {
            if (!loaded)
                return;
            loaded = false;
            Engine.Record("ads", "rewarded video shown");
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            OnAdStarted?.Invoke(this, EventArgs.Empty);
            OnAdRewarded?.Invoke(this, new Reward { Type = "reward", Amount = 1 });
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class BannerView
    {
        private readonly string adUnitId;
        private bool loaded;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            this.adUnitId = adUnitId;
        }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public void LoadAd(AdRequest request)
        {
            StandIn.Ads.Load("banner " + adUnitId, () =>
            {
                loaded = true;
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            }, failed => OnAdFailedToLoad?.Invoke(this, failed));
        }

        public void Show()
        {
            Engine.Record("ads", "banner shown");
        }

        public void Hide()
        {
            Engine.Record("ads", "banner hidden");
        }

        public void Destroy()
        {
            loaded = false;
            Engine.Record("ads", "banner destroyed");
        }

        /// <summary>A smart banner is 32, 50 or 90 dp high by the screen's height in dp; 0 until loaded.</summary>
        public float GetHeightInPixels()
        {
            if (!loaded)
                return 0f;
            float heightDp = Screen.height * 160f / Screen.dpi;
            float bannerDp = heightDp <= 400f ? 32f : (heightDp <= 720f ? 50f : 90f);
            return (float)Math.Round(bannerDp * Screen.dpi / 160f);
        }
    }
}

namespace StandIn
{
    using System;
    using GoogleMobileAds.Api;

    /// <summary>The ad network's side of the stand-in.</summary>
    public static class Ads
    {
        public const string NoFillSetting = "GOOGLE_ADS_NO_FILL";

        static Ads()
        {
            FromSetting();
            UnityEngine.Engine.Resetting += FromSetting;
        }

        /// <summary>While set, every ad request fails to load.</summary>
        public static bool NoFill { get; set; }

        /// <summary>A host reset keeps what the setting says.</summary>
        private static void FromSetting()
        {
            NoFill = Environment.GetEnvironmentVariable(NoFillSetting) == "1";
        }

        /// <summary>An ad request answers on the next frame: loaded, or failed while NoFill is set.</summary>
        internal static void Load(string what, Action loaded, Action<AdFailedToLoadEventArgs> failed)
        {
            UnityEngine.Engine.Record("ads", "load " + what);
            UnityEngine.Engine.nextFrame.Add(() =>
            {
                if (NoFill)
                    failed(new AdFailedToLoadEventArgs { Message = "No fill" });
                else
                    loaded();
            });
        }
    }
}
