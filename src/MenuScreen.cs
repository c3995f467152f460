/*
 * Runs the front-end scene, where a title screen and a main menu share one scene and are swapped
 * by parking the hidden one at (-5000, -5000). The main menu holds a level select whose pages
 * slide sideways; page 1 to 5 get generated level buttons and page 0 is where survival unlocks and
 * survival returns land. Awake builds the level buttons and subscribes to global ad, currency and
 * castle events. Start hides the overlays, fills the labels and takes either the first-entry title
 * path or the return-from-game path, which may queue an unlock, rate-me or offer popup and an
 * animation for the level just played. All tk2d button presses reach one handler that dispatches
 * by GameObject name. Choosing a level writes shared Utils state, and the loading screen's finish
 * event then switches scene.
 */
using UnityEngine;
using System;
using TMPro;
using Dig.Common;


namespace Dig
{
    /// <summary>
    /// Lives for one menu scene. Every handler it adds to static Utils, AdManager, IAPManager and
    /// loading-screen events is removed again in OnDestroy, so the global events do not keep
    /// calling a destroyed screen.
    /// </summary>
    public class MenuScreen : MonoBehaviour {
            
        public tk2dCamera MainCamera;
        public tk2dCamera BackgroundCamera;
        public TitleScreen TitleScreen;	
        public GameObject MainMenu;
        public GameObject Prefab_LevelButton;
        public NewsScreen NewsScreen;
        public SettingsScreen SettingsScreen;
        public InfoScreen InfoScreen;
        public UpgradeScreen UpgradeScreen;
        public BuildScreen BuildScreen;
        /// <summary>
        /// Shared popup for the chapter and survival unlock notices and for the one-time build
        /// welcome. UnlockScreenText is switched to the right localization term before each Show.
        /// </summary>
        public PopupDialog UnlockScreen;
        public PopupDialog RateMeScreen;
        public PopupDialog QuitScreen;
        public I2.Loc.Localize UnlockScreenText;
        /// <summary>
        /// Enabled or disabled only by UpdateOfferButtons. Its sprite changes between castle art
        /// and shop art to match the offer held in iapDialog.ActiveSpecialOffer.
        /// </summary>
        public GameObject SpecialOfferButton;
        public GameObject VideoOfferButton;
        public WeatherScript WeatherScript;

        public TextMeshPro StarsLabel;		
        public TextMeshPro RelicsLabel;		
        public TextMeshPro DiamondsLabel;
        /// <summary>
        /// Moved left by UpdateDiamondsLabel as the diamond count gains digits, and hidden in Start
        /// until the player has seen a diamond.
        /// </summary>
        public tk2dSprite DiamondPlusSprite;
        public tk2dSprite StarsProgressSprite;		
        public GameObject ShopButton;

        /// <summary>
        /// Each outline label shows the same text as the label above it, drawn as a second copy, so
        /// every text update writes both.
        /// </summary>
        public TextMeshPro StarsLabelOutline;	
        public TextMeshPro RelicsLabelOutline;		
        public TextMeshPro DiamondsLabelOutline;

        public TextMeshPro SurvivalTitle;
        public GameObject SurvivalStats;
        public TextMeshPro SurvivalHighestScore;
        public TextMeshPro SurvivalHighestScoreOutline;
        public TextMeshPro SurvivalHighestScoreLabel;
        public TextMeshPro SurvivalHighestWave;
        public TextMeshPro SurvivalHighestWaveOutline;
        public TextMeshPro SurvivalHighestWaveLabel;
        public TextMeshPro SurvivalLastScore;
        public TextMeshPro SurvivalLastScoreOutline;
        public TextMeshPro SurvivalLastScoreLabel;
        public tk2dSprite SurvivalSmallShield1;
        public tk2dSprite SurvivalSmallShield2;
        /// <summary>
        /// Only one of the unlock, play-now and description labels is meant to show at a time;
        /// HandleAdsAndSurvivalLock chooses among them from the survival unlock and the survival
        /// high score.
        /// </summary>
        public GameObject SurvivalUnlockLabel;	
        public GameObject SurvivalPlayNowLabel;
        public GameObject SurvivalDescriptionLabel;

        public GameObject MM_Leaderboards;		
        public GameObject MM_SurvivalShield;
        public GameObject MM_Survival;
        public GameObject LevelButtonParent;
        /// <summary>
        /// Level buttons are created only under indexes 1 to 5, which get 15, 15, 15, 15 and 12
        /// buttons. Page navigation wraps across the whole array, so index 0 sits both before page
        /// 1 and after the last page.
        /// </summary>
        public GameObject[] LevelPages;
        public GameObject LevelNavParent;
        public tk2dSprite PrevLevelPageButton;
        public tk2dSprite NextLevelPageButton;
        /// <summary>
        /// One dot per page, indexed like LevelPages. Start reads indexes 0 to 5, so at least six
        /// must be assigned.
        /// </summary>
        public tk2dSprite[] LevelPageButtons;

        public GameObject UpgradeAlertSprite;
        public GameObject BuildAlertSprite;

        public GameObject ShopComingSoonLabel;
            
        public GameObject UpgradesAvailableMessageBox;	
        public I2.Loc.Localize UpgradesAvailableMessageLabel;

        public GameObject StartHereLabel;

        public ParticleSystem NextLevelEffect;

        public tk2dCameraAnchor BottomNav;

        /// <summary>
        /// Set in Start and consumed by the next Update, so the GameHub login call runs one frame
        /// after the scene starts rather than inside Start.
        /// </summary>
        private bool attemptAutoLogin = false;

        /// <summary>
        /// Records a news popup that arrived while the title was still animating.
        /// HandleTitleFinishedAnimation shows the news and clears this flag.
        /// </summary>
        private bool popupNewsAfterSplash = false;

        /// <summary>
        /// False until the player leaves the title screen, or true at once when coming back from a
        /// level. UpdateOfferButtons shows neither offer button while it is false.
        /// </summary>
        private bool pressedStart = false;

        /// <summary>
        /// The button of the level just played, when CreateLevelButtons prepared it to animate the
        /// change in its data. It is cleared as soon as its animation starts, so the animation runs
        /// at most once.
        /// </summary>
        private LevelButton levelButtonToAnimate = null;

        /// <summary>
        /// -1 means no page has been shown yet. Because it matches no real page, the first
        /// NavigateLevelSelect call never takes the same-page early return.
        /// </summary>
        private int currentLevelPage = -1;
        private bool popupSpecialOffer = false;
        /// <summary>
        /// Each flag is read once in Awake from the first level of its page. Levels 16, 31, 46 and
        /// 61 open pages 2 to 5 because pages hold 15 levels each.
        /// </summary>
        private bool page2Unlocked = false;
        private bool page3Unlocked = false;
        private bool page4Unlocked = false;
        private bool page5Unlocked = false;

        /// <summary>
        /// Counts down from 1 to 0 while a page slide runs. Any value above zero both drives the
        /// slide in Update and blocks a new animated navigation.
        /// </summary>
        private float LSAnimation_Counter = 0.0f;
        /// <summary>
        /// Slide endpoints for LevelButtonParent's x. The start is +800 or -800 depending on
        /// direction, and the end is always 0.
        /// </summary>
        private float LSAnimation_StartX = 0.0f;
        private float LSAnimation_EndX = 0.0f;

        void Awake()
        {
            // Marks the game as out of play while the menu scene is active; LoadLevel's path back
            // into a level runs through the PreGame scene.
            Dig.Common.Utils.InGame = false;

            Screen.orientation = ScreenOrientation.Portrait;
            // Resets the time scale to normal speed, in case the scene was entered while time was
            // slowed or paused.
            Time.timeScale = 1f;

            MainCamera.ZoomFactor = Dig.Common.Utils.ZoomFactor;
            // Taller screens zoom the background a little further so it still fills the view. For
            // example, a ratio of 2.05 falls in the second branch and adds 0.03, while 2.3 adds
            // 0.13. The main camera always uses the plain zoom factor.
            if (Dig.Common.Utils.ScreenRatio < 2.0)
            {
                BackgroundCamera.ZoomFactor = Dig.Common.Utils.ZoomFactor;
            }
            else if (Dig.Common.Utils.ScreenRatio <= 2.1)
            {
                BackgroundCamera.ZoomFactor = Dig.Common.Utils.ZoomFactor + 0.03f;
            }
            else
            {
                BackgroundCamera.ZoomFactor = Dig.Common.Utils.ZoomFactor + 0.13f;
            }

            // Checks for null before reading Unlocked, so a save without an entry for that level
            // counts its page as locked.
            page2Unlocked = Dig.Common.Utils.playerSave.LevelData[16] != null && Dig.Common.Utils.playerSave.LevelData[16].Unlocked;
            page3Unlocked = Dig.Common.Utils.playerSave.LevelData[31] != null && Dig.Common.Utils.playerSave.LevelData[31].Unlocked;
            page4Unlocked = Dig.Common.Utils.playerSave.LevelData[46] != null && Dig.Common.Utils.playerSave.LevelData[46].Unlocked;
            page5Unlocked = Dig.Common.Utils.playerSave.LevelData[61] != null && Dig.Common.Utils.playerSave.LevelData[61].Unlocked;

            // Lets the menu show news that was queued while the title animation was playing, once
            // that animation ends.
            TitleScreen.TitleFinishedAnimation += HandleTitleFinishedAnimation;

            Common.AdManager.ShowBannerAdsChanged += HandleShowAdsChanged;
            Common.AdManager.BannerAdSizeChanged += HandleAdSizeChanged;
            Common.AdManager.RewardedVideoFinished_MenuScreen += AdManager_RewardedVideoFinished_MenuScreen;
            Common.AdManager.RewardedVideoReadyToShow += AdManager_RewardedVideoReadyToShow;

            Common.Utils.HasJewellerChanged += HandleHasJewellerChanged;
            Common.Utils.DiamondsUpdated += HandleDiamondsUpdated;
            Common.Utils.SelectedCastleChanged += HandleSelectedCastleChanged;

            // FindGameObjectsWithTag returns only active objects, so a tagged button that is
            // inactive when Awake runs is never wired and its presses are ignored.
            foreach (GameObject button in GameObject.FindGameObjectsWithTag("MainMenuButton"))
            {
                button.GetComponent<tk2dButton>().ButtonPressedEvent += HandleButtonPressedEvent;			
            }
            // The page dots are wired separately and go through the same name switch, where they
            // match the MM_Page0 to MM_Page5 cases.
            for (int x = 0; x < LevelPageButtons.Length; x++)
            {
                LevelPageButtons[x].gameObject.GetComponent<tk2dButton>().ButtonPressedEvent += HandleButtonPressedEvent;			
            }
            // Runs in Awake, before Start, so levelButtonToAnimate is already known when Start
            // decides whether to play the level-button animation.
            CreateLevelButtons();
        }

        void OnDestroy()
        {
            // Mirrors the subscriptions made in Awake, Start and LoadLevel. Removing a handler
            // that was never added, such as the loading handler when no level was chosen, has no
            // effect on a C# event.
            Common.AdManager.ShowBannerAdsChanged -= HandleShowAdsChanged;
            Common.AdManager.BannerAdSizeChanged -= HandleAdSizeChanged;
            Common.AdManager.RewardedVideoFinished_MenuScreen -= AdManager_RewardedVideoFinished_MenuScreen;
            Common.AdManager.RewardedVideoReadyToShow -= AdManager_RewardedVideoReadyToShow;

            Dig.Common.Utils.HasJewellerChanged -= HandleHasJewellerChanged;
            Dig.Common.Utils.DiamondsUpdated -= HandleDiamondsUpdated;
            Dig.Common.Utils.socialUtils.LoginComplete -= HandleLoginComplete;
            Dig.Common.Utils.loadingScreen.LoadingFinishedAnimating -= HandleLoadingFinishedAnimating;

            Dig.Common.Utils.shopScreen.iapDialog.PopupScript.PopupClosed -= PopupScript_PopupClosed_ReadyToAnimateLevelButton;
            Dig.Common.Utils.SelectedCastleChanged -= HandleSelectedCastleChanged;
            Dig.Common.IAPManager.IAPManagerInitialized -= IAPManager_IAPManagerInitialized;
            
        }


        // Use this for initialization
        void Start () {

            // Lets the device sleep normally again on the menu.
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            // Reset on every menu scene load. This is the only place in this class that lowers the
            // consecutive-watch count, so the cap in UpdateOfferButtons is reached again only
            // after the scene reloads.
            Dig.Common.Utils.VideoOffer_ConsectutiveWatches = 0;

            // A player who has no stars on level 1 is treated as having already seen the build
            // screen, so new players do not get the build alert.
            if (Dig.Common.Utils.playerSave.SeenBuildIceCastle == false && Dig.Common.Utils.playerSave.LevelData[1].Stars == 0)
            {
                Dig.Common.Utils.playerSave.SeenBuildIceCastle = true;
            }

            // Passing false hides each overlay at once, with no animation, so nothing is seen
            // closing when the scene opens.
            this.UpgradeScreen.Hide(false);
            this.NewsScreen.Hide(false);
            Dig.Common.Utils.loadingScreen.Hide(false);
            UnlockScreen.Hide(false);
            RateMeScreen.Hide(false);
            QuitScreen.Hide(false);
            UpgradeAlertSprite.SetActive(false);
            // The build alert appears only for players who have not yet seen the build screen.
            BuildAlertSprite.SetActive(!Dig.Common.Utils.playerSave.SeenBuildIceCastle);
            // Lays out the menu for the current ad state and the survival lock before any labels
            // are filled.
            HandleAdsAndSurvivalLock();
            SetupUpgradesAvailableMessageBox();
            SpecialOfferButton.gameObject.SetActive(false);
            VideoOfferButton.gameObject.SetActive(false);
                    
            // These subscriptions are added in Start, not Awake, and removed in OnDestroy. The
            // three PopupClosed hooks let the pending level-button animation start once whichever
            // of these popups is closed.
            Dig.Common.IAPManager.IAPManagerInitialized += IAPManager_IAPManagerInitialized;
            Dig.Common.Utils.socialUtils.LoginComplete += HandleLoginComplete;
            RateMeScreen.PopupClosed += PopupScript_PopupClosed_ReadyToAnimateLevelButton;
            UnlockScreen.PopupClosed += PopupScript_PopupClosed_ReadyToAnimateLevelButton;
            Dig.Common.Utils.shopScreen.iapDialog.PopupScript.PopupClosed += PopupScript_PopupClosed_ReadyToAnimateLevelButton;

            // Page 0 and page 1 are always enabled. Page 0's dot shows a child sprite instead of a
            // text label, which is why its last argument is false.
            UpdatePageButton(LevelPageButtons[0], true, "Menu_LS_Nav_Page", "Menu_LS_Nav_Page_Locked", false);
            UpdatePageButton(LevelPageButtons[1], true, "Menu_LS_Nav_Page", "Menu_LS_Nav_Page_Locked", true);
            UpdatePageButton(LevelPageButtons[2], page2Unlocked, "Menu_LS_Nav_Page", "Menu_LS_Nav_Page_Locked", true);
            UpdatePageButton(LevelPageButtons[3], page3Unlocked, "Menu_LS_Nav_Page", "Menu_LS_Nav_Page_Locked", true);
            UpdatePageButton(LevelPageButtons[4], page4Unlocked, "Menu_LS_Nav_Page", "Menu_LS_Nav_Page_Locked", true);
            UpdatePageButton(LevelPageButtons[5], page5Unlocked, "Menu_LS_Nav_Page", "Menu_LS_Nav_Page_Locked", true);


            // Until a diamond has been seen, the shop button's tk2dButton component is destroyed
            // so it cannot be pressed, the plus sprite is hidden, and the stars progress bar moves
            // up 4 units to fill the gap.
            if (Dig.Common.Utils.playerSave.SeenDiamond == false)
            {
                Destroy(ShopButton.GetComponent<tk2dButton>());
                DiamondPlusSprite.gameObject.SetActive(false);
                StarsProgressSprite.transform.localPosition += new Vector3(0, 4, 0);
            }

            // Covers the case where the IAP manager finished starting before the subscription
            // above was made.
            if (Dig.Common.Utils.iapManager.IsInitialized())
            {
                IAPManager_IAPManagerInitialized();
            }
                    
            // The coming-soon label shows only in beta mode, which is also the mode in which the
            // MM_Shop case ignores presses.
            ShopComingSoonLabel.gameObject.SetActive(Dig.Common.Utils.BetaMode);		

            // The label values come from Utils helpers that return ready-made percent strings.
            StarsLabel.text = Dig.Common.Utils.GetTotalStarsPercentString();
            StarsLabelOutline.text = StarsLabel.text;		
            RelicsLabel.text = Dig.Common.Utils.GetTotalRelicsPercentString();
            RelicsLabelOutline.text = RelicsLabel.text;
                    
            UpdateDiamondsLabel();
                    
            SurvivalHighestScore.text = Dig.Common.Utils.playerData.SurvivalHighestScore.ToString();
            SurvivalHighestScoreOutline.text = SurvivalHighestScore.text;
            SurvivalHighestWave.text = Dig.Common.Utils.playerData.SurvivalHighestWave.ToString();
            SurvivalHighestWaveOutline.text = SurvivalHighestWave.text;
            SurvivalLastScore.text = Dig.Common.Utils.playerData.SurvivalLastScore.ToString();
            SurvivalLastScoreOutline.text = SurvivalLastScore.text;

            NewsScreen.NewsFinishedLoading += HandleNewsFinishedLoading;

            // The start-here hint is shown only while level 1 has no stars.
            StartHereLabel.SetActive(Dig.Common.Utils.playerSave.LevelData[1].Stars == 0);
                    
            // ActiveLevelNumber is set only when a level or survival is chosen, so null here means
            // no level has been picked in this run and the title screen is shown instead of
            // returning to the menu.
            if (Dig.Common.Utils.ActiveLevelNumber == null)
            {
                Dig.Common.Utils.applicationLogTime = DateTime.Now;	
                        
                Dig.Common.Utils.adDefault.Hide(false);

                NewsScreen.DownloadAndLoadNews();	
                        
                NavigateToTitleScreen();
                TitleScreen.Animate(true);
                        
                if (Dig.Common.Utils.playerData.AutoGameHubLogin)
                {
                    attemptAutoLogin = true;
                }
                else
                {
                    attemptAutoLogin = false;
                }
                        
                // Opens on the page that holds the next level. For example, a highest completed
                // level of 37 is below 45, so page 3 opens. Once all 72 levels are done, page 0
                // opens instead.
                int HighestLevelCompleted = Dig.Common.Utils.playerSave.GetHighestLevelCompleted();
                if (HighestLevelCompleted < 15)
                {
                    NavigateLevelSelect(1, false, false);
                }
                else if (HighestLevelCompleted < 30)
                {
                    NavigateLevelSelect(2, false, false);
                }
                else if (HighestLevelCompleted < 45)
                {
                    NavigateLevelSelect(3, false, false);
                }
                else if (HighestLevelCompleted < 60)
                {
                    NavigateLevelSelect(4, false, false);
                }
                else if (HighestLevelCompleted < 72)
                {
                    NavigateLevelSelect(5, false, false);
                }
                else
                {
                    NavigateLevelSelect(0, false, false);
                }
                        
            }
            else
            {
                // Back from a level: the news is loaded with LoadNews rather than downloaded
                // again, and the player counts as already past the title.
                NewsScreen.LoadNews();
                pressedStart = true;
                        
                // This is the only call that passes true, so only a return to the menu can set the
                // special-offer popup flag and move the refresh date forward.
                UpdateOfferButtons(true);
                Dig.Common.Utils.adManager.RequestRewardBasedVideo();
                        
                // Opens on the page of the level just played. For example, level 33 is at least
                // 31, so page 3 opens; survival (-1) opens page 0; and levels 1 to 15 open page 1.
                if (Dig.Common.Utils.ActiveLevelNumber != null && Dig.Common.Utils.ActiveLevelNumber < 0)
                {
                    NavigateLevelSelect(0, false, false);
                }
                else if (Dig.Common.Utils.ActiveLevelNumber != null && Dig.Common.Utils.ActiveLevelNumber >= 61)
                {
                    NavigateLevelSelect(5, false, false);
                }
                else if (Dig.Common.Utils.ActiveLevelNumber != null && Dig.Common.Utils.ActiveLevelNumber >= 46)
                {
                    NavigateLevelSelect(4, false, false);
                }
                else if (Dig.Common.Utils.ActiveLevelNumber != null && Dig.Common.Utils.ActiveLevelNumber >= 31)
                {
                    NavigateLevelSelect(3, false, false);
                }
                else if (Dig.Common.Utils.ActiveLevelNumber != null && Dig.Common.Utils.ActiveLevelNumber >= 16)
                {
                    NavigateLevelSelect(2, false, false);
                }				
                else
                {
                    NavigateLevelSelect(1, false, false);
                }
                        
                NavigateToMainMenu();
                // Shows the loading screen instantly and then hides it with its animation, so the
                // return appears to fade out of the loading cover.
                Dig.Common.Utils.loadingScreen.Show(false);
                Dig.Common.Utils.loadingScreen.Hide(true);
                // false starts the title in its non-animating state, because the title is not seen
                // on this path.
                TitleScreen.Animate(false);

                // Clears the flag set on the title path, so Update does not attempt a GameHub
                // login when returning from a level.
                attemptAutoLogin = false;
                    
                // At most one popup is queued per return, in this order: an unlock notice, then
                // the review request, then a special offer, then the level-button animation. When
                // an unlock notice wins, the level-button animation waits for that popup to close.
                // In beta mode none of the last three is started here.
                if (!CheckForUnlockScreenPopup(1.0f))
                {
                    if (!Dig.Common.Utils.BetaMode)
                    {				
                        // The review request needs review asking still on, more than 1800 seconds
                        // played, and a notable result: a survival run (-1), three stars, or a
                        // relic.
                        if (Dig.Common.Utils.playerData.RequestReview && Dig.Common.Utils.playerData.SecondsPlayed > 1800 && (Dig.Common.Utils.ActiveLevelNumber == -1 || Dig.Common.Utils.lastResult_Stars == 3 || Dig.Common.Utils.lastResult_GotRelic))
                        {
                            // Before the postponement date set by CloseRateMeLater, the same
                            // lower-priority choices as below are tried instead.
                            if (DateTime.Now > Dig.Common.Utils.playerData.RequestReviewDate)
                            {
                                RateMeScreen.Show(true, 1.0f);
                            }
                            else if (SpecialOfferButton.gameObject.activeSelf && popupSpecialOffer)
                            {
                                StartCoroutine(Dig.Common.Utils.shopScreen.ShowSpecialOfferDialogWithDelay(1.0f));
                            }
                            else if (levelButtonToAnimate != null && levelButtonToAnimate.WaitingToAnimate)
                            {
                                levelButtonToAnimate.StartAnimation(1.5f);				
                                levelButtonToAnimate = null;
                            }
                        }
                        else if (SpecialOfferButton.gameObject.activeSelf && popupSpecialOffer)
                        {
                            StartCoroutine(Dig.Common.Utils.shopScreen.ShowSpecialOfferDialogWithDelay(1.0f));
                        }
                        else if (levelButtonToAnimate != null && levelButtonToAnimate.WaitingToAnimate)
                        {
                            levelButtonToAnimate.StartAnimation(1.5f);				
                            levelButtonToAnimate = null;
                        }
                    }

                }
                    
                        
                    
            }
                        
            // Played on both paths.
            Dig.Common.Utils.gameAudioManager.PlayMusic(GameAudioManager.MusicTrack.Menu);
        }
                
        /// <summary>
        /// UpdateOfferButtons checks IsInitialized first, so no offer button can appear until this
        /// runs.
        /// </summary>
        private void IAPManager_IAPManagerInitialized()
        {
            UpdateOfferButtons(false);
        }

        /// <summary>
        /// Starts the animation waiting from the last level after a 0.2 second delay, and clears
        /// the reference so a second popup closing does not restart it.
        /// </summary>
        private void PopupScript_PopupClosed_ReadyToAnimateLevelButton(object sender, EventArgs e) 
        {
            if (levelButtonToAnimate != null && levelButtonToAnimate.WaitingToAnimate)
            {
                levelButtonToAnimate.StartAnimation(0.2f);				
                levelButtonToAnimate = null;
            }
        }

        // Update is called once per frame
        void Update ()
        {
            // Clearing the flag before the call makes the login attempt run only once, even if the
            // login takes several frames.
            if (attemptAutoLogin)
            {
                attemptAutoLogin = false;
                Dig.Common.Utils.socialUtils.LoginToGameHub(false, false, false);
            }

            if (LSAnimation_Counter > 0)
            {
                // Counts down at twice real time, so a slide takes about half a second. The
                // counter is clamped at 0 so the final frame uses an exact value.
                LSAnimation_Counter -= (Time.deltaTime * 2f);
                if (LSAnimation_Counter < 0)
                {
                    LSAnimation_Counter = 0;
                }
                // Eases the parent's x between the two slide endpoints as the counter falls from 1
                // to 0, keeping y and z.
                LevelButtonParent.transform.localPosition = new Vector3(Mathfx.Hermite(LSAnimation_EndX, LSAnimation_StartX, LSAnimation_Counter), LevelButtonParent.transform.localPosition.y, LevelButtonParent.transform.localPosition.z);
            }

            // On Android the Escape key code also reports the system back button.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                HandleBackButton();
            }

        }

        /// <summary>
        /// Records when the app was paused and, on resume, fetches fresh news if the pause lasted
        /// more than 10 minutes. For example, a resume 11 minutes after pausing downloads the news
        /// again, while a resume after 5 minutes does not.
        /// </summary>
        void OnApplicationPause(bool isPausing)
        {
            if (isPausing == true)
            {
                Dig.Common.Utils.applicationPausedTime = DateTime.Now;
            }
            else
            {
                if (DateTime.Now > Dig.Common.Utils.applicationPausedTime.AddMinutes(10))
                {
                    NewsScreen.DownloadAndLoadNews();	
                }
            }
            // Music is paused or resumed only when the music setting is on.
            if (Dig.Common.Utils.playerData.PlayMusic)
            {
                if (isPausing == true)
                {
                    Dig.Common.Utils.gameAudioManager.PauseMusicOnAppExit();
                }
                else
                {
                    Dig.Common.Utils.gameAudioManager.UnpauseMusicOnAppEntry();
                }
            }
            // Called on both pause and resume so playing time can be added up.
            Dig.Common.Utils.LogSecondsPlayed(isPausing);
        }
                
        /// <summary>
        /// A news popup requested during the title animation is postponed until
        /// HandleTitleFinishedAnimation; otherwise it opens at once.
        /// </summary>
        private void HandleNewsFinishedLoading(bool popupRequested)
        {
            if (popupRequested)
            {
                if (TitleScreen.Animating)
                {
                    popupNewsAfterSplash = true;
                }
                else
                {
                    NewsScreen.Show(true);
                }
            }	
        }

        private void HandleDiamondsUpdated(object sender, EventArgs e)
        {
            UpdateDiamondsLabel();
        }

        /// <summary>
        /// Moves the plus sprite further left as the count gets longer. For example, 250 has 3
        /// characters and puts it at -55, 1200 puts it at -65, and 15000 puts it at -75.
        /// </summary>
        private void UpdateDiamondsLabel()
        {
            DiamondsLabel.text = Dig.Common.Utils.playerData.Diamonds.ToString();
            DiamondsLabelOutline.text = DiamondsLabel.text;

            if (DiamondsLabel.text.Length <= 3)
            {
                DiamondPlusSprite.transform.localPosition = new Vector3(-55, DiamondPlusSprite.transform.localPosition.y, DiamondPlusSprite.transform.localPosition.z);
            }
            else if (DiamondsLabel.text.Length <= 4)
            {
                DiamondPlusSprite.transform.localPosition = new Vector3(-65, DiamondPlusSprite.transform.localPosition.y, DiamondPlusSprite.transform.localPosition.z);
            }
            else
            {						
                DiamondPlusSprite.transform.localPosition = new Vector3(-75, DiamondPlusSprite.transform.localPosition.y, DiamondPlusSprite.transform.localPosition.z);
            }
        }

        /// <summary>
        /// After a successful login, opens whichever UI the login was started for, with
        /// achievements taking priority over leaderboards. A failed login does nothing here.
        /// </summary>
        private void HandleLoginComplete(bool loginSuccessful, bool showAchievementsUI, bool showLeaderboardUI)
        {
            if (loginSuccessful)
            {
                if (showAchievementsUI)
                {					
                    Dig.Common.Utils.socialUtils.ShowAchievementsUI(false);
                }
                else if (showLeaderboardUI)
                {
                    Dig.Common.Utils.socialUtils.ShowLeaderboardUI(false);
                }
            }
        }


        /// <summary>
        /// Dispatches on the pressed button's GameObject name, so renaming a button in the scene
        /// silently stops its action. Names that match no case are ignored.
        /// </summary>
        private void HandleButtonPressedEvent(tk2dButton source)
        {
            switch (source.name)
            {
                case "TS_News":
                    Dig.Common.Utils.gameAudioManager.PlayMenuSound(GameAudioManager.MenuSoundEffect.ButtonPage);
                    Dig.Common.Utils.LogEvent("View Title News");
                    NewsScreen.Show(false);
                    break;

                // pressedStart is set before UpdateOfferButtons runs, so the offer buttons can
                // appear. Passing false keeps a special offer from popping up on this press.
                case "TS_StartButton":
                    pressedStart = true;
                    Dig.Common.Utils.gameAudioManager.PlayMenuSound(GameAudioManager.MenuSoundEffect.Button);
                    NavigateToMainMenu();
                    UpdateOfferButtons(false);
                    break;

                case "TS_Facebook":
                    Dig.Common.Utils.OpenURL("Title", "https://www.facebook.com/ExampleGamesStudio");
                    break;

                case "TS_Twitter":
                    Dig.Common.Utils.OpenURL("Info", "https://twitter.com/examplegamesstudio");
                    break;

                case "TS_Settings":
                    Dig.Common.Utils.LogEvent("View Title Settings");
                    SettingsScreen.Show(true);
                    break;

                case "TS_Info":
                    Dig.Common.Utils.LogEvent("View Title Info");
                    InfoScreen.Show(true);
                    break;


                case "MM_Leaderboards":
                    Dig.Common.Utils.LogEvent("Show Survival Leaderboard", "Source is Menu", "1", true);
                    Dig.Common.Utils.socialUtils.ShowLeaderboardUI(true);
                    break;
                case "MM_Back":
                    Dig.Common.Utils.gameAudioManager.PlayMenuSound(GameAudioManager.MenuSoundEffect.ButtonSmall);
                    NavigateToTitleScreen();
                    break;
                case "MM_Settings":
                    Dig.Common.Utils.LogEvent("View Level Select Settings");
                    SettingsScreen.Show(true);
                    break;
                case "MM_NextLevelPage":
                    Dig.Common.Utils.gameAudioManager.PlayMenuSound(GameAudioManager.MenuSoundEffect.Button);
                    // Steps past the ends wrap around: NavigateLevelSelect turns page 6 into 0 and
                    // page -1 into the last page. The navigation arrows are disabled where the
                    // next page is locked.
                    NavigateLevelSelect(currentLevelPage + 1, true, true);
                    break;
                case "MM_PreviousLevelPage":
                    Dig.Common.Utils.gameAudioManager.PlayMenuSound(GameAudioManager.MenuSoundEffect.Button);
                    NavigateLevelSelect(currentLevelPage - 1, true, true);
                    break;

                case "MM_Upgrades":
                    Dig.Common.Utils.gameAudioManager.PlayMenuSound(GameAudioManager.MenuSoundEffect.Button);
                    Dig.Common.Utils.LogEvent("View Level Select Upgrades");
                    UpgradeScreen.Show();
                    break;
                // In beta mode the shop press does nothing, not even a sound.
                case "MM_Shop":
                    if (Dig.Common.Utils.BetaMode == false)
                    {
                        Dig.Common.Utils.gameAudioManager.PlayMenuSound(GameAudioManager.MenuSoundEffect.Button);
                        Dig.Common.Utils.shopScreen.Show(true);
                        Dig.Common.Utils.LogEvent("View Level Select Shop");
                    }
                    break;
                case "MM_Build":
                    Dig.Common.Utils.gameAudioManager.PlayMenuSound(GameAudioManager.MenuSoundEffect.Button);

                    // The build welcome is shown at most once. The flag is set on both branches,
                    // and players whose handled purchases mention a castle, the jeweller or ad
                    // removal skip the message.
                    if (!Dig.Common.Utils.playerSave.SeenBuildWelcome) 
                    {
                        // IAPsHandled is turned into an upper-case string, so the checks below
                        // find the product words wherever they appear in it, in any case.
                        string iaps = Dig.Common.Utils.playerData.IAPsHandled.ToString().ToUpper();
                        if (iaps.Contains("CASTLE") || iaps.Contains("JEWELLER") || iaps.Contains("REMOVEADS"))
                        {
                            Dig.Common.Utils.playerSave.SeenBuildWelcome = true;
                        }
                        else
                        {
                            Dig.Common.Utils.playerSave.SeenBuildWelcome = true;
                            UnlockScreenText.SetTerm("Build/Welcome");
                            UnlockScreen.Show(true, 0.2f);
                        }
                    }
                    
                    // The build screen opens on every press. When the welcome popup is queued, it
                    // appears over the build screen after a 0.2 second delay.
                    BuildScreen.Show(true);
                    Dig.Common.Utils.LogEvent("View Level Select Build");
                    break;
                case "MM_Help":
                    Dig.Common.Utils.gameAudioManager.PlayMenuSound(GameAudioManager.MenuSoundEffect.Button);
                    Dig.Common.Utils.LogEvent("View Level Select Encyclopedia");
                    Dig.Common.Utils.helpScreen.Show(true);
                    break;
                case "MM_Achievements":
                    Dig.Common.Utils.gameAudioManager.PlayMenuSound(GameAudioManager.MenuSoundEffect.Button);
                    // Logged-in players see the GameHub achievements, and everyone else sees the
                    // in-game achievements screen.
                    if (Dig.Common.Utils.socialUtils.IsLoggedIntoGameHub())
                    {									
                        Dig.Common.Utils.LogEvent("View Level Select Achievements", "Page Launched", "GameHub");
                        Dig.Common.Utils.socialUtils.ShowAchievementsUI(false);
                    }
                    else
                    {						
                        Dig.Common.Utils.LogEvent("View Level Select Achievements", "Page Launched", "In-Game");
                        Dig.Common.Utils.achievementsScreen.Show(true);
                    }
                    break;
                // Both the survival text button and the survival shield start survival the same
                // way.
                case "MM_Survival":
                    Dig.Common.Utils.gameAudioManager.PlayMenuSound(GameAudioManager.MenuSoundEffect.Button); 
                    HandleSurvivalButton();
                    break;
                
                case "MM_Page0":
                    Dig.Common.Utils.gameAudioManager.PlayMenuSound(GameAudioManager.MenuSoundEffect.ButtonSmall);
                    NavigateLevelSelect(0, true, true);
                    break;
                case "MM_Page1":
                    Dig.Common.Utils.gameAudioManager.PlayMenuSound(GameAudioManager.MenuSoundEffect.ButtonSmall);
                    NavigateLevelSelect(1, true, true);
                    break;
                case "MM_Page2":
                    Dig.Common.Utils.gameAudioManager.PlayMenuSound(GameAudioManager.MenuSoundEffect.ButtonSmall);
                    NavigateLevelSelect(2, true, true);
                    break;
                case "MM_Page3":
                    Dig.Common.Utils.gameAudioManager.PlayMenuSound(GameAudioManager.MenuSoundEffect.ButtonSmall);
                    NavigateLevelSelect(3, true, true);
                    break;
                case "MM_Page4":
                    Dig.Common.Utils.gameAudioManager.PlayMenuSound(GameAudioManager.MenuSoundEffect.ButtonSmall);
                    NavigateLevelSelect(4, true, true);
                    break;
                case "MM_Page5":
                    Dig.Common.Utils.gameAudioManager.PlayMenuSound(GameAudioManager.MenuSoundEffect.ButtonSmall);									
                    NavigateLevelSelect(5, true, true);
                    break;

                case "MM_SurvivalShield":
                    Dig.Common.Utils.gameAudioManager.PlayMenuSound(GameAudioManager.MenuSoundEffect.Button);
                    HandleSurvivalButton();
                    break;

                case "SpecialOfferButton":
                    Dig.Common.Utils.shopScreen.ShowSpecialOfferDialog();
                    Dig.Common.Utils.LogEvent("Special Offer Clicked", true);
                    break;

                case "VideoOfferButton":
                    Dig.Common.Utils.adManager.ShowRewardedVideo(Common.AdManager.RewardedVideoType.MenuScreen);
                    break;

                    
                // After closing the upgrade screen, the alert and the message box are rechecked,
                // because spending stars or relics can change both.
                case "US_Close":
                    this.UpgradeScreen.Hide(true);
                    UpgradeAlertSprite.SetActive(this.UpgradeScreen.CanAffordUpgrades());
                    SetupUpgradesAvailableMessageBox();
                    break;
                        
                case "NS_CloseButton":
                    this.NewsScreen.Hide(true);
                    break;
                // All three news buttons hand over the item attached to their NewsButton
                // component.
                case "NS_NewsButton1":
                    HandleNewsButton(source.GetComponent<NewsButton>().GetNewsItem());
                    break;
                case "NS_NewsButton2":
                    HandleNewsButton(source.GetComponent<NewsButton>().GetNewsItem());
                    break;
                case "NS_NewsButtonLarge":
                    HandleNewsButton(source.GetComponent<NewsButton>().GetNewsItem());
                    break;
                case "Unlock_OK":
                    CloseUnlockScreen();
                    break;

                // Closing the rate-me popup counts as Later, but is logged as Cancel.
                case "RateMe_Close":
                    CloseRateMeLater("Cancel");
                    break;		        
                case "RateMe_OK":
                    CloseRateMeOK();
                    break;
                case "RateMe_Later":
                    CloseRateMeLater("Later");
                    break;
                case "RateMe_Never":
                    CloseRateMeNever();
                    break;
                case "QuitScreen_Close":
                    QuitScreen.Hide(true);
                    break;
                case "QuitScreen_No":
                    QuitScreen.Hide(true);
                    break;
                case "QuitScreen_Yes":
                    QuitGame(); 
                    break;
            }
        }

        /// <summary>
        /// Only unlocked buttons are wired to this handler, in CreateLevelButtons, so the level
        /// number set here always belongs to an unlocked level.
        /// </summary>
        private void HandleLevelButtonPressedEvent(tk2dButton source)
        {
            LevelButton levelButton = source.GetComponent<LevelButton>();
            Dig.Common.Utils.ActiveLevelNumber = levelButton.LevelData.LevelNumber;
            LoadLevel();
        }
        private void HandleSurvivalButton()
        {
            // -1 is the level number used for survival. LoadLevel, Start and the review check all
            // test for it.
            Dig.Common.Utils.ActiveLevelNumber = -1;
            LoadLevel();
        }

        /// <summary>
        /// A web link takes priority over an in-game link. In-game links other than STORE and
        /// FEEDBACK do nothing but are still logged, and a null item is neither acted on nor
        /// logged.
        /// </summary>
        private void HandleNewsButton(global::Common.NewsItem newsItem)
        {
            if (newsItem != null)
            {
                if (newsItem.URLLink != null && newsItem.URLLink != string.Empty)
                {
                    Dig.Common.Utils.OpenURL("News", newsItem.URLLink);
                }
                else if (newsItem.InGameLink != null && newsItem.InGameLink != string.Empty)
                {
                    // ToUpper makes the comparison ignore case.
                    if (newsItem.InGameLink.ToUpper() == "STORE")
                    {
                        // Hides the news without animation before opening the shop, so the two
                        // overlays never appear together.
                        NewsScreen.Hide(false);
                        Dig.Common.Utils.shopScreen.Show(true);
                    }
                    else if (newsItem.InGameLink.ToUpper() == "FEEDBACK")
                    {
                        Dig.Common.Utils.EmailFeedback();
                    }
                }
                Dig.Common.Utils.LogEvent("News Item Clicked", "ID", newsItem.ID.ToString(), true);
            }
        }
                
        /// <summary>
        /// Only the screen's position is changed; neither screen is deactivated. HandleBackButton
        /// tells which screen is showing by checking which one sits at (0, 0).
        /// </summary>
        private void NavigateToTitleScreen()
        {
            MainMenu.transform.localPosition = new Vector3(-5000f, -5000f, MainMenu.transform.localPosition.z);
            TitleScreen.transform.localPosition = new Vector3(0f, 0f, TitleScreen.transform.localPosition.z);	
            Dig.Common.Utils.LogEvent("View Title");
        }

        private void NavigateToMainMenu()
        {
            TitleScreen.transform.localPosition = new Vector3(-5000f, -5000f, TitleScreen.transform.localPosition.z);
            MainMenu.transform.localPosition = new Vector3(0f, 0f, MainMenu.transform.localPosition.z);

            // Logs the page index that is current when the menu appears. On the return path Start
            // has already chosen that page.
            Dig.Common.Utils.LogEvent("View Level Select - Page " + currentLevelPage.ToString());
            UpgradeAlertSprite.SetActive(this.UpgradeScreen.CanAffordUpgrades());
            // The bounce position is reset so an alert that was hidden restarts its bounce from
            // its rest position.
            if (UpgradeAlertSprite.activeSelf)
            {
                UpgradeAlertSprite.GetComponent<BounceScript>().ResetPosition();
            }
            if (BuildAlertSprite.activeSelf)
            {
                BuildAlertSprite.GetComponent<BounceScript>().ResetPosition();
            }
        }
        /// <summary>
        /// Shows the given page and updates the page dots, the arrows and the weather. With animate
        /// set, the level area slides in from one side; otherwise it jumps to the page. Animated
        /// calls are ignored while a slide is still running, and a call for the page already shown
        /// does nothing.
        /// </summary>
        private void NavigateLevelSelect(int pageNumber, bool logEvent, bool animate)
        {
            if (animate && LSAnimation_Counter > 0)
            {
                return;
            }
            if (pageNumber == currentLevelPage)
            {
                return;
            }
            // The direction is worked out before wrapping. For example, pressing next on page 5
            // asks for page 6, which wraps to 0 but still slides in from the right; pressing
            // previous on page 0 asks for -1, which becomes the last page and slides from the
            // left.
            bool movingRight = (currentLevelPage < pageNumber);

            if (pageNumber > LevelPages.Length - 1)
            {
                pageNumber = 0;
            }
            else if (pageNumber < 0)
            {
                pageNumber = LevelPages.Length - 1;
            }

            // Every page is moved off to the far right (x 9999) first, so only the chosen page is
            // left at x 0.
            for (int x = 0; x < LevelPages.Length; x++)
            {
                LevelPages[x].transform.localPosition = new Vector3(9999, LevelPages[pageNumber].transform.localPosition.y, LevelPages[pageNumber].transform.localPosition.z);
            }
            LevelPages[pageNumber].transform.localPosition = new Vector3(0, LevelPages[pageNumber].transform.localPosition.y, LevelPages[pageNumber].transform.localPosition.z);

            if (animate)
            {
                // Example of a move to the right: the parent starts at x 800 with the old page
                // placed at -800 inside it, so the old page stays where it was on screen. As
                // Update slides the parent to 0, the old page leaves to the left and the new page
                // arrives in the centre.
                LSAnimation_Counter = 1;
                LSAnimation_EndX = 0;
                LSAnimation_StartX = (movingRight == true ? 800 : -800);

                LevelButtonParent.transform.localPosition = new Vector3(LSAnimation_StartX, LevelButtonParent.transform.localPosition.y, LevelButtonParent.transform.localPosition.z);
                LevelPages[currentLevelPage].transform.localPosition = new Vector3(-LSAnimation_StartX, LevelPages[pageNumber].transform.localPosition.y, LevelPages[pageNumber].transform.localPosition.z);

            }
            else
            {
                // A jump also cancels any slide still running, so Update stops moving the parent.
                LSAnimation_Counter = 0;
                LevelButtonParent.transform.localPosition = new Vector3(0, LevelButtonParent.transform.localPosition.y, LevelButtonParent.transform.localPosition.z);
            }

            // Dots whose button is disabled are skipped, so locked pages keep their locked sprite
            // and never show the active one.
            for (int x = 0; x < LevelPageButtons.Length; x++)
            {
                if (LevelPageButtons[x].GetComponent<tk2dButton>().enabled)
                {
                    LevelPageButtons[x].SetSprite(x == pageNumber ? "Menu_LS_Nav_Page_Active" : "Menu_LS_Nav_Page");
                }
            }


            // The new page is stored only after the slide setup above, which needs the index of
            // the old page.
            currentLevelPage = pageNumber;

            UpdateNextPreviousButtons();

            // The animate flag is passed on, so the weather changes the same way the page does,
            // either animated or at once.
            WeatherScript.ChangeWeather(animate, pageNumber);

            if (logEvent)
            {
                Dig.Common.Utils.LogEvent("View Level Select - Page " + currentLevelPage.ToString());
            }

        }

        /// <summary>
        /// Each arrow is enabled only when the page it leads to is unlocked. From page 0, previous
        /// wraps to page 5 and so needs page5Unlocked; from page 5, next wraps to page 0 and is
        /// always enabled.
        /// </summary>
        private void UpdateNextPreviousButtons()
        {

            switch (currentLevelPage)
            {
                case 0:
                    UpdateNavButton(PrevLevelPageButton, page5Unlocked, "Menu_LS_Nav_Left", "Menu_LS_Nav_Locked");
                    UpdateNavButton(NextLevelPageButton, true, "Menu_LS_Nav_Right", string.Empty);
                    break;

                case 1:
                    UpdateNavButton(PrevLevelPageButton, true, "Menu_LS_Nav_Left", "Menu_LS_Nav_Locked");
                    UpdateNavButton(NextLevelPageButton, page2Unlocked, "Menu_LS_Nav_Right", "Menu_LS_Nav_Locked");
                    break;
                case 2:
                    UpdateNavButton(PrevLevelPageButton, true, "Menu_LS_Nav_Left", string.Empty);
                    UpdateNavButton(NextLevelPageButton, page3Unlocked, "Menu_LS_Nav_Right", "Menu_LS_Nav_Locked");
                    break;
                case 3:
                    UpdateNavButton(PrevLevelPageButton, page2Unlocked, "Menu_LS_Nav_Left", "Menu_LS_Nav_Locked");
                    UpdateNavButton(NextLevelPageButton, page4Unlocked, "Menu_LS_Nav_Right", "Menu_LS_Nav_Locked");
                    break;
                case 4:
                    UpdateNavButton(PrevLevelPageButton, page3Unlocked, "Menu_LS_Nav_Left", "Menu_LS_Nav_Locked");
                    UpdateNavButton(NextLevelPageButton, page5Unlocked, "Menu_LS_Nav_Right", "Menu_LS_Nav_Locked");
                    break;
                case 5:
                    UpdateNavButton(PrevLevelPageButton, page4Unlocked, "Menu_LS_Nav_Left", "Menu_LS_Nav_Locked");
                    UpdateNavButton(NextLevelPageButton, true, "Menu_LS_Nav_Right", "Menu_LS_Nav_Locked");
                    break;
            }
        }

        /// <summary>
        /// The sprite shows whether the arrow is locked, and disabling the tk2dButton component
        /// stops presses, so a locked arrow cannot be pressed.
        /// </summary>
        private void UpdateNavButton(tk2dSprite button, bool enabled, string enabledSprite, string disabledSprite)
        {
            button.SetSprite(enabled ? enabledSprite : disabledSprite);
            button.GetComponent<tk2dButton>().enabled = enabled; 
        }
        /// <summary>
        /// Apart from the sprite and the button state, hides or shows the dot's child: the
        /// TextMeshPro label for numbered pages, or the first child's sprite for page 0.
        /// </summary>
        private void UpdatePageButton(tk2dSprite button, bool enabled, string enabledSprite, string disabledSprite, bool childIsLabel)
        {
            button.SetSprite(enabled ? enabledSprite : disabledSprite);
            button.GetComponent<tk2dButton>().enabled = enabled;
            if (childIsLabel)
            {
                button.GetComponentInChildren<TextMeshPro>().gameObject.SetActive(enabled);
            }
            else
            {
                button.transform.GetChild(0).GetComponent<tk2dSprite>().gameObject.SetActive(enabled);
            }
        }

        /// <summary>
        /// Lays out each page as a 3 by 5 grid. The columns are at x -140, 0 and 140 and the rows
        /// step down 120 units from y 0. Pages 1 to 4 hold levels 1 to 60 and page 5 holds levels
        /// 61 to 72.
        /// </summary>
        private void CreateLevelButtons()
        {
            // The next level is one past the highest completed, so with 9 levels done the effect
            // is placed on button 10.
            int nextLevel = Dig.Common.Utils.playerSave.GetHighestLevelCompleted() + 1;

            bool nextLevelFound = false;
            int levelNumber = 1;
            for (int page = 1; page <= 5; page++)
            {
                for (int row = 0; row < 5; row++)
                {
                    for (int column = -1; column <= 1; column++)
                    {

                        // Skipping the top row of page 5 leaves that page with 12 buttons. The
                        // skip happens before levelNumber is incremented, so no level numbers are
                        // skipped.
                        if (page == 5 && row == 0) { continue; }

                        // create level button							
                        LevelButton levelButton = Instantiate(Prefab_LevelButton).GetComponent<LevelButton>();
                        // Parenting each button to its page makes the button move whenever
                        // NavigateLevelSelect moves that page.
                        levelButton.transform.parent = LevelPages[page].transform;
                        levelButton.transform.localPosition = new Vector3((column) * 140, row * -120, 0);
                        levelButton.name = "LevelButton_" + levelNumber;

                        // The level played last has its button set up with the snapshot taken in
                        // LoadLevel and the current save data, so the button can animate from the
                        // old values to the new ones. Start or a popup closing later starts that
                        // animation.
                        if (Dig.Common.Utils.currentLevelOriginalData != null && Dig.Common.Utils.currentLevelOriginalData.LevelNumber == levelNumber)
                        {
                            levelButton.PrepToAnimateLevelData(Dig.Common.Utils.currentLevelOriginalData, Dig.Common.Utils.playerSave.LevelData[levelNumber]);
                            levelButtonToAnimate = levelButton;
                        }
                        else
                        {
                            levelButton.SetLevelData(Dig.Common.Utils.playerSave.LevelData[levelNumber]);						
                        }

                        if (nextLevel == levelNumber)
                        {							
                            // The next-level effect is moved onto the chosen button, so it moves
                            // with that button's page.
                            NextLevelEffect.transform.parent = levelButton.transform;
                            NextLevelEffect.transform.localPosition = new Vector3(0, -10, 1);		
                            nextLevelFound = true;
                        }

                        // Locked buttons are created but get no press handler, so pressing them
                        // does nothing.
                        if (levelButton.LevelData.Unlocked == true)
                        {
                            levelButton.GetComponent<tk2dButton>().ButtonPressedEvent += HandleLevelButtonPressedEvent;
                        }				

                        levelNumber++;
                    }
                }
            }
            // When no button matches, for example once all 72 levels are done and the next level
            // is 73, the effect is hidden.
            if (nextLevelFound == false)
            {
                NextLevelEffect.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Saves a LevelData built from the chosen level's current save entry, so the menu can
        /// animate changes when it comes back. Survival stores null instead. The scene change
        /// itself waits for the loading screen's animation to finish.
        /// </summary>
        private void LoadLevel()
        {
            if (Dig.Common.Utils.ActiveLevelNumber == -1)
            {
                Dig.Common.Utils.currentLevelOriginalData = null;
            }
            else
            { 
                Dig.Common.Utils.currentLevelOriginalData = new Dig.Common.LevelData(Dig.Common.Utils.playerSave.LevelData[(int)Dig.Common.Utils.ActiveLevelNumber]);
            }
            // Subscribing before Show makes sure the finish event, whenever it fires, reaches this
            // screen. OnDestroy removes the handler.
            Dig.Common.Utils.loadingScreen.LoadingFinishedAnimating += HandleLoadingFinishedAnimating;
            Dig.Common.Utils.loadingScreen.Show(true); 
        }

        void HandleLoadingFinishedAnimating()
        {
            Dig.Common.Utils.ChangeScene(Dig.Common.Utils.Scenes.PreGame,false);
        }
        private void HandleHasJewellerChanged(object sender, EventArgs e)
        {
            UpdateOfferButtons(false);
        }
        private void HandleSelectedCastleChanged(object sender, EventArgs e)
        {
            UpdateOfferButtons(false);
        }

        private void HandleShowAdsChanged(bool showAds)
        {
            HandleAdsAndSurvivalLock();
        }

        private void HandleAdSizeChanged()
        {
            // With ads showing, the bottom navigation is raised by the banner's height; otherwise
            // it keeps a fixed 25-pixel margin.
            BottomNav.AnchorOffsetPixels = new Vector2(0, (bool)Dig.Common.Utils.ShowAds == true ? Dig.Common.AdManager.BannerAdHeight : 25);
        }

        /// <summary>
        /// The video button is hidden first. A video that gives no reward then only leads to
        /// UpdateOfferButtons deciding whether to show the button again.
        /// </summary>
        private void AdManager_RewardedVideoFinished_MenuScreen(bool rewardEarnt)
        {	
            VideoOfferButton.SetActive(false);
            if (rewardEarnt)
            {				
                Dig.Common.Utils.playerData.VideoAdOffersWatched++;
                Dig.Common.Utils.VideoOffer_ConsectutiveWatches++;

                // Once the allowed number of watches is reached, the button is held back for
                // VideoOffer_WaitTime minutes. For example, with 1 watch allowed and a 15-minute
                // wait, the first watch starts a 15-minute cooldown. Start resets the count, so
                // the button can return only after both the cooldown has ended and the menu scene
                // has reloaded.
                if (Dig.Common.Utils.VideoOffer_ConsectutiveWatches >= Dig.Common.Utils.VideoOffer_AllowedConsectutiveWatches)
                {					
                    Dig.Common.Utils.VideoOffer_EndCooldownTime = DateTime.Now.AddMinutes(Dig.Common.Utils.VideoOffer_WaitTime);
                }

                // The three-in-a-row event is logged once per player; the saved flag stops it
                // being logged again.
                if (Dig.Common.Utils.VideoOffer_ConsectutiveWatches == 3 && Dig.Common.Utils.playerData.VideoAdOffersWatchedThreeInARow == false)
                {
                    Dig.Common.Utils.playerData.VideoAdOffersWatchedThreeInARow = true;
                    Dig.Common.Utils.LogEvent("Video Offers - 3 Consecutive", true);
                }

                // Analytics events are logged only at these exact totals, each with the current
                // watched percentage.
                if (Dig.Common.Utils.playerData.VideoAdOffersWatched == 1)
                {
                    Dig.Common.Utils.LogEvent("Video Offers - Watched 1", "Precent Watched", Dig.Common.Utils.GetVideoOffersWatchedPercentRoundedInt().ToString(), true);
                }
                else if (Dig.Common.Utils.playerData.VideoAdOffersWatched == 5)
                {
                    Dig.Common.Utils.LogEvent("Video Offers - Watched 5", "Precent Watched", Dig.Common.Utils.GetVideoOffersWatchedPercentRoundedInt().ToString(), true);
                }
                else if (Dig.Common.Utils.playerData.VideoAdOffersWatched == 10)
                {
                    Dig.Common.Utils.LogEvent("Video Offers - Watched 10", "Precent Watched", Dig.Common.Utils.GetVideoOffersWatchedPercentRoundedInt().ToString(), true);
                }
                else if (Dig.Common.Utils.playerData.VideoAdOffersWatched == 50)
                {
                    Dig.Common.Utils.LogEvent("Video Offers - Watched 50", "Precent Watched", Dig.Common.Utils.GetVideoOffersWatchedPercentRoundedInt().ToString(), true);
                }
                else if (Dig.Common.Utils.playerData.VideoAdOffersWatched == 100)
                {
                    Dig.Common.Utils.LogEvent("Video Offers - Watched 100", "Precent Watched", Dig.Common.Utils.GetVideoOffersWatchedPercentRoundedInt().ToString(), true);
                }
                else if (Dig.Common.Utils.playerData.VideoAdOffersWatched == 1000)
                {
                    Dig.Common.Utils.LogEvent("Video Offers - Watched 1000", "Precent Watched", Dig.Common.Utils.GetVideoOffersWatchedPercentRoundedInt().ToString(), true);
                }

                // Each rewarded video gives 50 diamonds, and the success dialog shows the same
                // amount.
                Dig.Common.Utils.AddDiamonds(50, true);
                Dig.Common.Utils.shopScreen.iapDialog.ShowSuccessVideoDiamonds(50);	
            }
            // Runs whether or not a reward was earned, so the video button can be shown again if
            // another video is ready and the limits allow it.
            UpdateOfferButtons(false);
        }

        void AdManager_RewardedVideoReadyToShow()
        {
            UpdateOfferButtons(false);
        }

        /// <summary>
        /// Positions the level area, the page navigation and the survival page for whether a banner
        /// ad is showing, then sets up the survival labels, shields and colours for its lock state.
        /// It runs from Start and whenever the ad setting changes.
        /// </summary>
        private void HandleAdsAndSurvivalLock()
        {
            LevelButtonParent.transform.localPosition = new Vector3(LevelButtonParent.transform.localPosition.x, (bool)Dig.Common.Utils.ShowAds == true ? 320 : 290, LevelButtonParent.transform.localPosition.z);		
            LevelNavParent.transform.localPosition = new Vector3(LevelNavParent.transform.localPosition.x, (bool)Dig.Common.Utils.ShowAds == true ? -245 : -300, LevelNavParent.transform.localPosition.z);
            NextLevelPageButton.transform.localPosition = new Vector3(NextLevelPageButton.transform.localPosition.x, (bool)Dig.Common.Utils.ShowAds == true ? 55 : 45, NextLevelPageButton.transform.localPosition.z);
            PrevLevelPageButton.transform.localPosition = new Vector3(PrevLevelPageButton.transform.localPosition.x, (bool)Dig.Common.Utils.ShowAds == true ? 55 : 45, PrevLevelPageButton.transform.localPosition.z);

            // Also moves the bottom navigation, so a change in the ad setting adjusts both the
            // layout and the bottom offset.
            HandleAdSizeChanged();
                    
            SurvivalTitle.transform.localPosition = new Vector3(0,(bool)Dig.Common.Utils.ShowAds == true ? 0 : 35, SurvivalTitle.transform.localPosition.z);
            SurvivalStats.transform.localPosition = new Vector3(0,(bool)Dig.Common.Utils.ShowAds == true ? 0 : 20, SurvivalStats.transform.localPosition.z);				
                    
            // Survival counts as played once it is unlocked and has a high score above zero. Its
            // description and play-now prompt then give way to the last-score line.
            bool survivalPlayedOnce = Dig.Common.Utils.playerSave.Unlocked_Survival && Dig.Common.Utils.playerData.SurvivalHighestScore > 0;
                    
            SurvivalDescriptionLabel.SetActive(!survivalPlayedOnce);
            SurvivalUnlockLabel.SetActive(!survivalPlayedOnce && !Dig.Common.Utils.playerSave.Unlocked_Survival);
            SurvivalPlayNowLabel.SetActive(!survivalPlayedOnce && Dig.Common.Utils.playerSave.Unlocked_Survival);				
            SurvivalLastScoreLabel.gameObject.SetActive(survivalPlayedOnce);			
            SurvivalLastScore.gameObject.SetActive(survivalPlayedOnce);			
                    
            SurvivalSmallShield1.SetSprite(Dig.Common.Utils.playerSave.Unlocked_Survival ? "Menu_Survival_Shield_Small" : "Menu_Survival_Shield_Small_Locked");
            SurvivalSmallShield2.SetSprite(Dig.Common.Utils.playerSave.Unlocked_Survival ? "Menu_Survival_Shield_Small" : "Menu_Survival_Shield_Small_Locked");
            
            // Locked survival greys its stats out to 0.6; unlocked survival uses white values with
            // green labels.
            SurvivalHighestScore.color = (Dig.Common.Utils.playerSave.Unlocked_Survival ? new Color(1, 1, 1) : new Color(0.6f, 0.6f, 0.6f));
            SurvivalHighestScoreLabel.color = (Dig.Common.Utils.playerSave.Unlocked_Survival ? new Color(0.694f, 0.882f, 0.224f) : new Color(0.6f, 0.6f, 0.6f));
            SurvivalHighestWave.color = (Dig.Common.Utils.playerSave.Unlocked_Survival ? new Color(1, 1, 1) : new Color(0.6f, 0.6f, 0.6f));
            SurvivalHighestWaveLabel.color = (Dig.Common.Utils.playerSave.Unlocked_Survival ? new Color(0.694f, 0.882f, 0.224f) : new Color(0.6f, 0.6f, 0.6f));
                    
            // Destroying the shield's tk2dButton component stops presses on the locked shield, and
            // the survival text button is hidden. The stats then move down 20 units.
            if (Dig.Common.Utils.playerSave.Unlocked_Survival == false)
            {
                MM_Survival.SetActive(false);
                Destroy(MM_SurvivalShield.GetComponent<tk2dButton>());
                SurvivalStats.transform.localPosition += new Vector3(0,-20, 0);
            }
        }
                
        
        
        private void HandleTitleFinishedAnimation(object sender, EventArgs e)
        {
            // Ads are marked as no longer delayed once the title animation ends.
            Dig.Common.Utils.SetDelayedAdsOff();
            if (popupNewsAfterSplash)
            {
                popupNewsAfterSplash = false;
                NewsScreen.Show(true);
            }
        }
        
        
        
        
        /// <summary>
        /// Decides whether the special-offer and rewarded-video buttons are shown, and which offer
        /// is active. Passing true also lets a refresh date that has passed start a new offer cycle
        /// and ask for a popup. That popup is shown by Start on a return from a level.
        /// </summary>
        private void UpdateOfferButtons(bool allowPopupCheck)
        {
            // Offers show only when IAP has started, the game is not in beta, the player has left
            // the title, and the date that blocks special offers has passed.
            if (Dig.Common.Utils.iapManager.IsInitialized() && Dig.Common.Utils.BetaMode == false && pressedStart && DateTime.Now > Dig.Common.Utils.playerData.DontAllowSpecialOfferBeforeThisDate)
            {
                // Both offers also need level 10 to be unlocked. The castle offer is available
                // only if the player owns none of the three castles.
                bool jewellerOfferAvailable = ((bool)Dig.Common.Utils.HasJeweller == false) && Dig.Common.Utils.playerSave.LevelData[10].Unlocked;
                bool castleOfferAvailable = ((bool)Dig.Common.Utils.HasCastle1 == false) && ((bool)Dig.Common.Utils.HasCastle2 == false) && ((bool)Dig.Common.Utils.HasCastle3 == false) && Dig.Common.Utils.playerSave.LevelData[10].Unlocked;

                // A passed refresh date counts only when popups are allowed in this call.
                bool pastRefreshDate = allowPopupCheck && DateTime.Now > Dig.Common.Utils.playerData.ShowSpecialOfferRefreshDate;
                if (jewellerOfferAvailable || castleOfferAvailable)
                {
                    if (pastRefreshDate)
                    {
                        Dig.Common.Utils.playerData.ShowSpecialOfferRefreshDate = DateTime.Now.AddDays(2);
                        // The counter cycles 1, 2, 3, 1, and so on. For example, a counter of 3
                        // goes to 4 and is reset to 1. The first time it is set, it starts at 3 if
                        // level 20 is unlocked, otherwise at 2 when level 10 is unlocked.
                        if (Dig.Common.Utils.playerData.SpecialOfferShowCounter > 0)
                        {
                            Dig.Common.Utils.playerData.SpecialOfferShowCounter++;
                            if (Dig.Common.Utils.playerData.SpecialOfferShowCounter > 3)
                            {
                                Dig.Common.Utils.playerData.SpecialOfferShowCounter = 1;
                            }
                        }
                        else if (Dig.Common.Utils.playerSave.LevelData[20].Unlocked)
                        {
                            Dig.Common.Utils.playerData.SpecialOfferShowCounter = 3;
                            Dig.Common.Utils.playerData.SeenSpecialOffer1 = true;
                        }
                        else if (Dig.Common.Utils.playerSave.LevelData[10].Unlocked)
                        {
                            Dig.Common.Utils.playerData.SpecialOfferShowCounter = 2;
                            Dig.Common.Utils.playerData.SeenSpecialOffer1 = true;
                        }
                        else
                        {
                            Dig.Common.Utils.playerData.SpecialOfferShowCounter = 1;
                        }
                    }

                    // The castle offer (2) is chosen when the jeweller offer is unavailable, which
                    // here means the castle one is, or when the castle offer is available and the
                    // counter is 3. Otherwise the jeweller offer (1) is chosen.
                    if (jewellerOfferAvailable == false || (castleOfferAvailable && (Dig.Common.Utils.playerData.SpecialOfferShowCounter == 3)))
                    {
                        SpecialOfferButton.GetComponent<tk2dSprite>().SetSprite("Menu_Nav_Offer_Castle");
                        Dig.Common.Utils.shopScreen.iapDialog.ActiveSpecialOffer = 2;
                        if (pastRefreshDate)
                        {
                            // A popup is requested only at a refresh, and only when ads are on or
                            // the player has not yet seen this offer.
                            if (Dig.Common.Utils.ShowAds || (Dig.Common.Utils.playerData.SeenSpecialOffer2 == false))
                            {
                                popupSpecialOffer = true;
                            }
                        }
                    }
                    else
                    {
                        SpecialOfferButton.GetComponent<tk2dSprite>().SetSprite("Menu_Nav_Shop");
                        Dig.Common.Utils.shopScreen.iapDialog.ActiveSpecialOffer = 1;
                        if (pastRefreshDate)
                        {
                            if (Dig.Common.Utils.ShowAds || (Dig.Common.Utils.playerData.SeenSpecialOffer1 == false))
                            {
                                popupSpecialOffer = true;
                            }
                        }
                    }

                    SpecialOfferButton.gameObject.SetActive(true);
                    // The label sits 2 units lower for offer 1, which uses the shop art, than for
                    // the castle offer.
                    SpecialOfferButton.transform.Find("SpecialOfferLabel").localPosition = new Vector3(0, (Dig.Common.Utils.shopScreen.iapDialog.ActiveSpecialOffer == 1 ? -46 : -44), -0.1f);
                }
                else
                {
                    SpecialOfferButton.gameObject.SetActive(false);
                }
            }
            else
            {
                SpecialOfferButton.gameObject.SetActive(false);
            }


            bool showVideoOfferButton = false;
            // The video button needs a ready rewarded video. It is anchored lower, at -315, when
            // the special-offer button is showing, and higher, at -190, when it is not.
            if (pressedStart && Dig.Common.Utils.adManager != null && Dig.Common.Utils.adManager.IsRewardedVideoReady())
            {
                VideoOfferButton.GetComponent<tk2dCameraAnchor>().AnchorOffsetPixels = new Vector2(VideoOfferButton.GetComponent<tk2dCameraAnchor>().AnchorOffsetPixels.x, (SpecialOfferButton.activeSelf ? -315 : -190));
                // Test mode can force the button to show, skipping the category and cooldown
                // checks.
                if (Dig.Common.Utils.TestMode && Dig.Common.Utils.TestMode_ForceShowVideoAds)
                {
                    showVideoOfferButton = true;
                }
                else
                {
                    // SetVideoOfferCategory sets the watch cap and the wait time from the player's
                    // purchases, progress and watch rate, just before the check below uses them.
                    SetVideoOfferCategory(Dig.Common.Utils.HasPurchasedAnyIAP(), Dig.Common.Utils.HasPurchasedAnyConsumable(), Dig.Common.Utils.playerSave.GetHighestLevelCompleted(), Dig.Common.Utils.GetVideoOffersWatchedPercent());

                    // The button shows only while the number of watches in a row is below the cap
                    // and any cooldown has ended. A cap of 0 therefore never shows it.
                    if (Dig.Common.Utils.VideoOffer_ConsectutiveWatches < Dig.Common.Utils.VideoOffer_AllowedConsectutiveWatches && Dig.Common.Utils.VideoOffer_EndCooldownTime < DateTime.Now)
                    {
                        // Counts each time the button goes from hidden to shown, not every
                        // re-check while it stays visible.
                        if (VideoOfferButton.activeSelf == false)
                        {
                            Dig.Common.Utils.playerData.VideoAdOffersCount++;
                        }
                        showVideoOfferButton = true;
                    }
                }
            }
            
            VideoOfferButton.SetActive(showVideoOfferButton);

            // Logs the video-offer numbers on every call.
            Debug.Log("GetVideoOffersWatchedPercent: " + Dig.Common.Utils.GetVideoOffersWatchedPercent());
            Debug.Log("VideoAdOffersCount: " + Dig.Common.Utils.playerData.VideoAdOffersCount.ToString());
            Debug.Log("VideoAdOffersWatched: " + Dig.Common.Utils.playerData.VideoAdOffersWatched.ToString());

            
        }

        bool CloseUnlockScreen()
        {
            // Returns whether a back press was used. Each close clears only the first set flag, in
            // the order CheckForUnlockScreenPopup shows them: chapters 2–5, Survival, reminder.
            // Chapter and survival closes slide to the matching page.
            if (UnlockScreen.IsActive())
            {
                UnlockScreen.Hide(true);
                if (Dig.Common.Utils.UnlockChapter2)
                {									
                    Dig.Common.Utils.UnlockChapter2 = false;
                    NavigateLevelSelect(2, false, true);
                }
                else if (Dig.Common.Utils.UnlockChapter3)
                {					
                    Dig.Common.Utils.UnlockChapter3 = false;
                    NavigateLevelSelect(3, false, true);
                }
                else if (Dig.Common.Utils.UnlockChapter4)
                {					
                    Dig.Common.Utils.UnlockChapter4 = false;
                    NavigateLevelSelect(4, false, true);
                }
                else if (Dig.Common.Utils.UnlockChapter5)
                {					
                    Dig.Common.Utils.UnlockChapter5 = false;
                    NavigateLevelSelect(5, false, true);
                }
                else if (Dig.Common.Utils.UnlockSurvival)
                {					
                    Dig.Common.Utils.UnlockSurvival = false;
                    NavigateLevelSelect(0, false, true);
                }
                else if (Dig.Common.Utils.UnlockSurvivalReminder)
                {
                    Dig.Common.Utils.UnlockSurvivalReminder = false;
                }				
                // Returns true whenever the popup was open, even when no unlock flag was set.
                return true;
            }
            return false;
        }

        /// <summary>
        /// Shows at most one unlock notice per call, choosing the first flag that is set in this
        /// order, and returns whether it showed one. It clears no flag; CloseUnlockScreen clears
        /// them when the popup is closed.
        /// </summary>
        bool CheckForUnlockScreenPopup(float delay)
        {
            if (Dig.Common.Utils.UnlockChapter2)
            {
                UnlockScreenText.SetTerm("Unlock/Chapter2");
                UnlockScreen.Show(true, delay);
                return true;
            }
            
            if (Dig.Common.Utils.UnlockChapter3)
            {
                UnlockScreenText.SetTerm("Unlock/Chapter3");
                UnlockScreen.Show(true, delay);
                return true;
            }
            
            if (Dig.Common.Utils.UnlockChapter4)
            {
                UnlockScreenText.SetTerm("Unlock/Chapter4");
                UnlockScreen.Show(true, delay);
                return true;
            }

            if (Dig.Common.Utils.UnlockChapter5)
            {
                UnlockScreenText.SetTerm("Unlock/Chapter5");
                UnlockScreen.Show(true, delay);
                return true;
            }
            
            if (Dig.Common.Utils.UnlockSurvival)
            {
                UnlockScreenText.SetTerm("Unlock/Survival");
                UnlockScreen.Show(true, delay);
                return true;
            }
            
            if (Dig.Common.Utils.UnlockSurvivalReminder)
            {
                UnlockScreenText.SetTerm("Unlock/SurvivalReminder");
                UnlockScreen.Show(true, delay);
                return true;
            }
            return false;
        }
        
        
        /// <summary>
        /// Chooses a hint for the upgrade screen. The tutorial hint comes first whenever stars are
        /// waiting to be spent. Then come the stars and relics hints, which are for players with a
        /// stock to spend who have spent little so far. For example, 12 available out of 25 total
        /// stars means 13 spent, which is below 20, so the stars hint appears.
        /// </summary>
        void SetupUpgradesAvailableMessageBox()
        {
            if (Dig.Common.Utils.playerSave.AvailableStars > 0 && Dig.Common.Utils.playerSave.CompletedUpgradeScreenTutorial == false)
            {
                UpgradesAvailableMessageBox.SetActive(true);
                UpgradesAvailableMessageLabel.SetTerm("Upgrade/Tutorial_UpgradesAvailable");
            }
            else if (Dig.Common.Utils.playerSave.AvailableStars > 9 && Dig.Common.Utils.playerSave.TotalStars - Dig.Common.Utils.playerSave.AvailableStars < 20)
            {
                UpgradesAvailableMessageBox.SetActive(true);
                UpgradesAvailableMessageLabel.SetTerm("Upgrade/Tutorial_UpgradesAvailable_Stars");
            }
            else if (Dig.Common.Utils.playerSave.AvailableRelics > 5 && Dig.Common.Utils.playerSave.TotalRelics - Dig.Common.Utils.playerSave.AvailableRelics < 10)
            {
                UpgradesAvailableMessageBox.SetActive(true);
                UpgradesAvailableMessageLabel.SetTerm("Upgrade/Tutorial_UpgradesAvailable_Relics");
            }
            else
            {
                UpgradesAvailableMessageBox.SetActive(false);
            }
        }
        /// <summary>
        /// Hides the review request and asks again no sooner than 7 days later. The button name
        /// passed in is only used for logging.
        /// </summary>
        public void CloseRateMeLater(string buttonPressed)
        {
            RateMeScreen.Hide(true);				
            Dig.Common.Utils.playerData.RequestReviewDate = DateTime.Now.AddDays(7);
            LogRateMeAction(buttonPressed);
            // The save is started as a coroutine with a 0.3 second delay.
            StartCoroutine(Dig.Common.Utils.Save(0.3f));
        }
        /// <summary>
        /// Turns review requests off for good; the Start check requires RequestReview to be true.
        /// </summary>
        public void CloseRateMeNever()
        {
            RateMeScreen.Hide(true);				
            Dig.Common.Utils.playerData.RequestReview = false;
            LogRateMeAction("Never");
            StartCoroutine(Dig.Common.Utils.Save(0.3f));
        }
        /// <summary>
        /// Turns review requests off and opens the review flow through ReviewGame.
        /// </summary>
        public void CloseRateMeOK()
        {
            RateMeScreen.Hide(true);				
            Dig.Common.Utils.playerData.RequestReview = false;
            LogRateMeAction("OK");
            Dig.Common.Utils.ReviewGame();
            StartCoroutine(Dig.Common.Utils.Save(0.3f));
        }

        /// <summary>
        /// The first answer ever is logged as a first ask and sets RequestedReviewOnce; every later
        /// answer is logged as a multiple ask.
        /// </summary>
        void LogRateMeAction(string action)
        {
            if (Dig.Common.Utils.playerData.RequestedReviewOnce == false)
            {
                Dig.Common.Utils.LogEvent("Rate Me Dialog - First Ask", "Action", action, true);
                Dig.Common.Utils.playerData.RequestedReviewOnce = true;
            }
            else
            {
                Dig.Common.Utils.LogEvent("Rate Me Dialog - Multiple Ask", "Action", action, true);
            }
        }

        /// <summary>
        /// Saves straight away rather than through the delayed coroutine, because the application
        /// closes right after.
        /// </summary>
        void QuitGame()
        {
            Dig.Common.Utils.LogEvent("Application Quit");
            Dig.Common.Utils.Save();
            Application.Quit();
        }
        
        /// <summary>
        /// Handles the back key from the topmost overlay down: the first handler that reports it
        /// handled the press ends the search. After the overlays, back moves from the main menu to
        /// the title, and on the title it opens or closes the quit popup.
        /// </summary>
        public void HandleBackButton()
        {
            if (RateMeScreen.IsActive())
            {
                CloseRateMeLater("Cancel");
                return;
            }
            else if (CloseUnlockScreen())
            {
                // do nothing, it's closed already.
                return;
            }
            else if (NewsScreen.HandleBackButton())
            {
                return;
            }
            else if (Dig.Common.Utils.shopScreen.HandleBackButtonForDialogs())
            {
                return;
            }
            else if (Dig.Common.Utils.shopScreen.HandleBackButtonForMain())
            {
                return;
            }
            else if (BuildScreen.HandleBackButton())
            {
                return;
            }
            else if (SettingsScreen.HandleBackButton())
            {
                return;
            }
            else if (InfoScreen.HandleBackButton())
            {
                return;
            }
            else if (Dig.Common.Utils.helpScreen.HandleBackButton())
            {
                return;
            }
            else if (Dig.Common.Utils.achievementsScreen.HandleBackButton())
            {
                return;
            }
            else if (UpgradeScreen.HandleBackButton())
            {
                SetupUpgradesAvailableMessageBox();
                return;
            }
            else if (MainMenu.transform.localPosition.x == 0 && MainMenu.transform.localPosition.y == 0)
            {
                NavigateToTitleScreen();
                return;
            }
            else if (TitleScreen.transform.localPosition.x == 0 && TitleScreen.transform.localPosition.y == 0)
            {
                if (QuitScreen.IsActive())
                {
                    QuitScreen.Hide(true);
                }
                else
                {
                    QuitScreen.Show(true);
                }                
                return;
            }
        }

        /// <summary>
        /// Sets the consecutive-watch cap and the cooldown minutes, using the first rule that
        /// matches, with the most generous rule first. For example, a player who has bought
        /// nothing, has completed level 20 and has a watch rate of 0.5 gets 3 watches and a
        /// 4-minute wait. A player who has not reached level 11 falls to the last rule, whose cap
        /// of 0 hides the button.
        /// </summary>
        void SetVideoOfferCategory(bool boughtAnyIAP, bool boughtConsumableIAP, int highestCompletedLevel, double videoOfferWatchPercent)
        {
            if (boughtAnyIAP == false && boughtConsumableIAP == false && highestCompletedLevel >= 18 && videoOfferWatchPercent >= 0.4)
            {
                Dig.Common.Utils.VideoOffer_AllowedConsectutiveWatches = 3;
                Dig.Common.Utils.VideoOffer_WaitTime = 4;
            }
            else if (boughtAnyIAP == false && boughtConsumableIAP == false && highestCompletedLevel >= 18 && videoOfferWatchPercent >= 0.2)
            {
                Dig.Common.Utils.VideoOffer_AllowedConsectutiveWatches = 1;
                Dig.Common.Utils.VideoOffer_WaitTime = 4;
            }
            else if (boughtConsumableIAP == false && highestCompletedLevel >= 21 && videoOfferWatchPercent >= 0.2)
            {
                Dig.Common.Utils.VideoOffer_AllowedConsectutiveWatches = 1;
                Dig.Common.Utils.VideoOffer_WaitTime = 4;
            }
            else if (boughtAnyIAP == false && boughtConsumableIAP == false && highestCompletedLevel >= 11 && videoOfferWatchPercent >= 0)
            {
                Dig.Common.Utils.VideoOffer_AllowedConsectutiveWatches = 1;
                Dig.Common.Utils.VideoOffer_WaitTime = 15;
            }
            else if (boughtConsumableIAP == false && highestCompletedLevel >= 21 && videoOfferWatchPercent >= 0)
            {
                Dig.Common.Utils.VideoOffer_AllowedConsectutiveWatches = 1;
                Dig.Common.Utils.VideoOffer_WaitTime = 15;
            }
            else if (highestCompletedLevel >= 11 && videoOfferWatchPercent >= 0.03)
            {
                Dig.Common.Utils.VideoOffer_AllowedConsectutiveWatches = 1;
                Dig.Common.Utils.VideoOffer_WaitTime = 20;
            }
            else
            {
                Dig.Common.Utils.VideoOffer_AllowedConsectutiveWatches = 0;
                Dig.Common.Utils.VideoOffer_WaitTime = 15;
            }
        }
    }
}
