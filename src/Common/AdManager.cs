/*
 * Wraps the Google Mobile Ads SDK for one rewarded video and one bottom smart banner, reporting
 * results through static events. Start picks the ad IDs, initialises the SDK, hooks the
 * rewarded-video callbacks and preloads a video. ShowRewardedVideo records which screen asked and
 * the rewarded callback marks the reward. On close a new video is requested and a coroutine raises
 * the finished event for that screen. ShowOrHideAdBanner creates or destroys the banner according
 * to Utils.ShowAds. A loaded banner goes to BannerAdReceived, which publishes its height in game
 * units, and a failed one falls back to Utils.adDefault and the default height.
 */
using System.Collections;
using System.Collections.Generic;
using GoogleMobileAds.Api;
using UnityEngine;
using System;

namespace Dig.Common
{
    public class AdManager : MonoBehaviour
    {
        private RewardBasedVideoAd rewardBasedVideo;
        private BannerView bannerView;

        /// <summary>
        /// Which caller asked for the video on screen. After the video closes, this decides which
        /// finished event is raised.
        /// </summary>
        private RewardedVideoType NowShowing = RewardedVideoType.None;
        /// <summary>
        /// Set by the rewarded callback, read once the video has closed, then cleared.
        /// </summary>
        private bool RewardEarnt;
        /// <summary>
        /// True after a banner loads and false after a failure. RefreshAd reloads only while it is
        /// false.
        /// </summary>
        private bool BannerShowing = false;

        private string appId = string.Empty;
        private string rewardedVideoAdUnitID = string.Empty;
        private string bannerAdUnitID = string.Empty;

        public enum RewardedVideoType
        {
            None,
            EndOfLevel,
            MenuScreen
        }

        /// <summary>
        /// Each event starts with an empty handler, so raising it with no subscribers cannot throw.
        /// </summary>
        public static event Action RewardedVideoFinished_EndOfLevel = delegate { };
        public static event Action<bool> RewardedVideoFinished_MenuScreen = delegate { };
        public static event Action RewardedVideoReadyToShow = delegate { };

        public static event Action BannerAdSizeChanged = delegate { };
        public static event Action<bool> ShowBannerAdsChanged = delegate { };

        /// <summary>
        /// Banner space in game units, meaning pixels divided by ZoomFactor, published through
        /// BannerAdSizeChanged. ChangeBannerAdHeight keeps it at 0 or above.
        /// </summary>
        public static float BannerAdHeight = 100f;
        /// <summary>
        /// Fallback height used when a banner fails and as the minimum in BannerAdReceived, which
        /// may replace it for tall screens.
        /// </summary>
        public static float DefaultBannerAdHeight = 100f;


        void SetupIDs()
        {
            // Test IDs are used only when both test flags are on.
            if (Utils.TestMode && Utils.TestMode_UseTestAds)
            {
                appId = "ca-app-pub-3940256099942544~3347511713";
                rewardedVideoAdUnitID = "ca-app-pub-3940256099942544/5224354917";
                bannerAdUnitID = "ca-app-pub-3940256099942544/6300978111";
            }
            else
            {
                appId = "ADMOB_APP_ID_PLACEHOLDER";
                rewardedVideoAdUnitID = "ADMOB_REWARDED_VIDEO_AD_UNIT_ID_PLACEHOLDER";
                bannerAdUnitID = "ADMOB_BANNER_AD_UNIT_ID_PLACEHOLDER";
            }
        }

        public void Start()
        {
            // IDs must be set before the SDK is initialised with the app ID and before any request
            // uses the unit IDs.
            SetupIDs();

            MobileAds.Initialize(appId);

            rewardBasedVideo = RewardBasedVideoAd.Instance;

            // Rewarded video Ad callback.
            rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
            rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
            rewardBasedVideo.OnAdOpening += HandleRewardBasedVideoOpened;
            rewardBasedVideo.OnAdStarted += HandleRewardBasedVideoStarted;
            rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
            rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
            rewardBasedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;

            // The handlers are attached above before this first request, so its load result is not
            // missed.
            RequestRewardBasedVideo();
        }

        private void Update()
        {
            // Pressing Q applies the tall-screen default of 240 divided by ZoomFactor, the same
            // value BannerAdReceived picks for such screens.
            if (Input.GetKeyDown(KeyCode.Q))
            {
                DefaultBannerAdHeight = 240f / Utils.ZoomFactor;
                ChangeBannerAdHeight(DefaultBannerAdHeight);
            }
        }

        public void RequestRewardBasedVideo()
        {
            // A request is sent only when no video is loaded, so a ready video is not replaced.
            if (!rewardBasedVideo.IsLoaded())
            {
                AdRequest request = new AdRequest.Builder().Build();
                rewardBasedVideo.LoadAd(request, rewardedVideoAdUnitID);
            }
        }

        public bool IsRewardedVideoReady()
        {
            return rewardBasedVideo.IsLoaded();
        }

        public void ShowRewardedVideo(RewardedVideoType type)
        {
            // Without a loaded video nothing happens, and NowShowing keeps its previous value.
            if (rewardBasedVideo.IsLoaded())
            {
                NowShowing = type;
                // Cleared so a reward from an earlier video is not counted for this one.
                RewardEarnt = false;
                rewardBasedVideo.Show();
            }
        }

        System.Collections.IEnumerator HandleRewardedVideoCompleted()
        {
            // Waits 0.1 s of unscaled time, so the wait ends even when timeScale is 0.
            yield return new WaitForSecondsRealtime(0.1f);
            if (NowShowing == RewardedVideoType.EndOfLevel)
            {
                // The end-of-level path notifies only when the reward was earned, recording the
                // finish time and that the video was watched. The menu path always notifies and
                // passes the reward flag.
                if (RewardEarnt == true)
                {
                    Utils.TimeLastVideoAdFinished = Time.realtimeSinceStartup;
                    Utils.WatchedLastVideoAd = true;
                    if (RewardedVideoFinished_EndOfLevel != null)
                    {
                        RewardedVideoFinished_EndOfLevel();
                    }
                }
            }
            else if (NowShowing == RewardedVideoType.MenuScreen)
            {
                if (RewardedVideoFinished_MenuScreen != null)
                {
                    RewardedVideoFinished_MenuScreen(RewardEarnt);
                }
            }
            RewardEarnt = false;
        }

        private void RequestBanner()
        {
            if (Utils.ShowAds == true)
            {
                // Smart banner anchored at the bottom. Its height is worked out in
                // BannerAdReceived once it loads. A banner from an earlier request is destroyed first.
                if (bannerView != null)
                {
                    bannerView.Destroy();
                }
                bannerView = new BannerView(bannerAdUnitID, AdSize.SmartBanner, AdPosition.Bottom);

                // Handlers go on each new view, so its load result reaches BannerAdReceived or
                // BannerAdFailed.
                bannerView.OnAdLoaded += HandleOnAdLoaded;
                bannerView.OnAdFailedToLoad += HandleOnAdFailedToLoad;
                bannerView.OnAdOpening += HandleOnAdOpened;
                bannerView.OnAdClosed += HandleOnAdClosed;
                bannerView.OnAdLeavingApplication += HandleOnAdLeavingApplication;

                AdRequest request = new AdRequest.Builder().Build();

                bannerView.LoadAd(request);
            }
        }

        /// <summary>
        /// Reuses the existing bannerView, so RequestBanner must already have created it.
        /// </summary>
        private void LoadBanner()
        {
            AdRequest request = new AdRequest.Builder().Build();
            bannerView.LoadAd(request);
        }

        /// <summary>
        /// Hides the default ad, destroys the banner if one exists, then reports a height of 0 to
        /// listeners.
        /// </summary>
        public void DestroyBanner()
        {
            Utils.adDefault.Hide(false);
            if (bannerView != null)
            {
                bannerView.Destroy();
            }

            ChangeBannerAdHeight(0f);
        }

        /// <summary>
        /// Negative heights are clamped to 0. The change event is raised on every call, even when
        /// the value is unchanged.
        /// </summary>
        private void ChangeBannerAdHeight(float newHeight)
        {
            if (newHeight < 0)
            {
                BannerAdHeight = 0;
            }
            else
            {
                BannerAdHeight = newHeight;
            }

            if (BannerAdSizeChanged != null)
            {
                BannerAdSizeChanged();
            }
        }

        public void ShowOrHideAdBanner()
        {
            Debug.Log("ShowOrHideAdBanner");

            // An exception here is logged, and ShowBannerAdsChanged is still raised.
            try
            {
                if (Utils.ShowAds == true)
                {
                    RequestBanner();
                }
                else
                {
                    DestroyBanner();
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }

            if (ShowBannerAdsChanged != null)
            {
                ShowBannerAdsChanged(Utils.ShowAds);
            }
        }

        /// <summary>
        /// Reloads the current banner only after a failure, or before any load has succeeded.
        /// </summary>
        public void RefreshAd()
        {
            if(BannerShowing == false)
            {
                LoadBanner();
            }
        }

        /// <summary>
        /// Works out how much screen the banner and any navigation bar take, in game units. If that
        /// differs from the current height it is published, then the default ad is swapped for the
        /// banner.
        /// </summary>
        public void BannerAdReceived()
        {
            if (bannerView != null)
            {
                float navBarHeight = 0f;
                float systemUIHeight = 0f;
                BannerShowing = true;

                // Firstly calculate the height of the nav bar (non-gestured iPhones, non-notched phones)
                if (Display.main.systemHeight > Screen.height)
                {
                    // Example: systemHeight 2340, Screen.height 2214 and ZoomFactor 2 give 63
                    // units.
                    navBarHeight = (Display.main.systemHeight - Screen.height) / Utils.ZoomFactor;
                }

                // On some devices, there is a bug where the height in pixels is 0. In this case, calculate from the dpi and size of screen
                systemUIHeight = bannerView.GetHeightInPixels();

                // A reported height of 0 or less is replaced by an estimate in density-independent
                // units when the DPI is known.
                if (systemUIHeight <= 0)
                {
                    if (Screen.dpi > 0)
                    {
                        float bannerHeightDP = 50f;
                        // Tall screens, with a height of at least 2050 and a ratio above 1.8, take
                        // 90 dp directly.
                        if (Utils.ScreenHeight >= 2050 && Utils.ScreenRatio > 1.8)
                        {
                            bannerHeightDP = 90f;
                        }
                        else
                        {
                            // Otherwise the screen height in dp picks the size: above 720 gives
                            // 90, above 400 gives 50, else 32. Example: 1280 pixels at 320 dpi is
                            // 640 dp, so 50 dp.
                            float screenHeightDP = (Utils.ScreenHeight * 160f) / Screen.dpi;

                            if (screenHeightDP > 720)
                            {
                                bannerHeightDP = 90;
                            }
                            else if (screenHeightDP > 400)
                            {
                                bannerHeightDP = 50;
                            }
                            else
                            {
                                bannerHeightDP = 32;
                            }
                        }

                        // Converts dp to pixels: 50 dp at 320 dpi gives 100 pixels.
                        float dpiHeight = bannerHeightDP * (Screen.dpi / 160f);

                        // Logged once per player, and only when the estimate is more than 10
                        // pixels above the reported height.
                        if (Utils.playerData.LoggedCalculatedAdHeight == false && dpiHeight - 10f > systemUIHeight)
                        {
                            Utils.LogEvent("Using Calculated Ad Height", "Model", SystemInfo.deviceModel);
                            Utils.playerData.LoggedCalculatedAdHeight = true;
                        }

                        // systemUIHeight is 0 or below here, so the estimate wins.
                        systemUIHeight = Mathf.Max(dpiHeight, systemUIHeight);
                    }
                    else
                    {
                        // Without a DPI the height stays at 0 or below and the defaults further
                        // down apply. The missing DPI is logged once per player.
                        if (Utils.playerData.LoggedMissingScreenDPI == false)
                        {
                            Utils.LogEvent("Unknown Screen DPI", "Model", SystemInfo.deviceModel);
                            Utils.playerData.LoggedMissingScreenDPI = true;
                        }
                    }
                }

                // Converts pixels to game units.
                systemUIHeight = systemUIHeight / Utils.ZoomFactor;

                // Reached when no banner height could be found. The default is then recomputed
                // from the screen size.
                if (systemUIHeight <= 0)
                {
                    DefaultBannerAdHeight = 100f;
                    if (Utils.ScreenHeight > 2050 && Utils.ScreenRatio > 1.8)
                    {
                        // iPhone X, XR, XS, XS Max and 11 Pro Max
                        if (Utils.ScreenHeight > 2800f)
                        {
                            DefaultBannerAdHeight = 290f / Utils.ZoomFactor; // 290
                        }
                        else
                        {
                            DefaultBannerAdHeight = 240f / Utils.ZoomFactor;
                        }

                        // Logged once per player when the tall-screen default is over 100 units
                        // and more than 10 above the banner height.
                        if (DefaultBannerAdHeight > 100f && DefaultBannerAdHeight - 10f > systemUIHeight && Utils.playerData.LoggedModifiedAdHeight == false)
                        {
                            Utils.LogEvent("Using Modified Ad Height", "Model", SystemInfo.deviceModel);
                            Utils.playerData.LoggedModifiedAdHeight = true;
                        }
                    }
                }

                // Takes the larger of banner height and default, plus the navigation bar. Example:
                // banner 50, default 100 and nav 63 give 163.
                float navPlusSystem = Mathf.Max(systemUIHeight, DefaultBannerAdHeight) + navBarHeight;
                // Math.Round with 0 digits rounds halves to the nearest even number, so 62.5
                // becomes 62.
                navPlusSystem = (float)Math.Round(navPlusSystem, 0);

                // Listeners are notified only when the rounded height differs from the current
                // one.
                if (navPlusSystem != BannerAdHeight)
                {
                    ChangeBannerAdHeight(navPlusSystem);
                }

                // The default ad is hidden before the banner is shown.
                Utils.adDefault.Hide(true);
                bannerView.Show();
            }
        }

        /// <summary>
        /// On failure the default ad is shown in the banner's place, the default height is
        /// published and the banner is hidden.
        /// </summary>
        public void BannerAdFailed()
        {
            BannerShowing = false;
            Utils.adDefault.Show();       
            ChangeBannerAdHeight(DefaultBannerAdHeight);
            bannerView.Hide();
        }

        #region Rewarded Videos

        /// <summary>
        /// Tells listeners a video can now be shown.
        /// </summary>
        public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
        {
            Debug.Log("HandleRewardBasedVideoLoaded");
            if (RewardedVideoReadyToShow != null)
            {
                RewardedVideoReadyToShow();
            }
        }

        public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
        {
            Debug.Log("HandleRewardBasedVideoFailedToLoad");
        }

        public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
        {
            Debug.Log("HandleRewardBasedVideoOpened");
        }

        public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
        {
            Debug.Log("HandleRewardBasedVideoStarted");
        }

        /// <summary>
        /// A new video is requested at once so the next one can load, and the coroutine then raises
        /// the finished event.
        /// </summary>
        public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
        {
            Debug.Log("HandleRewardBasedVideoClosed");
            RequestRewardBasedVideo();
            StartCoroutine(HandleRewardedVideoCompleted());
        }

        /// <summary>
        /// Only records the reward. Listeners are notified after the video closes.
        /// </summary>
        public void HandleRewardBasedVideoRewarded(object sender, Reward args)
        {
            Debug.Log("HandleRewardBasedVideoRewarded");

            RewardEarnt = true;
        }

        public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
        {
            Debug.Log("HandleRewardBasedVideoLeftApplication");
        }
        #endregion

        #region Banners Ads

        /// <summary>
        /// Banner load success and failure go to BannerAdReceived and BannerAdFailed, while the
        /// other banner handlers only log.
        /// </summary>
        public void HandleOnAdLoaded(object sender, EventArgs args)
        {
            Debug.Log("HandleOnAdLoaded");
            BannerAdReceived();
        }

        public void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
        {
            Debug.Log("HandleOnAdFailedToLoad");
            BannerAdFailed();
        }

        public void HandleOnAdOpened(object sender, EventArgs args)
        {
            Debug.Log("HandleOnAdOpened");
        }

        public void HandleOnAdClosed(object sender, EventArgs args)
        {
            Debug.Log("HandleOnAdClosed");
        }

        public void HandleOnAdLeavingApplication(object sender, EventArgs args)
        {
            Debug.Log("HandleOnAdLeavingApplication");
        }
        #endregion
    }
}
