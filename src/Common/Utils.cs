using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

using UnityEngine;

using CodeStage.AntiCheat.ObscuredTypes;

using KHD;
using TMPro;
using System;
using UnityEngine.SceneManagement;

using I2.Loc;

namespace Dig.Common
{
    public static class Utils
    {
        #region Test Mode

        public static bool TestMode = false;
        public static bool BetaMode = false;
        public static bool TestMode_UseTestAds = false;
        public static bool TestMode_HideAd = false;
        public static bool TestMode_ForceShowAd = false;
        public static bool TestMode_ForceShowVideoAds = false;
        public static bool TestMode_IgnoreUsedDiamondCodes = false;
        public static bool TestMode_ShowFPS = false;
        public static bool TestMode_ClearSaveOnLoad = false;
        public static int TestMode_DebugLevel = 1;
        public static int TestMode_3StarLevels = 0;
        public static int TestMode_StartDiamonds = 0;
        public static bool TestMode_UnlockAll = false;
        public static bool TestMode_StartWithAllUpgradesAndLevelUnlocks = false;
        public static bool TestMode_HideEnemyPopups = false;
        public static bool TestMode_TurnOffTowerUpgradeArrow = false;
        public static bool TestMode_TowerSuperUpgradeXP = false;
        public static bool TestMode_ScreenshotMode = false;
        public static bool TestMode_ScreenshotMode1x = false;
        public static bool TestMode_UnlimitFramerate = false;

        #endregion Test Mode

        public static string VersionNumber = "1.3.6.0";

        // State given by store
        public static ObscuredBool ShowAds = true;
        public static ObscuredBool HasJeweller = false;
        public static ObscuredBool HasCastle1 = false;
        public static ObscuredBool HasCastle2 = false;
        public static ObscuredBool HasCastle3 = false;
        private static bool delayBannerAd = true;

        public static bool ShowRateMe = true;
        public static bool ShowDefaultIAPPrices = true;

        private static int TotalNumberOfStarsInGame = 216; // 9 x 2 x 12 levels
        private static int TotalNumberOfRelicsInGame = 72; // 9 x 2 x 4 levels

        public static int TargetFramerate = 30;

        // Analytics
        private static string AnalyticsFlurryKeyIOS = "YOUR_FLURRY_IOS_API_KEY";
        private static string AnalyticsFlurryKeyAndroid = "YOUR_FLURRY_ANDROID_API_KEY";
        private static bool Analytics_FlurrySessionStarted = false;

        public static PlayerSave playerSave = null;
        public static PlayerData playerData = null;
        public static GameState gameState = null;

        public static int? ActiveLevelNumber;

        public static GameObject persistentObjectsParent = null;

        public static GameAudioManager gameAudioManager = null;
        public static SocialUtils socialUtils = null;
        public static AdDefault adDefault = null;
        public static LoadingScreen loadingScreen = null;
        public static HelpMenu helpScreen = null;
        public static AchievementsScreen achievementsScreen = null;
        public static ShopScreen shopScreen = null;

        public static Camera mainCamera = null;

        public static IAPManager iapManager = null;
        public static AdManager adManager = null;

        public static bool InGame = false;

        public static float GroundTileSize = 100f;

        // diamond
        public static int MaximumAllowedDiamonds = 999999; // previously 99,999,999 but is a display issue

        private static int SelectedCastle = 0;

        public static bool seenSpecialOfferThisSession = false;

        public static int NumberOfTipMessages = 32;

        public static ProjectileData BurnProjectileData = new ProjectileData(5d);

        #region Languages

        public static string LANG_ENGLISH = "English (United States)";
        public static string LANG_FRENCH = "French (France)";
        public static string LANG_GERMAN = "German";
        public static string LANG_SPANISH = "Spanish";
        public static string LANG_PORTUGUESE = "Portuguese (Brazil)";
        public static string LANG_ITALIAN = "Italian";
        public static string LANG_TURKISH = "Turkish";
        public static string LANG_RUSSIAN = "Russian";
        public static string LANG_CHINESE_SIMPLIFIED = "Chinese (Simplified)";
        public static string LANG_CHINESE_TRADITIONAL = "Chinese (Traditional)";

        #endregion Languages

        #region Lockouts
        public static bool UnlockChapter2 = false;
		public static bool UnlockChapter3 = false;
		public static bool UnlockChapter4 = false;
		public static bool UnlockChapter5 = false;
		public static bool UnlockSurvival = false;
        public static bool UnlockSurvivalReminder = false;
		#endregion

		public static LevelData currentLevelOriginalData = null;

		public static int lastResult_Stars = 0;
		public static bool lastResult_GotRelic = false;

		public static string newsItems = string.Empty;
		public static string newsOrder = string.Empty;

		public static DateTime applicationPausedTime = DateTime.MinValue;
		public static DateTime applicationLogTime = DateTime.Now;

		public static string lastPurchasePageSource = "Unknown";

		public static bool WatchedLastVideoAd = false;
		public static float TimeLastVideoAdFinished = Time.realtimeSinceStartup;

        public static List<GameOverTip.GameOverTipType> LastGameOverTipsShown = new List<GameOverTip.GameOverTipType>();
        
        public static int   VideoOffer_AllowedConsectutiveWatches = 1;
        public static double VideoOffer_WaitTime = 15d;
        public static int VideoOffer_ConsectutiveWatches = 0;
		public static DateTime VideoOffer_EndCooldownTime = DateTime.MinValue;

        public static event EventHandler HasJewellerChanged;
		public static event EventHandler SelectedCastleChanged;
		public static event EventHandler DiamondsUpdated;
		public static event EventHandler ShakeCamera;


        public static List<AchievementDefinition> AchievementList;
        public static Dictionary<string, LeaderboardDefinition> LeaderboardList;

        #region Tower Type Details
        private static double[] IceBoltLowDamages = new double[] { 0, 7, 11, 18 };
		private static double[] IceBoltHighDamages = new double[] { 0, 9, 13, 20 };
		private static double[] FrostBoltLowDamages = new double[] { 0, 26, 40, 54 };
		private static double[] FrostBoltHighDamages = new double[] { 0, 32, 46, 60 };
		private static double[] LongBoltLowDamages = new double[] { 0, 62, 100, 150 };
		private static double[] LongBoltHighDamages = new double[] { 0, 70, 110, 165 };

		private static double[] FireLowDamages = new double[] { 0, 4, 5, 8 };
		private static double[] FireHighDamages = new double[] { 0, 5, 7, 10 };
		private static double[] RapidLowDamages = new double[] { 0, 12, 18, 24 };
		private static double[] RapidHighDamages = new double[] { 0, 14, 20, 26 };
		private static double[] FireBombLowDamages = new double[] { 0, 36, 58, 85 };
		private static double[] FireBombHighDamages = new double[] { 0, 48, 72, 100 };

		private static double[] LightningLowDamages = new double[] { 0, 4, 7, 12 };
		private static double[] LightningHighDamages = new double[] { 0, 7, 10, 15 };
		private static double[] BranchingLowDamages = new double[] { 0, 18, 30, 45 };
		private static double[] BranchingHighDamages = new double[] { 0, 24, 38, 55 };
		private static double[] ChargingLowDamages = new double[] { 0, 28, 46, 70 };
		private static double[] ChargingHighDamages = new double[] { 0, 36, 55, 80 };

		private static double[] EarthLowDamages = new double[] { 0, 10, 14, 26 };
		private static double[] EarthHighDamages = new double[] { 0, 18, 26, 38 };
		private static double[] SpreadLowDamages = new double[] { 0, 38, 60, 90 };
		private static double[] SpreadHighDamages = new double[] { 0, 52, 80, 115 };
		private static double[] ConcussionLowDamages = new double[] { 0, 60, 95, 145 };
		private static double[] ConcussionHighDamages = new double[] { 0, 70, 110, 160 };

		private static float[] IceBoltCooldowns = new float[] { 0, 1.5f, 1.5f, 1.5f };
		private static float[] FrostBoltCooldowns = new float[] { 0, 1.245f, 1.11f, 1f };
		private static float[] LongBoltCooldowns = new float[] { 0, 3f, 3f, 3f };

		private static float[] FireCooldowns = new float[] { 0, 0.57f, 0.54f, 0.5f };
		private static float[] RapidCooldowns = new float[] { 0, 0.375f, 0.33375f, 0.3f };
		private static float[] FireBombCooldowns = new float[] { 0, 3.75f, 3.75f, 3.75f };

		private static float[] LightningCooldowns = new float[] { 0, 1.5f, 1.5f, 1.5f };
		private static float[] BranchingCooldowns = new float[] { 0, 2.25f, 2.25f, 2.25f };
		private static float[] ChargingCooldowns = new float[] { 0, 2.25f, 2.25f, 2.25f };

		private static float[] EarthCooldowns = new float[] { 0, 3f, 3f, 3f };
		private static float[] SpreadCooldowns = new float[] { 0, 3f, 3f, 3f };
		private static float[] ConcussionCooldowns = new float[] { 0, 3.75f, 3.75f, 3.75f };

		private static float[] IceBoltRanges = new float[] { 0, 185, 195, 205 };
		private static float[] FrostBoltRanges = new float[] { 0, 210, 215, 220 };
		private static float[] LongBoltRanges = new float[] { 0, 235, 245, 255 };

		private static float[] FireRanges = new float[] { 0, 135, 140, 145 };
		private static float[] RapidRanges = new float[] { 0, 155, 160, 165 };
		private static float[] FireBombRanges = new float[] { 0, 165, 175, 185 };

		private static float[] LightningRanges = new float[] { 0, 150, 160, 170 };
		private static float[] BranchingRanges = new float[] { 0, 180, 185, 190 };
		private static float[] ChargingRanges = new float[] { 0, 190, 195, 200 };

		private static float[] EarthRanges = new float[] { 0, 165, 175, 185 };
		private static float[] SpreadRanges = new float[] { 0, 195, 205, 215 };
		private static float[] ConcussionRanges = new float[] { 0, 195, 205, 215 };

		private static float[] IceBoltSpeeds = new float[] { 0, 380, 380, 380 };
		private static float[] FrostBoltSpeeds = new float[] { 0, 320, 320, 320 };
		private static float[] LongBoltSpeeds = new float[] { 0, 420, 420, 420 };

		private static float[] FireSpeeds = new float[] { 0, 290, 290, 290 };
		private static float[] RapidSpeeds = new float[] { 0, 330, 330, 330 };
		private static float[] FireBombSpeeds = new float[] { 0, 330, 330, 330 };

		private static float[] EarthSpeeds = new float[] { 0, 400, 400, 400 };
		private static float[] SpreadSpeeds = new float[] { 0, 400, 400, 400 };
		private static float[] ConcussionSpeeds = new float[] { 0, 400, 400, 400 };

        private static double[] XPRequirements = new double[] { 0, 200, 500, 900, 1450, 2100, 2850, 3700 };
        #endregion

		public static SkillDefinition[] IceSkillDefinitions = new SkillDefinition[11];
		public static SkillDefinition[] FireSkillDefinitions = new SkillDefinition[11];
		public static SkillDefinition[] LightningSkillDefinitions = new SkillDefinition[11];

		public static Color NormalTextColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		public static Color EnhancedTextColor = new Color(0.5f, 1.0f, 0.5f, 1.0f);
		public static Color OverChargeTextColor = new Color(0.9f, 0.4f, 1.0f, 1.0f);

		public static Color IceTextColor = new Color(0.4f, 0.4f, 1.0f, 1.0f);
		public static Color FireTextColor = new Color(1.0f, 0.25f, 0.25f, 1.0f);
		public static Color LightningTextColor = new Color(1.0f, 0.9f, 0.1f, 1.0f);

		public static Color ChapterTint_00 = new Color(1f, 0.91f, 0.87f);
		public static Color ChapterTint_01 = new Color(1f, 1f, 1f);
		public static Color ChapterTint_02 = new Color(1f, 0.93f, 0.87f);
		public static Color ChapterTint_03 = new Color(0.89f, 0.93f, 1f);
		public static Color ChapterTint_04 = new Color(0.85f, 0.9f, 1f);
		public static Color ChapterTint_05 = new Color(0.7f, 0.6f, 0.7f);

		public static Color ChapterTint_05_Menu = new Color(0.471f, 0.392f, 0.471f);

		public static Color CloudTint_00 = new Color(0.922f, 0.765f, 0.78f, 0.882f);
		public static Color CloudTint_01 = new Color(0.969f, 0.969f, 0.969f, 0.882f);
		public static Color CloudTint_02 = new Color(0.945f, 0.859f, 0.8f, 0.882f);
		public static Color CloudTint_03 = new Color(0.859f, 0.91f, 0.941f, 0.882f);
		public static Color CloudTint_04 = new Color(0.537f, 0.702f, 0.835f, 0.882f);
		public static Color CloudTint_05 = new Color(0.31f, 0.251f, 0.302f, 0.882f); 


		#region Screen Resolutions & Ratios

		// These values are set on start up, because screen values change after awake has begun!
		public static float ScreenHeight = Screen.height;
		public static float ScreenWidth = Screen.width;

		public static float ScreenNativeWidth = 600;
		public static float ScreenNativeHeight = 960;

		public static float AdjustedScreenWidth = 600.0f;
		public static float AdjustedScreenHeight = 960.0f;

		public static double ScreenRatio = 1f;

		public static float ZoomFactor = 1;

		#endregion

		#region Character Sets

        private static string BasicCurrencyCharacters = "! \"#$%&\'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_`abcdefghijklmnopqrstuvwxyz{|}~\\\"©$¢£¥¢£P€$…";


		#endregion

		#region Save & Load

		// Utility methods to save and load game data using Unity's built in player preferences.
		// Data is stored by converting the game data object to and from XML string format.

		// Static constructor called the first time this class is accessed.
        static Utils()
        {
            try
            {
                if (playerSave == null)
                {
                    Load();
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
                playerSave = new PlayerSave();
            }

            // Setup Achievement List
            AchievementList = new List<AchievementDefinition>();
            AchievementList.Add(new AchievementDefinition("CompleteLevel_1", "Digfender_01", "GPGS_ACHIEVEMENT_ID_01"));
            AchievementList.Add(new AchievementDefinition("CompleteChapter_1", "Digfender_02", "GPGS_ACHIEVEMENT_ID_02"));
            AchievementList.Add(new AchievementDefinition("CompleteChapter_2", "Digfender_03", "GPGS_ACHIEVEMENT_ID_03"));
            AchievementList.Add(new AchievementDefinition("CompleteChapter_3", "Digfender_04", "GPGS_ACHIEVEMENT_ID_04"));
            AchievementList.Add(new AchievementDefinition("CompleteChapter_4", "Digfender_05", "GPGS_ACHIEVEMENT_ID_05"));
            AchievementList.Add(new AchievementDefinition("Stars_90", "Digfender_06", "GPGS_ACHIEVEMENT_ID_06"));
            AchievementList.Add(new AchievementDefinition("Stars_180", "Digfender_07", "GPGS_ACHIEVEMENT_ID_07"));
            AchievementList.Add(new AchievementDefinition("Relic_1", "Digfender_08", "GPGS_ACHIEVEMENT_ID_08"));
            AchievementList.Add(new AchievementDefinition("Relic_30", "Digfender_09", "GPGS_ACHIEVEMENT_ID_09"));
            AchievementList.Add(new AchievementDefinition("Relic_60", "Digfender_10", "GPGS_ACHIEVEMENT_ID_10"));
            AchievementList.Add(new AchievementDefinition("BuildTower_100", "Digfender_11", "GPGS_ACHIEVEMENT_ID_11"));
            AchievementList.Add(new AchievementDefinition("BuildTower_1000", "Digfender_12", "GPGS_ACHIEVEMENT_ID_12"));
            AchievementList.Add(new AchievementDefinition("BuildSupport_50", "Digfender_13", "GPGS_ACHIEVEMENT_ID_13"));
            AchievementList.Add(new AchievementDefinition("BuildSupport_500", "Digfender_14", "GPGS_ACHIEVEMENT_ID_14"));
            AchievementList.Add(new AchievementDefinition("BuildTrap_25", "Digfender_15", "GPGS_ACHIEVEMENT_ID_15"));
            AchievementList.Add(new AchievementDefinition("BuildTrap_250", "Digfender_16", "GPGS_ACHIEVEMENT_ID_16"));
            AchievementList.Add(new AchievementDefinition("BuildIceTowers_500", "Digfender_17", "GPGS_ACHIEVEMENT_ID_17"));
            AchievementList.Add(new AchievementDefinition("BuildFireTowers_500", "Digfender_18", "GPGS_ACHIEVEMENT_ID_18"));
            AchievementList.Add(new AchievementDefinition("BuildLightningTowers_500", "Digfender_19", "GPGS_ACHIEVEMENT_ID_19"));
            AchievementList.Add(new AchievementDefinition("BuildEarthTowers_500", "Digfender_20", "GPGS_ACHIEVEMENT_ID_20"));
            AchievementList.Add(new AchievementDefinition("Gold_10000", "Digfender_21", "GPGS_ACHIEVEMENT_ID_21"));
            AchievementList.Add(new AchievementDefinition("Gold_100000", "Digfender_22", "GPGS_ACHIEVEMENT_ID_22"));
            AchievementList.Add(new AchievementDefinition("Crystal_5000", "Digfender_23", "GPGS_ACHIEVEMENT_ID_23"));
            AchievementList.Add(new AchievementDefinition("Crystal_50000", "Digfender_24", "GPGS_ACHIEVEMENT_ID_24"));
            AchievementList.Add(new AchievementDefinition("Diamond_1000", "Digfender_25", "GPGS_ACHIEVEMENT_ID_25"));
            AchievementList.Add(new AchievementDefinition("Diamond_10000", "Digfender_26", "GPGS_ACHIEVEMENT_ID_26"));
            AchievementList.Add(new AchievementDefinition("Power_20", "Digfender_27", "GPGS_ACHIEVEMENT_ID_27"));
            AchievementList.Add(new AchievementDefinition("Power_200", "Digfender_28", "GPGS_ACHIEVEMENT_ID_28"));
            AchievementList.Add(new AchievementDefinition("EnemiesKilled_5000", "Digfender_29", "GPGS_ACHIEVEMENT_ID_29"));
            AchievementList.Add(new AchievementDefinition("EnemiesKilled_50000", "Digfender_30", "GPGS_ACHIEVEMENT_ID_30"));
            AchievementList.Add(new AchievementDefinition("Survival_10", "Digfender_31", "GPGS_ACHIEVEMENT_ID_31"));
            AchievementList.Add(new AchievementDefinition("Survival_20", "Digfender_32", "GPGS_ACHIEVEMENT_ID_32"));
            AchievementList.Add(new AchievementDefinition("MaxTowerUpgrade_1", "Digfender_33", "GPGS_ACHIEVEMENT_ID_33"));
            AchievementList.Add(new AchievementDefinition("MaxTowerUpgrade_8", "Digfender_34", "GPGS_ACHIEVEMENT_ID_34"));
            AchievementList.Add(new AchievementDefinition("TowerFullySupported", "Digfender_35", "GPGS_ACHIEVEMENT_ID_35"));
            AchievementList.Add(new AchievementDefinition("SupportFullyUtilised", "Digfender_36", "GPGS_ACHIEVEMENT_ID_36"));
            AchievementList.Add(new AchievementDefinition("FullPotential", "Digfender_37", "GPGS_ACHIEVEMENT_ID_37"));
            AchievementList.Add(new AchievementDefinition("MaxHitDamage", "Digfender_38", "GPGS_ACHIEVEMENT_ID_38"));
            AchievementList.Add(new AchievementDefinition("FrozenStickyStun", "Digfender_39", "GPGS_ACHIEVEMENT_ID_39"));
            AchievementList.Add(new AchievementDefinition("FireballKills_30", "Digfender_40", "GPGS_ACHIEVEMENT_ID_40"));
            AchievementList.Add(new AchievementDefinition("TrapExplosion_12", "Digfender_41", "GPGS_ACHIEVEMENT_ID_41"));
            AchievementList.Add(new AchievementDefinition("SplashDamageKills_10", "Digfender_42", "GPGS_ACHIEVEMENT_ID_42"));
            AchievementList.Add(new AchievementDefinition("DiamondSpender_1500", "Digfender_43", "GPGS_ACHIEVEMENT_ID_43"));
            AchievementList.Add(new AchievementDefinition("DiamondSpender_15000", "Digfender_44", "GPGS_ACHIEVEMENT_ID_44"));
			AchievementList.Add(new AchievementDefinition("CompleteChapter_5", "Digfender_45", "GPGS_ACHIEVEMENT_ID_45"));
			AchievementList.Add(new AchievementDefinition("Stars_216", "Digfender_46", "GPGS_ACHIEVEMENT_ID_46"));
			AchievementList.Add(new AchievementDefinition("Relic_72", "Digfender_47", "GPGS_ACHIEVEMENT_ID_47"));

            LeaderboardList = new Dictionary<string, LeaderboardDefinition>();
            LeaderboardList.Add("SurvivalHighScore", new LeaderboardDefinition("Survival High Score", "Digfender_SurvivalHighScore", "GPGS_LEADERBOARD_ID_01"));
            LeaderboardList.Add("EnemiesKilled", new LeaderboardDefinition("Enemies Killed", "Digfender_EnemiesKilled", "GPGS_LEADERBOARD_ID_02"));
            LeaderboardList.Add("RelicsCollected", new LeaderboardDefinition("Relics Collected", "Digfender_RelicsCollected", "GPGS_LEADERBOARD_ID_03"));
            LeaderboardList.Add("StarsCollected", new LeaderboardDefinition("Stars Collected", "Digfender_StarsCollected", "GPGS_LEADERBOARD_ID_04"));

            SetScreenSizeAndRatio();
            SetupIAPLicenses(true);
            
        }

        public static AchievementDefinition GetAchievementByKey(string key)
        {

            for (int i = 0; i < AchievementList.Count; i++)
            {

                if (AchievementList[i].Key == key)
                { return AchievementList[i]; }
            }

            return null;
        }


        // Setup Screen size sizes
        public static void SetScreenSizeAndRatio()
        {
            // Set according to Device orientation..
            ScreenWidth = (Screen.height < Screen.width ? Screen.height : Screen.width);
            ScreenHeight = (Screen.height < Screen.width ? Screen.width : Screen.height);
            ScreenRatio = System.Math.Round(Convert.ToDouble(ScreenHeight) / Convert.ToDouble(ScreenWidth), 2);

            if (TestMode && TestMode_ScreenshotMode)
            {
                if (TestMode_ScreenshotMode1x)
                {
                    ZoomFactor = 1;
                }
                else
                {
                    ZoomFactor = 2;
                }
            }
            else if (ScreenRatio <= 1.6)
            {
                ZoomFactor = ScreenHeight / ScreenNativeHeight;
                AdjustedScreenHeight = ScreenNativeHeight;
                AdjustedScreenWidth = ScreenNativeHeight / (ScreenHeight / ScreenWidth);
            }
            else
            {
                ZoomFactor = ScreenWidth / ScreenNativeWidth;
                AdjustedScreenHeight = ScreenNativeWidth / (ScreenWidth / ScreenHeight);
                AdjustedScreenWidth = ScreenNativeWidth;
            }
        }

        // Open a URL!
        public static void OpenURL(string urlSourcePage, string url)
        {
            Utils.LogEvent("Open URL", "URL", urlSourcePage + ": " + url, false, true);
            Application.OpenURL(url);
        }

        // Open the store so the user can leave a review.
        public static void ReviewGame()
        {
            Application.OpenURL("market://details?id=com.examplestudio.digfender");
        }
        // Open an email so the user can send feedback.
        public static void EmailFeedback()
        {
            Application.OpenURL("mailto:feedback@studio.example?subject=Digfender" + (BetaMode ? "%20Beta" : string.Empty) + " v" + VersionNumber + " - Android");
        }

        // Raise the event for camera shake in other scripts collection.
        public static void RaiseCameraShakeEvent(float multiplier) {

            // Raise the event if it's listening..
            if (ShakeCamera != null)
                ShakeCamera(multiplier, null);
        }

        public static IEnumerator Save(float delay)
        {

            yield return new WaitForSeconds(delay);

            Save();
        }

        // Save game data to an XML string saved in Unity preferences.
        public static bool Save()
        {
            // Serialize and save objects
            ObscuredPrefs.SetString("PlayerSave", playerSave.SerializeObject());
            ObscuredPrefs.SetString("PlayerData", playerData.SerializeObject());

            // We need these stored seperately to reduce the chance of someone
            // hex editing a saved data file to give themselves a bunch of
            // diamonds :) Saving them as seperate values
            // makes it more cryptic so people can't just change 1 place :)
            ObscuredPrefs.SetInt("PlayerData.Diamonds", playerData.Diamonds);
            ObscuredPrefs.SetInt("PlayerData.SurvivalHighestScore", playerData.SurvivalHighestScore);
            ObscuredPrefs.SetString("PlayerData.UsedSafeCodes", playerData.UsedSafeCodes);
            ObscuredPrefs.SetString("PlayerData.IAPsHandled", playerData.IAPsHandled);
            ObscuredPrefs.SetString("PlayerData.IAPQueue", playerData.IAPQueue);

            ObscuredPrefs.SetString("PlayerData.IAPCache", playerData.IAPCache);

            ObscuredPrefs.Save();
            
            Debug.Log("Game Saved");

            return true;
        }

        // Load data from preferences.
        public static void Load()
        {

            if (TestMode && TestMode_ClearSaveOnLoad)
				ObscuredPrefs.DeleteAll();

			try
			{
				string xml = null;

				xml = ObscuredPrefs.GetString("PlayerSave");

				if (xml == null || xml == string.Empty)
				{
					playerSave = new PlayerSave();
				}
				else
				{
					XmlSerializer deserializer = new XmlSerializer(typeof(PlayerSave));
					TextReader reader = new StringReader(xml);
					playerSave = (PlayerSave)deserializer.Deserialize(reader);
				}
			}
			catch (System.Exception ex)
			{
				Debug.Log(ex.ToString());
				Debug.Log("PLAYER SAVE FILE FAILED TO LOAD");
				playerSave = new PlayerSave();
			}

			try
			{
				string xml = null;

				xml = ObscuredPrefs.GetString("PlayerData");

				if (xml == null || xml == string.Empty)
				{
					playerData = new PlayerData();
				}
				else
				{
					XmlSerializer deserializer = new XmlSerializer(typeof(PlayerData));
					TextReader reader = new StringReader(xml);
					playerData = (PlayerData)deserializer.Deserialize(reader);

					playerData.Diamonds = ObscuredPrefs.GetInt("PlayerData.Diamonds");
                    playerData.SurvivalHighestScore = ObscuredPrefs.GetInt("PlayerData.SurvivalHighestScore");
                    playerData.UsedSafeCodes = ObscuredPrefs.GetString("PlayerData.UsedSafeCodes");
                    playerData.IAPQueue = ObscuredPrefs.GetString("PlayerData.IAPQueue");
                    playerData.IAPsHandled = ObscuredPrefs.GetString("PlayerData.IAPsHandled");
					playerData.IAPCache = ObscuredPrefs.GetString("PlayerData.IAPCache");
				}
			}
			catch (System.Exception ex)
			{
				Debug.Log(ex.ToString());
				Debug.Log("PLAYER DATA FILE FAILED TO LOAD");
				playerData = new PlayerData();
			}

			playerData.TimesLoaded++;

			Save();

			if (Utils.TestMode && Utils.TestMode_StartDiamonds > 0)
				playerData.Diamonds = Utils.TestMode_StartDiamonds;
		}

		public static void LogGameLoad()
		{

			Dictionary<string, string> parameters = new Dictionary<string, string>();
			parameters.Add("Game Loaded", playerData.TimesLoaded.ToString());
			parameters.Add("Game Version", VersionNumber);
			parameters.Add("Operating System", SystemInfo.operatingSystem);

			Utils.LogEvent("Game Load", parameters, false, true);
			
			Utils.LogEvent("Game Version", "Version", VersionNumber, true, false);

			if (playerData.TimesLoaded == 1)
			{
				// Set the game language based on the system language..
				switch (Application.systemLanguage)
				{
					case SystemLanguage.ChineseSimplified:
						I2.Loc.LocalizationManager.CurrentLanguage = Utils.LANG_CHINESE_SIMPLIFIED;
						break;
					case SystemLanguage.Chinese:
						I2.Loc.LocalizationManager.CurrentLanguage = Utils.LANG_CHINESE_SIMPLIFIED;
						break;
					case SystemLanguage.ChineseTraditional:
						I2.Loc.LocalizationManager.CurrentLanguage = Utils.LANG_CHINESE_TRADITIONAL;
						break;
					case SystemLanguage.French:
						I2.Loc.LocalizationManager.CurrentLanguage = Utils.LANG_FRENCH;
						break;
					case SystemLanguage.German:
						I2.Loc.LocalizationManager.CurrentLanguage = Utils.LANG_GERMAN;
						break;
					case SystemLanguage.Spanish:
						I2.Loc.LocalizationManager.CurrentLanguage = Utils.LANG_SPANISH;
						break;
					case SystemLanguage.Portuguese:
						I2.Loc.LocalizationManager.CurrentLanguage = Utils.LANG_PORTUGUESE;
						break;
					case SystemLanguage.Russian:
						I2.Loc.LocalizationManager.CurrentLanguage = Utils.LANG_RUSSIAN;
						break;
					case SystemLanguage.Italian:
						I2.Loc.LocalizationManager.CurrentLanguage = Utils.LANG_ITALIAN;
						break;
					case SystemLanguage.Turkish:
						I2.Loc.LocalizationManager.CurrentLanguage = Utils.LANG_TURKISH;
						break;
					default:
						I2.Loc.LocalizationManager.CurrentLanguage = Utils.LANG_ENGLISH;
						break;
				}

				playerData.DefaultLanguage = I2.Loc.LocalizationManager.CurrentLanguage;
				Dictionary<string, string> installDetails = new Dictionary<string, string>();
				installDetails.Add("Screen Width", GetPixelWidthString(ScreenWidth));
				installDetails.Add("Device Language", Application.systemLanguage.ToString());
				installDetails.Add("Graphics Memory", GetGraphicsRAMString(SystemInfo.graphicsMemorySize));
				installDetails.Add("System Memory", GetSystemRAMString(SystemInfo.systemMemorySize));
				installDetails.Add("Platform", GetPlatform());

				Utils.LogEvent("Install Details", installDetails, true, true);


				Dictionary<string, string> installDetailsExtra = new Dictionary<string, string>();
				installDetailsExtra.Add("Screen Resolution", ScreenWidth.ToString() + "x" + ScreenHeight.ToString());
				installDetailsExtra.Add("Device Model", SystemInfo.deviceModel);
				installDetailsExtra.Add("Device Language", Application.systemLanguage.ToString());
				installDetailsExtra.Add("Graphics Memory", SystemInfo.graphicsMemorySize.ToString());
				installDetailsExtra.Add("System Memory", SystemInfo.systemMemorySize.ToString());
				installDetailsExtra.Add("Operating System", SystemInfo.operatingSystem);

				Utils.LogEvent("Install Details Extra", installDetailsExtra, false, true);
			}
		}

		// Serialize any object as Xml
		public static string SerializeObject<T>(this T toSerialize)
		{
			XmlSerializer xmlSerializer = new XmlSerializer(toSerialize.GetType());
			System.IO.StringWriter textWriter = new StringWriter();
			xmlSerializer.Serialize(textWriter, toSerialize);
			return textWriter.ToString();
		}

        #endregion

        #region Game Helpers

        public static string GetTowerLocaliseKey(Utils.TowerType type) {

            return "Tower/" + type.ToString();
        }

		// Work out the amount you get back for selling a tower build for a specific level
		public static int GetTowerSaleValue(Utils.TowerType type, int level)
		{
			if (type == Utils.TowerType.Earth ||
				type == Utils.TowerType.Fire ||
				type == Utils.TowerType.IceBolt ||
				type == Utils.TowerType.Lightning)
			{
				if (level == 1)
					return 50;
				if (level == 2)
					return 75;
				return 125;
			}
			else
			{
				if (level == 1)
					return 200;
				if (level == 2)
					return 300;
				return 425;
			}
		}

		// Work out the amount you get back for selling a support build for a specific level
		public static int GetTowerSupportSaleValue(Utils.SupportType type)
		{
			return 50;
		}

		// Convert a tower type into the appropriate projectile type
		public static Utils.ProjectileType GetProjectileType(Utils.TowerType type)
		{
			switch (type)
			{
				case Utils.TowerType.IceBolt:
					return Utils.ProjectileType.IceBolt;
				case Utils.TowerType.FrostBolt:
					return Utils.ProjectileType.FrostBolt;
				case Utils.TowerType.LongBolt:
					return Utils.ProjectileType.LongBolt;

				case Utils.TowerType.Fire:
					return Utils.ProjectileType.Fire;
				case Utils.TowerType.Rapid:
					return Utils.ProjectileType.Rapid;
				case Utils.TowerType.FireBomb:
					return Utils.ProjectileType.FireBomb;

				case Utils.TowerType.Lightning:
					return Utils.ProjectileType.Lightning;
				case Utils.TowerType.Branching:
					return ProjectileType.Branching;
				case Utils.TowerType.Charging:
					return Utils.ProjectileType.Charging;

				case Utils.TowerType.Earth:
					return Utils.ProjectileType.Earth;
				case Utils.TowerType.Splash:
					return Utils.ProjectileType.Spread;
				case Utils.TowerType.Concussion:
					return Utils.ProjectileType.Concussion;
			}

			return Utils.ProjectileType.Fire;
        }

        public static double GetTowerLowDamage(Utils.TowerType type, int level)
		{
			switch (type)
			{
				case Utils.TowerType.IceBolt:
					return IceBoltLowDamages[level] * (1d + playerSave.GetIceDamageModifier());
				case Utils.TowerType.FrostBolt:
					return FrostBoltLowDamages[level] * (1d + playerSave.GetIceDamageModifier());
				case Utils.TowerType.LongBolt:
					return LongBoltLowDamages[level] * (1d + playerSave.GetIceDamageModifier());

				case Utils.TowerType.Fire:
					return FireLowDamages[level] * (1d + playerSave.GetFireDamageModifier());
				case Utils.TowerType.Rapid:
					return RapidLowDamages[level] * (1d + playerSave.GetFireDamageModifier());
				case Utils.TowerType.FireBomb:
					return FireBombLowDamages[level] * (1d + playerSave.GetFireDamageModifier()) * (playerSave.HasAdvancedUpgrade(Utils.TowerType.FireBomb) ? 1.125d : 1d);

				case Utils.TowerType.Lightning:
					return LightningLowDamages[level] * (1d + playerSave.GetLightningDamageModifier());
				case Utils.TowerType.Branching:
					return BranchingLowDamages[level] * (1d + playerSave.GetLightningDamageModifier());
				case Utils.TowerType.Charging:
					return ChargingLowDamages[level] * (1d + playerSave.GetLightningDamageModifier());

				case Utils.TowerType.Earth:
					return EarthLowDamages[level] * (1d + playerSave.GetEarthDamageModifier());
				case Utils.TowerType.Splash:
					return SpreadLowDamages[level] * (1d + playerSave.GetEarthDamageModifier());
				case Utils.TowerType.Concussion:
					return ConcussionLowDamages[level] * (1d + playerSave.GetEarthDamageModifier());
			}

			return 0;
		}

		public static double GetTowerHighDamage(Utils.TowerType type, int level)
		{

			switch (type)
			{

				case Utils.TowerType.IceBolt:
					return IceBoltHighDamages[level] * (1d + playerSave.GetIceDamageModifier());
				case Utils.TowerType.FrostBolt:
					return FrostBoltHighDamages[level] * (1d + playerSave.GetIceDamageModifier());
				case Utils.TowerType.LongBolt:
					return LongBoltHighDamages[level] * (1d + playerSave.GetIceDamageModifier());

				case Utils.TowerType.Fire:
					return FireHighDamages[level] * (1d + playerSave.GetFireDamageModifier());
				case Utils.TowerType.Rapid:
					return RapidHighDamages[level] * (1d + playerSave.GetFireDamageModifier());
				case Utils.TowerType.FireBomb:
					return FireBombHighDamages[level] * (1d + playerSave.GetFireDamageModifier()) * (playerSave.HasAdvancedUpgrade(Utils.TowerType.FireBomb) ? 1.125d : 1d);

				case Utils.TowerType.Lightning:
					return LightningHighDamages[level] * (1d + playerSave.GetLightningDamageModifier());
				case Utils.TowerType.Branching:
					return BranchingHighDamages[level] * (1d + playerSave.GetLightningDamageModifier());
				case Utils.TowerType.Charging:
					return ChargingHighDamages[level] * (1d + playerSave.GetLightningDamageModifier());

				case Utils.TowerType.Earth:
					return EarthHighDamages[level] * (1d + playerSave.GetEarthDamageModifier());
				case Utils.TowerType.Splash:
					return SpreadHighDamages[level] * (1d + playerSave.GetEarthDamageModifier());
				case Utils.TowerType.Concussion:
					return ConcussionHighDamages[level] * (1d + playerSave.GetEarthDamageModifier());
			}

			return 0;
		}

		public static float GetConvertedTowerRange(Utils.TowerType type, int level) {

			return GetTowerRange(type, level) * GroundTileSize / 100f;
		}

        public static float GetTowerRange(Utils.TowerType type, int level)
		{

			switch (type)
			{

				case Utils.TowerType.IceBolt:
					return IceBoltRanges[level] * (1f + playerSave.GetIceRangeModifier());
				case Utils.TowerType.FrostBolt:
					return FrostBoltRanges[level] * (1f + playerSave.GetIceRangeModifier());
				case Utils.TowerType.LongBolt:
					return LongBoltRanges[level] * (1f + playerSave.GetIceRangeModifier() + (playerSave.HasAdvancedUpgrade(Utils.TowerType.LongBolt) ? 0.2f : 0f));

				case Utils.TowerType.Fire:
					return FireRanges[level] * (1f + playerSave.GetFireRangeModifier());
				case Utils.TowerType.Rapid:
					return RapidRanges[level] * (1f + playerSave.GetFireRangeModifier());
				case Utils.TowerType.FireBomb:
					return FireBombRanges[level] * (1f + playerSave.GetFireRangeModifier());

				case Utils.TowerType.Lightning:
					return LightningRanges[level] * (1f + playerSave.GetLightningRangeModifier());
				case Utils.TowerType.Branching:
					return BranchingRanges[level] * (1f + playerSave.GetLightningRangeModifier());
				case Utils.TowerType.Charging:
					return ChargingRanges[level] * (1f + playerSave.GetLightningRangeModifier());

				case Utils.TowerType.Earth:
					return EarthRanges[level] * (1f + playerSave.GetEarthRangeModifier());
				case Utils.TowerType.Splash:
					return SpreadRanges[level] * (1f + playerSave.GetEarthRangeModifier());
				case Utils.TowerType.Concussion:
					return ConcussionRanges[level] * (1f + playerSave.GetEarthRangeModifier());
			}

			return 0;
		}

		public static float GetTowerCooldown(Utils.TowerType type, int level)
		{

			switch (type)
			{

				case Utils.TowerType.IceBolt:
					return IceBoltCooldowns[level];
				case Utils.TowerType.FrostBolt:
					return FrostBoltCooldowns[level];
				case Utils.TowerType.LongBolt:
					return LongBoltCooldowns[level];

				case Utils.TowerType.Fire:
					return FireCooldowns[level];
				case Utils.TowerType.Rapid:
					return RapidCooldowns[level] * (playerSave.HasAdvancedUpgrade(Utils.TowerType.Rapid) ? 0.88f : 1f);
				case Utils.TowerType.FireBomb:
					return FireBombCooldowns[level];

				case Utils.TowerType.Lightning:
					return LightningCooldowns[level];
				case Utils.TowerType.Branching:
					return BranchingCooldowns[level] * (playerSave.HasAdvancedUpgrade(Utils.TowerType.Branching) ? 0.85f : 1f);
				case Utils.TowerType.Charging:
					return ChargingCooldowns[level];

				case Utils.TowerType.Earth:
					return EarthCooldowns[level];
				case Utils.TowerType.Splash:
					return SpreadCooldowns[level];
				case Utils.TowerType.Concussion:
					return ConcussionCooldowns[level];
			}

			return 0;
		}

		public static float GetTowerSpeed(Utils.TowerType type, int level)
		{

			switch (type)
			{

				case Utils.TowerType.IceBolt:
					return IceBoltSpeeds[level];
				case Utils.TowerType.FrostBolt:
					return FrostBoltSpeeds[level];
				case Utils.TowerType.LongBolt:
					return LongBoltSpeeds[level];

				case Utils.TowerType.Fire:
					return FireSpeeds[level];
				case Utils.TowerType.Rapid:
					return RapidSpeeds[level];
				case Utils.TowerType.FireBomb:
					return FireBombSpeeds[level];

				case Utils.TowerType.Earth:
					return EarthSpeeds[level];
				case Utils.TowerType.Splash:
					return SpreadSpeeds[level];
				case Utils.TowerType.Concussion:
					return ConcussionSpeeds[level];
			}

			return 0;
		}

		// Display name for a support from the available types
		public static string GetTowerSupportName(Utils.SupportType type)
		{

			switch (type)
			{
				case Utils.SupportType.Damage:
					return "Damage";
				case Utils.SupportType.XP:
					return "XP";
				case Utils.SupportType.Range:
					return "Range";
				case Utils.SupportType.Gold:
					return "Gold";
			}

			return string.Empty;
		}

		public static Vector3 GetMineOffset(GroundTileScript gts)
		{

			if (gts.DugNorth && gts.DugEast)
				return new Vector3(7f, 7f);
			if (gts.DugNorth && gts.DugWest)
				return new Vector3(-7f, 7f);

			if (gts.DugSouth && gts.DugEast)
				return new Vector3(7f, -7f);
			if (gts.DugSouth && gts.DugWest)
				return new Vector3(-7f, -7f);

			return Vector3.zero;
		}

		// Check if a mine is active
		public static bool IsActiveMineType(Utils.MineType type)
		{

			if (type == Utils.MineType.None || type == Utils.MineType.Exploded)
				return false;

			return true;
		}

		// Returns a random enemy move type
		public static Utils.EnemyMoveType GetRandomMoveType()
		{

			int iType = gameState.random.Next(0, 3);

			switch (iType)
			{
				case 0:
					return Utils.EnemyMoveType.Left;
				case 1:
					return Utils.EnemyMoveType.Right;
				default:
					return Utils.EnemyMoveType.Center;
			}
		}

		// Work out the offset an enemy has from the middle
		public static float GetEnemyPathOffset(Utils.EnemyMoveType moveType, Utils.EnemyType type, int level)
		{
			if (type == Utils.EnemyType.Armored || type == Utils.EnemyType.Taunt ||
				type == Utils.EnemyType.Destroyer || type == Utils.EnemyType.FinalBoss)
			{
				if (moveType == Utils.EnemyMoveType.Left)
					return -15f;
				if (moveType == Utils.EnemyMoveType.Right)
					return 15f;
				return 0f;
			}
			else if (type == Utils.EnemyType.Weak || type == Utils.EnemyType.Normal ||
				type == Utils.EnemyType.Fast || type == Utils.EnemyType.LightningElemental)
			{
				if (moveType == Utils.EnemyMoveType.Left)
					return -14f + gameState.random.Next(-4, 5);
				if (moveType == Utils.EnemyMoveType.Right)
					return 14f + gameState.random.Next(-4, 5);
				return gameState.random.Next(-4, 5);
			}
			else if (type == Utils.EnemyType.Tough || type == Utils.EnemyType.EarthElemental ||
				type == Utils.EnemyType.FireElemental || type == Utils.EnemyType.Ogre ||
				(type == Utils.EnemyType.Splitter && level == 4))
			{
				if (moveType == Utils.EnemyMoveType.Left)
					return -12f + gameState.random.Next(-3, 4);
				if (moveType == Utils.EnemyMoveType.Right)
					return 12f + gameState.random.Next(-3, 4);
				return gameState.random.Next(-3, 4);
			}
			else if (type == Utils.EnemyType.Spawner && level == 2)
			{
				if (moveType == Utils.EnemyMoveType.Left)
					return -7f;
				if (moveType == Utils.EnemyMoveType.Right)
					return 7f;
				return 0f;
			}



			if (moveType == Utils.EnemyMoveType.Left)
				return -15f + gameState.random.Next(-3, 4);
			if (moveType == Utils.EnemyMoveType.Right)
				return 15f + gameState.random.Next(-3, 4);
			return gameState.random.Next(-3, 4);
		}

		// Pad out a number - because .Net cannot be trusted to store 0.50 as "0.5" but 0.34 as "0.34000001"
		public static string ZeroPadNumber(double d, int decimals)
		{
			string zeroPadded = Math.Round(d, decimals).ToString(System.Globalization.CultureInfo.InvariantCulture);

			if (decimals > 0)
			{
				if (zeroPadded.IndexOf(".") < 0)
					zeroPadded += ".0";

				while (zeroPadded.Substring(zeroPadded.IndexOf(".") + 1, zeroPadded.Length - (zeroPadded.IndexOf(".") + 1)).Length < decimals)
					zeroPadded += "0";
			}

			return zeroPadded;
		}

		// Pad a string with 0's to get it to the correct total length
		public static string ZeroPadInt(int i, int totalCharacters)
		{

			string zeroPaddedNumber = i.ToString();

			while (zeroPaddedNumber.Length < totalCharacters)
			{

				zeroPaddedNumber = "0" + zeroPaddedNumber;
			}

			return zeroPaddedNumber;
		}

		public static string ZeroPadNumber(float f, int decimals)
		{

			return ZeroPadNumber(Convert.ToDouble(f), decimals);
		}

        
        // Convert an XP level into current and next required amounts
		public static void GetXPLevelRequirement(Utils.TowerType type, int level, out double previousLevel, out double nextLevel)
		{
            // if we don't have a basic tower type, we need to check for unlocks
            if ( !(type == TowerType.IceBolt || type == TowerType.Fire || type == TowerType.Lightning || type == TowerType.Earth) ) {

                if (level == 3) {
			        previousLevel = -1;
			        nextLevel = -1;
			        return;
		        }

                // advanced tower type, so fiddle with the level for max clamping
                level += 3;                
            } else {
                if (level == 3) {
                    switch (type) {
                        case TowerType.IceBolt:
                            if (!playerSave.Unlocked_LongBolt && !playerSave.Unlocked_Frostbolt) {
                                previousLevel = -1;
                                nextLevel = -1;
                                return;
                            }
                            break;
                        case TowerType.Fire:
                            if (!playerSave.Unlocked_Rapid && !playerSave.Unlocked_FireBomb) {
                                previousLevel = -1;
                                nextLevel = -1;
                                return;
                            }
                            break;
                        case TowerType.Lightning:
                            if (!playerSave.Unlocked_Branching && !playerSave.Unlocked_Charging) {
                                previousLevel = -1;
                                nextLevel = -1;
                                return;
                            }
                            break;
                        case TowerType.Earth:
                            if (!playerSave.Unlocked_Splash && !playerSave.Unlocked_Concussion) {
                                previousLevel = -1;
                                nextLevel = -1;
                                return;
                            }
                            break;
                    }

                }
            }

            previousLevel = XPRequirements[level-1];
            nextLevel = XPRequirements[level];

		}

        public static void GetXPValues(Utils.TowerType type, int level, double currentXP, out double adjustedXP, out double requiredXP)
		{
            // advanced tower type, so fiddle with the level for lookup
            if (!(type == TowerType.IceBolt || type == TowerType.Fire || type == TowerType.Lightning || type == TowerType.Earth)) {
                level += 3;
            }

            adjustedXP = currentXP - XPRequirements[level - 1];
            requiredXP = XPRequirements[level] - XPRequirements[level - 1];

            if (adjustedXP < 0)
				adjustedXP = 0;
			if (adjustedXP > requiredXP)
				adjustedXP = requiredXP;
		}

		public static bool CanUpgrade(Utils.TowerType type, int level, double currentXP)
		{
			if (!playerSave.Unlocked_TowerUpgrades)
				return false;
            if (level == 3 && !(type == TowerType.Fire || type == TowerType.IceBolt || type == TowerType.Lightning || type == TowerType.Earth)) {
				return false;
            }

			double adjustedXP;
			double requiredXP;
			GetXPValues(type, level, currentXP, out adjustedXP, out requiredXP);

			if (adjustedXP >= requiredXP)
				return true;

			return false;
		}

		// Work out the upgrade cost for a tower and apply modifiers based on the players current skill variables
		public static int GetTowerUpgradeCost(Utils.TowerType towerType, int level)
		{
			if (level == 1)
            {
                if (towerType == TowerType.IceBolt || towerType == TowerType.Fire || towerType == TowerType.Lightning || towerType == TowerType.Earth)
                {
                    return 100;
                }
            }

			double nextLevelCost = 0;

			double costModifier = 0;
			if (towerType == Utils.TowerType.IceBolt || towerType == Utils.TowerType.FrostBolt || towerType == Utils.TowerType.LongBolt)
				costModifier = playerSave.GetIceCostModifier();
			else if (towerType == Utils.TowerType.Fire || towerType == Utils.TowerType.FireBomb || towerType == Utils.TowerType.Rapid)
				costModifier = playerSave.GetFireCostModifier();
			else if (towerType == Utils.TowerType.Lightning || towerType == Utils.TowerType.Charging || towerType == Utils.TowerType.Branching)
				costModifier = playerSave.GetLightningCostModifier();
			else if (towerType == Utils.TowerType.Earth || towerType == Utils.TowerType.Splash || towerType == Utils.TowerType.Concussion)
				costModifier = playerSave.GetEarthCostModifier();

			// Don't upgrade no type towers..
			if (towerType == Utils.TowerType.None)
				return 0;

			if (towerType == Utils.TowerType.IceBolt || towerType == Utils.TowerType.Fire || towerType == Utils.TowerType.Lightning || towerType == Utils.TowerType.Earth)
			{
				if (level == 2)
					nextLevelCost = 50;
				else if (level == 3)
					nextLevelCost = 100;
			}
			else
			{
				if (level == 1)
					nextLevelCost = 200;
				else if (level == 2)
					nextLevelCost = 250;
				else if (level == 3)
					nextLevelCost = 300;
			}

			return Convert.ToInt32(nextLevelCost * (1d - costModifier));
		}

		public static void StartFlurrySession()
		{
			if (!Utils.Analytics_FlurrySessionStarted)
			{
				KHD.FlurryAnalytics.Instance.StartSession(Utils.AnalyticsFlurryKeyIOS,
					Utils.AnalyticsFlurryKeyAndroid, true);

                KHD.FlurryAnalytics.Instance.replicateDataToUnityAnalytics = false;

				Analytics_FlurrySessionStarted = true;
			}
		}

        // Event to log without any parameters
        public static void LogEvent(string eventName, bool logToUA = false, bool logToFlurry = true)
		{
			LogEvent(eventName, (Dictionary<string, string>)null, logToUA, logToFlurry);
		}
		public static void LogEvent(string eventName, string parameterName, string parameterValue, bool logToUA = false, bool logToFlurry = true)
		{
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			parameters.Add(parameterName, parameterValue);


			LogEvent(eventName, parameters, logToUA, logToFlurry);
		}

        // NOTE: Unity only accepts 10 or less parameters! 
        // -- Additional ones get skipped silently, no crashes etc.. So log additional events with additional names for those extra params.
		public static void LogEvent(string eventName, Dictionary<string, string> parameters, bool logToUA, bool logToFlurry)
		{
			if (logToUA)
			{
				try
				{
					if (parameters == null)
					{
						// We has to pass something, so passed BLANKSs
						Dictionary<string, object> analyticsParameters = new Dictionary<string, object>();
						analyticsParameters.Add("BLANK", "0");

						UnityEngine.Analytics.Analytics.CustomEvent(eventName, analyticsParameters);
					}
					else
					{
						Dictionary<string, object> analyticsParameters = new Dictionary<string, object>();
						foreach (KeyValuePair<string, string> pair in parameters)
						{
							analyticsParameters.Add(pair.Key, pair.Value);
						}

						UnityEngine.Analytics.Analytics.CustomEvent(eventName, analyticsParameters);
					}
				}
				catch (Exception)
				{
				}
			}

			if (logToFlurry)
			{
				try
				{
					if (parameters == null)
					{
						KHD.FlurryAnalytics.Instance.LogEvent(eventName, false);
						Debug.Log(eventName);
					}
					else
					{
						KHD.FlurryAnalytics.Instance.LogEventWithParameters(eventName, parameters, false);
						Debug.Log(eventName);
					}
				}
				catch (Exception)
				{
				}
			}
		}

        // Show or Hide ads
        public static void SetShowAds(bool show)
        {

            Debug.Log("=== SetShowAds ===");
            if (TestMode && TestMode_HideAd)
				show = false;
			else if (TestMode && TestMode_ForceShowAd)
				show = true;

			if (show != ShowAds)
			{
				Debug.Log("=== SetShowAds === > " + show.ToString());
				ShowAds = show;

				// Only set the ad if we aren't delaying!
				if (!delayBannerAd && adManager != null)
				{
					Debug.Log("=== SetShowAds === > adManager & not delay");
					adManager.ShowOrHideAdBanner();
				}
			}
		}

		public static void SetDelayedAdsOff()
        {
            Debug.Log("SetDelayedAdsOff");

            if (delayBannerAd)
            {
                Debug.Log("SetDelayedAdsOff B");
                delayBannerAd = false;
				adManager.ShowOrHideAdBanner();
			}
		}


		// Set Jeweller access
		public static void SetHasJeweller(bool hasJeweller)
		{
			if (HasJeweller != hasJeweller)
			{
				HasJeweller = hasJeweller;
				if (HasJewellerChanged != null)
					HasJewellerChanged(null, null);
			}
		}

		public static void SetHasCastle1(bool hasCastle)
		{
			HasCastle1 = hasCastle;

			if (!hasCastle && GetSelectedCastle() == 1)
				SetSelectedCastle(0);
		}

		public static void SetHasCastle2(bool hasCastle)
		{
			HasCastle2 = hasCastle;

			if (!hasCastle && GetSelectedCastle() == 2)
				SetSelectedCastle(0);
		}

		public static void SetHasCastle3(bool hasCastle)
		{
			HasCastle3 = hasCastle;

			if (!hasCastle && GetSelectedCastle() == 3)
				SetSelectedCastle(0);
		}

		// Set IAP findings
		public static void SetupIAPLicenses(bool loadFromBackup)
		{

			bool hasRemoveAds = false;
			bool hasJeweller = false;
			bool hasComplete = false;
            bool hasAdvanced = false;
        	bool castle1 = false;
			bool castle2 = false;
			bool castle3 = false;

			// Try to load the IAP from store that cover the user..
			if (!loadFromBackup)
			{

				string cache = string.Empty;

				if (iapManager.HasProduct(IAPDefinitions.IAPType.RemoveAds))
				{
					hasRemoveAds = true;
					cache += IAPDefinitions.GetProductID(IAPDefinitions.IAPType.RemoveAds) + ",";
				}
				if (iapManager.HasProduct(IAPDefinitions.IAPType.Jeweller))
				{
					hasJeweller = true;
					cache += IAPDefinitions.GetProductID(IAPDefinitions.IAPType.Jeweller) + ",";
				}
				if (iapManager.HasProduct(IAPDefinitions.IAPType.Special1))
				{
					hasComplete = true;
					cache += IAPDefinitions.GetProductID(IAPDefinitions.IAPType.Special1) + ",";
				}
				if (iapManager.HasProduct(IAPDefinitions.IAPType.Special2))
				{
					hasAdvanced = true;
					cache += IAPDefinitions.GetProductID(IAPDefinitions.IAPType.Special2) + ",";
				}
				if (iapManager.HasProduct(IAPDefinitions.IAPType.Castle1))
				{
					castle1 = true;
					cache += IAPDefinitions.GetProductID(IAPDefinitions.IAPType.Castle1) + ",";
				}
				if (iapManager.HasProduct(IAPDefinitions.IAPType.Castle2))
				{
					castle2 = true;
					cache += IAPDefinitions.GetProductID(IAPDefinitions.IAPType.Castle2) + ",";
				}
				if (iapManager.HasProduct(IAPDefinitions.IAPType.Castle3))
				{
					castle3 = true;
					cache += IAPDefinitions.GetProductID(IAPDefinitions.IAPType.Castle3) + ",";
				}

				playerData.IAPCache = cache;
			}
			else
			{
				// Fall back if the store isn't picking up purchases!
				string cache = playerData.IAPCache.ToString();

				hasRemoveAds = cache.Contains(IAPDefinitions.GetProductID(IAPDefinitions.IAPType.RemoveAds));
				hasJeweller = cache.Contains(IAPDefinitions.GetProductID(IAPDefinitions.IAPType.Jeweller));
				hasComplete = cache.Contains(IAPDefinitions.GetProductID(IAPDefinitions.IAPType.Special1));
				hasAdvanced = cache.Contains(IAPDefinitions.GetProductID(IAPDefinitions.IAPType.Special2));
				castle1 = cache.Contains(IAPDefinitions.GetProductID(IAPDefinitions.IAPType.Castle1));
				castle2 = cache.Contains(IAPDefinitions.GetProductID(IAPDefinitions.IAPType.Castle2));
				castle3 = cache.Contains(IAPDefinitions.GetProductID(IAPDefinitions.IAPType.Castle3));
			}

			SetShowAds(!(hasRemoveAds || hasJeweller || hasComplete || hasAdvanced || castle1 || castle2 || castle3));
			SetHasJeweller(hasJeweller || hasComplete);
			SetHasCastle1(castle1 || hasAdvanced);
			SetHasCastle2(castle2 || hasAdvanced);
			SetHasCastle3(castle3 || hasAdvanced);

			SetSelectedCastle(playerData.PrefferedCastle);
		}

		// Get the number of non consumables the user has purchased
		public static int GetNumberOfNonConsumablesOwned()
		{
			int total = 0;

			total += (iapManager.HasProduct(IAPDefinitions.IAPType.RemoveAds) ? 1 : 0);
			total += (iapManager.HasProduct(IAPDefinitions.IAPType.Jeweller) ? 1 : 0);
			total += (iapManager.HasProduct(IAPDefinitions.IAPType.Special1) ? 1 : 0);
			total += (iapManager.HasProduct(IAPDefinitions.IAPType.Special2) ? 1 : 0);
			total += (iapManager.HasProduct(IAPDefinitions.IAPType.Castle1) ? 1 : 0);
			total += (iapManager.HasProduct(IAPDefinitions.IAPType.Castle2) ? 1 : 0);
			total += (iapManager.HasProduct(IAPDefinitions.IAPType.Castle3) ? 1 : 0);

			return total;
		}

		// Have the user IAP a bundle
		public static bool HasPurchasedAnyIAP()
		{
			return playerData.IAPsHandled.ToString().Length > 0;
		}

		// Have the user IAP a bundle
		public static bool HasPurchasedAnyConsumable()
		{
			return playerData.IAPsHandled.ToString().ToUpper().Contains("DIAMOND");
		}

		// Does a product get rid of ads
		public static bool HandleIAP(IAPDefinition iap)
		{
			bool addTracking = false;

			if (iap != null)
			{
				Debug.Log("Handling IAP: " + iap.ID.ToString());

				TestMode_ForceShowAd = false;

				// Reset special offer check!
				if (iap.IAPType == IAPDefinitions.IAPType.Special1 || iap.IAPType == IAPDefinitions.IAPType.Special2)
				{
					playerData.DontAllowSpecialOfferBeforeThisDate = DateTime.Now.AddDays(2);
				}

				// Diamonds to add?
				if (iap.Diamonds > 0)
					Utils.AddDiamonds(iap.Diamonds, true);

				// Remove ads?
				if (iap.HidesAds)
					Utils.SetShowAds(false);

				// Jeweller Tower?
				if (iap.UnlocksJeweller)
					Utils.SetHasJeweller(true);

				// Castles?
				if (iap.IAPType == IAPDefinitions.IAPType.Castle1)
				{
					Utils.SetHasCastle1(true);
					Utils.SetSelectedCastle(1);
				}

				if (iap.IAPType == IAPDefinitions.IAPType.Castle2)
				{
					Utils.SetHasCastle2(true);
					Utils.SetSelectedCastle(2);
				}

				if (iap.IAPType == IAPDefinitions.IAPType.Castle3)
				{
					Utils.SetHasCastle3(true);
					Utils.SetSelectedCastle(3);
				}

				// Special bundle adds all castles
				if (iap.IAPType == IAPDefinitions.IAPType.Special2)
				{
					Utils.SetHasCastle1(true);
					Utils.SetHasCastle2(true);
					Utils.SetHasCastle3(true);
					Utils.SetSelectedCastle(1);
				}

				// If it's a consumable, or we haven't already handled this purchase..
				if (iap.Category == IAPDefinitions.IAPCategory.Consumable || !(playerData.IAPsHandled.ToString().Contains(iap.ID.ToString())))
					addTracking = true;

				iapManager.MarkQueuedIAPAsHandled(iap.ID.ToString());

				Utils.Save();

				Debug.Log(iap.ID.ToString() + " handled");
			}

			return addTracking;
		}

		// Get the % of offers watched
		public static double GetVideoOffersWatchedPercent()
		{
			if (playerData.VideoAdOffersCount <= 0)
				return 0;

			return playerData.VideoAdOffersWatched / Convert.ToDouble(playerData.VideoAdOffersCount);
		}

		public static int GetVideoOffersWatchedPercentRoundedInt()
		{
			if (playerData.VideoAdOffersCount <= 0)
				return 0;

			return (playerData.VideoAdOffersWatched * 100) / playerData.VideoAdOffersCount;
		}

		// Due to the way we are branding our font we need to check if the language uses ASCII outside of the normal alphabet 
		public static bool StringSupportedByDefaultFont(string checkString)
		{

			for (int i = 0; i < checkString.Length; i++)
			{

				if (!BasicCurrencyCharacters.Contains(checkString[i].ToString()))
				{

					// We cant display the currency char in the default font %&#%^
					return false;
				}
			}

			return true;
		}

		// Due to the way we are branding our font we need to check based on language it self
		public static bool CurrentLanguageUsesDefaultFont()
		{
			if (LocalizationManager.CurrentLanguage == Utils.LANG_ENGLISH ||
				LocalizationManager.CurrentLanguage == Utils.LANG_FRENCH ||
				LocalizationManager.CurrentLanguage == Utils.LANG_GERMAN ||
				LocalizationManager.CurrentLanguage == Utils.LANG_ITALIAN ||
				LocalizationManager.CurrentLanguage == Utils.LANG_PORTUGUESE ||
				LocalizationManager.CurrentLanguage == Utils.LANG_SPANISH)
			{

				return true;
			}

			return false;
		}

		// Set the currency string for the active game store, formatting it so it
		public static void SetLocalisedPrice(TextMeshPro primaryLabel, TextMeshPro secondardLabel, IAPDefinitions.IAPType IAPtype)
		{
			string pricing = iapManager.GetLocalisedPriceString(IAPtype);

            if (pricing == string.Empty)
            {
				primaryLabel.text = LocalizationManager.GetTermTranslation("Shop/Buy", true, 0, true, false, null, null);

				primaryLabel.gameObject.SetActive(true);
				secondardLabel.gameObject.SetActive(false);
			} 
			else if (Utils.CurrentLanguageUsesDefaultFont() && Utils.StringSupportedByDefaultFont(pricing))
			{
				primaryLabel.text = pricing;

				primaryLabel.gameObject.SetActive(true);
				secondardLabel.gameObject.SetActive(false);
			}
			else
			{
				secondardLabel.text = pricing;

				secondardLabel.gameObject.SetActive(true);
				primaryLabel.gameObject.SetActive(false);
			}
		}

		public static void SetSelectedCastle(int selected)
		{
			if (!InGame)
			{
				if (selected == 3 && HasCastle3)
				{
					if (SelectedCastle != 3)
					{
						SelectedCastle = 3;
						playerData.PrefferedCastle = 3;
						if (SelectedCastleChanged != null)
							SelectedCastleChanged(null, null);
					}
				}
				else if (selected == 2 && HasCastle2)
				{
					if (SelectedCastle != 2)
					{
						SelectedCastle = 2;
						playerData.PrefferedCastle = 2;
						if (SelectedCastleChanged != null)
							SelectedCastleChanged(null, null);
					}
				}
				else if (selected == 1 && HasCastle1)
				{
					if (SelectedCastle != 1)
					{
						SelectedCastle = 1;
						playerData.PrefferedCastle = 1;
						if (SelectedCastleChanged != null)
							SelectedCastleChanged(null, null);
					}
				}
				else if (SelectedCastle != 0)
				{
					SelectedCastle = 0;
					playerData.PrefferedCastle = 0;
					if (SelectedCastleChanged != null)
						SelectedCastleChanged(null, null);
				}
			}
		}

		// Set the default selected castle, or fall back to the default
		public static int GetSelectedCastle()
		{

			if (SelectedCastle == 3 && HasCastle3)
				return 3;

			if (SelectedCastle == 2 && HasCastle2)
				return 2;

			if (SelectedCastle == 1 && HasCastle1)
				return 1;

			return 0;
		}

		public static bool IsIceTowerType(Utils.TowerType type)
		{

			return type == Utils.TowerType.FrostBolt || type == TowerType.LongBolt || type == Utils.TowerType.IceBolt;
		}

		public static bool IsFireTowerType(Utils.TowerType type)
		{

			return type == Utils.TowerType.Fire || type == Utils.TowerType.Rapid || type == Utils.TowerType.FireBomb;
		}

		public static bool IsLightningTowerType(Utils.TowerType type)
		{

			return type == Utils.TowerType.Lightning || type == Utils.TowerType.Branching || type == Utils.TowerType.Charging;
		}

		public static bool IsEarthTowerType(Utils.TowerType type)
		{

			return type == Utils.TowerType.Earth || type == Utils.TowerType.Splash || type == Utils.TowerType.Concussion;
		}
        			
		public static bool IsBasicTowerType(Utils.TowerType type)
		{
			return type == Utils.TowerType.IceBolt || type == Utils.TowerType.Fire || type == Utils.TowerType.Lightning || type == Utils.TowerType.Earth;
		}

        public static bool IsAdvancedTowerType(Utils.TowerType type)
        {
            return type == Utils.TowerType.FrostBolt || type == TowerType.LongBolt || type == TowerType.Rapid || type == TowerType.FireBomb || type == TowerType.Branching || type == TowerType.Charging || type == TowerType.Splash || type == TowerType.Concussion;
        }

		public static void AddDiamonds(int diamonds, bool save = true)
		{
			if (diamonds != 0)
			{
				playerData.Diamonds += diamonds;

				// If negative, track when we pass certain thresholds usually for achievements
				if (diamonds < 0)
				{
					if (playerData.DiamondsSpent < 1500 && (playerData.DiamondsSpent - diamonds) >= 1500)
						playerData.UnlockAchievement(PlayerData.AchievementKey.DiamondSpender_1500);
					else if (playerData.DiamondsSpent < 15000 && (playerData.DiamondsSpent - diamonds) >= 15000)
						playerData.UnlockAchievement(PlayerData.AchievementKey.DiamondSpender_15000);

					playerData.DiamondsSpent -= diamonds;
					
					if (gameState != null)
						gameState.DiamondsSpent -= diamonds;
				}

				if (playerData.Diamonds < 0)
					playerData.Diamonds = 0;
				else if (playerData.Diamonds > MaximumAllowedDiamonds)
					playerData.Diamonds = MaximumAllowedDiamonds;

				ObscuredPrefs.SetInt("PlayerData.Diamonds", playerData.Diamonds); // Extra safety 

				if (DiamondsUpdated != null)
					DiamondsUpdated(diamonds, null);
			}

			if (save)
				Utils.Save();
		}

		// Get the total % of stars
		public static string GetTotalStarsPercentString()
		{
			int wholeNumber = (int)Math.Round(Convert.ToDouble(playerSave.TotalStars) / Convert.ToDouble(TotalNumberOfStarsInGame) * 100d, 0);

			if (playerSave.TotalStars > 0 && wholeNumber == 0)
				return "1<size=-70>%</size>";
			if (playerSave.TotalStars != TotalNumberOfStarsInGame && wholeNumber == 100)
				return "99<size=-70>%</size>";

			return wholeNumber + "<size=-70>%</size>";
		}

		// Get the total % of relics
		public static string GetTotalRelicsPercentString()
		{
			int wholeNumber = (int)Math.Round(Convert.ToDouble(playerSave.TotalRelics) / Convert.ToDouble(TotalNumberOfRelicsInGame) * 100d, 0);

			if (playerSave.TotalRelics > 0 && wholeNumber == 0)
				return "1<size=-70>%</size>";
			if (playerSave.TotalRelics != TotalNumberOfRelicsInGame && wholeNumber == 100)
				return "99<size=-70>%</size>";

			return wholeNumber + "<size=-70>%</size>";
		}

		public static string CutLastOccurenceFromString(string source, string stringToCutOut)
		{

			int occurencePoint = source.LastIndexOf(stringToCutOut);

			if (occurencePoint >= 0)
			{
				string returnValue = string.Empty;

				if (occurencePoint > 0)
				{
					returnValue += source.Substring(0, occurencePoint);
				}

				if ((occurencePoint + stringToCutOut.Length) < source.Length)
				{
					returnValue += source.Substring(occurencePoint + stringToCutOut.Length, source.Length - (occurencePoint + stringToCutOut.Length));
				}

				return returnValue;
			}

			return source;
		}

		public static string GetLevelNumberGroup(int levelNumber)
		{

			int count = 0;
			int number = 0;
			while (true)
			{

				count++;

				if (levelNumber < (count * 10))
				{
					number = count - 1;
					break;
				}

				if (count > 100)
				{
					number = 99;
					break;
				}
			}

			return ZeroPadInt(number, 2);
		}

		// Group into chunks
		public static int GetGroupedIntTotalPlayTime(int minutes)
		{
			if (minutes <= 60)
				return minutes;
			if (minutes <= 300)
				return ((minutes / 5) * 5);
			if (minutes < 2400)
				return ((minutes / 15) * 15);

			return ((minutes / 60) * 60);
		}

		// Group into chunks
		public static int GetGroupedIntGameTime(int seconds)
		{
			if (seconds <= 1800)
				return ((seconds / 30) * 30);

			return ((seconds / 60) * 60);
		}

		// Group into chunks
		public static int GetGroupedIntDollars(int dollars)
		{
			if (dollars <= 100)
				return dollars;
			if (dollars < 500)
				return ((dollars / 5) * 5);
			if (dollars < 1000)
				return ((dollars / 10) * 10);
			if (dollars < 5000)
				return ((dollars / 50) * 50);
			if (dollars < 15000)
				return ((dollars / 100) * 100);

			return ((dollars / 1000) * 1000);
		}

		// Group into chunks
		public static int GetGroupedIntScore(int score)
		{

			return ((score / 50) * 50);
		}

		// Group into chunks
		public static int GetGroupedIntDiamonds(int diamonds)
		{
			if (diamonds <= 25000)
				return ((diamonds / 250) * 250);
			if (diamonds < 100000)
				return ((diamonds / 1000) * 1000);
			if (diamonds < 1000000)
				return ((diamonds / 10000) * 10000);

			return ((diamonds / 50000) * 50000);
		}

		public static string GetPixelWidthString(float width)
		{

			if (width <= 600)
				return "600px";
			if (width <= 640)
				return "640px";
			if (width <= 720)
				return "720px";
			if (width <= 768)
				return "768px";
			if (width <= 800)
				return "800px";
			if (width <= 1080)
				return "1080px";
			if (width <= 1200)
				return "1200px";

			return "+1536px";
		}

		public static string GetGraphicsRAMString(int megabytes)
		{

			if (megabytes <= 128)
				return "128 MB";
			if (megabytes <= 192)
				return "192 MB";
			if (megabytes <= 256)
				return "256 MB";
			if (megabytes <= 512)
				return "512 MB";
			if (megabytes <= 1024)
				return "1 GB";
			if (megabytes <= 1536)
				return "1.5 GB";

			return "2+ GB";
		}

		public static string GetSystemRAMString(int megabytes)
		{

			if (megabytes <= 256)
				return "256 MB";
			if (megabytes <= 512)
				return "512 MB";
			if (megabytes <= 1024)
				return "1 GB";
			if (megabytes <= 1536)
				return "1.5 GB";
			if (megabytes <= 2048)
				return "2 GB";
			if (megabytes <= 3072)
				return "3 GB";

			return "4+ GB";
		}

		public static void SetAndLogSpendLevel(int roundedDollarsSpent)
		{
			int[] baseSpendLevels = new int[]
			{
				1, 2, 3, 4, 5, 6, 7, 8, 9, 10,
				12, 15, 20, 30, 40, 50, 60, 70, 80, 90,
				100, 125, 150, 175, 200, 250, 300, 350, 400, 450,
				500, 600, 700, 800, 900, 1000, 1250, 1500, 1750, 2000,
				3000, 4000, 5000, 6000, 7000, 8000, 9000, 10000, 20000, 30000,
				40000, 50000, 60000, 70000, 80000, 90000, 100000
			};

			for (int i = 0; i < baseSpendLevels.Length; i++)
			{
				if (baseSpendLevels[i] <= roundedDollarsSpent)
				{
					// Is this the first time they've reached this level?
					if (playerData.BaseSpendLevel < baseSpendLevels[i])
					{
						playerData.BaseSpendLevel = baseSpendLevels[i];
						Utils.LogEvent("Player Spend", "Spend Level", playerData.BaseSpendLevel.ToString(), false, true);
					}
				}
				else
					return;
			}
		}

		public static void LogSecondsPlayed(bool isPausing)
		{
			if (isPausing)
			{
				UpdateSecondsPlayed();
				Utils.Save();
			}
			else
			{
				applicationLogTime = DateTime.Now;
			}
		}

		public static void UpdateSecondsPlayed()
		{

			TimeSpan duration = (new TimeSpan(DateTime.Now.Ticks - applicationLogTime.Ticks));
			if (duration.TotalSeconds > 0)
				playerData.SecondsPlayed += Convert.ToInt32(duration.TotalSeconds);

			applicationLogTime = DateTime.Now;
		}

		public static string GetTotalMinutesPlayed(bool group)
		{
			UpdateSecondsPlayed();

			if (group)
				return GetGroupedIntTotalPlayTime(playerData.SecondsPlayed / 60).ToString();
			return (playerData.SecondsPlayed / 60).ToString();
		}

		public static bool BonusChapter1Unlocked() {

			return playerSave.LevelData[61] != null && playerSave.LevelData[61].Unlocked;
		}

		public static void ChangeScene(Scenes scene, bool additiveLoad = false) {

            Debug.Log("PO Alive: " + (persistentObjectsParent != null).ToString());
            
            // Dont destroy PO if it exists!
            if (persistentObjectsParent != null)
                UnityEngine.Object.DontDestroyOnLoad(persistentObjectsParent);
                
            switch (scene) {
				case Scenes.Splash:
                    SceneManager.LoadScene("SplashScene", (additiveLoad ? LoadSceneMode.Additive : LoadSceneMode.Single));
					break;
				case Scenes.PreMenu:
					SceneManager.LoadScene("MenuPreScene", (additiveLoad ? LoadSceneMode.Additive : LoadSceneMode.Single));
					break;
				case Scenes.Menu:
					SceneManager.LoadScene("MenuScene", (additiveLoad ? LoadSceneMode.Additive : LoadSceneMode.Single));
					break;
				case Scenes.PreGame:
					SceneManager.LoadScene("GamePreScene", (additiveLoad ? LoadSceneMode.Additive : LoadSceneMode.Single));
					break;
				case Scenes.Game:
					SceneManager.LoadScene("GameScene", (additiveLoad ? LoadSceneMode.Additive : LoadSceneMode.Single));
					break;
			}
        }


		public static void ResetPersisentObjects()
		{

			// Reset the loading screen
			loadingScreen.transform.parent = persistentObjectsParent.transform;
			helpScreen.transform.parent = persistentObjectsParent.transform;
			achievementsScreen.transform.parent = persistentObjectsParent.transform;
			shopScreen.transform.parent = persistentObjectsParent.transform;
			persistentObjectsParent.transform.parent = null;
			mainCamera = null;

			SetPersistentObjectsButtonCamera(null);
		}

		public static void SetPersistentObjectsButtonCamera(Camera camera)
		{

			tk2dButton[] buttons = persistentObjectsParent.gameObject.GetComponentsInChildren<tk2dButton>(true);
			for (int i = 0; i < buttons.Length; i++)
			{

				buttons[i].viewCamera = camera;
			}
		}

		public static Color GetChapterTint(int index, bool isMenu = false)
		{

			switch (index)
			{
				case 0:
					return ChapterTint_00;
				case 1:
					return ChapterTint_01;
				case 2:
					return ChapterTint_02;
				case 3:
					return ChapterTint_03;
				case 4:
					return ChapterTint_04;
				case 5:

					if (isMenu)
						return ChapterTint_05_Menu;

					return ChapterTint_05;
			}


			return Color.white;
		}

		public static Color GetCloudTint(int index)
		{
			switch (index)
			{
				case 0:
					return CloudTint_00;
				case 1:
					return CloudTint_01;
				case 2:
					return CloudTint_02;
				case 3:
					return CloudTint_03;
				case 4:
					return CloudTint_04;
				case 5:
					return CloudTint_05;
			}

			return Color.white;
		}

		public static string GetCurrentLanguageCode()
		{
            if (LocalizationManager.CurrentLanguage == Utils.LANG_ENGLISH)
			{

				// English
				return "EN-US";

			} else if (LocalizationManager.CurrentLanguage == Utils.LANG_FRENCH)
			{

				// French
				return "FR-FR";

			} else if (LocalizationManager.CurrentLanguage == Utils.LANG_GERMAN)
			{

				// German
				return "DE-DE";

			} else if (LocalizationManager.CurrentLanguage == Utils.LANG_ITALIAN)
			{

				// Italian
				return "IT-IT";

			}else if (LocalizationManager.CurrentLanguage == Utils.LANG_SPANISH)
			{

				// Spanish
				return "ES-ES";

			}else if (LocalizationManager.CurrentLanguage == Utils.LANG_PORTUGUESE)
			{

				// Portuguese
				return "PT-BR";

			} else if (LocalizationManager.CurrentLanguage == Utils.LANG_CHINESE_SIMPLIFIED)
			{

				// Chinese
				return "ZH-CN";

			} else if (LocalizationManager.CurrentLanguage == Utils.LANG_CHINESE_TRADITIONAL)
			{

				// Chinese
				return "ZH-TW";

			} else if (LocalizationManager.CurrentLanguage == Utils.LANG_TURKISH)
			{

				// Turkish
				return "TU-TU";

			} else if (LocalizationManager.CurrentLanguage == Utils.LANG_RUSSIAN)
			{

				// Russian
				return "RU-RU";

			}

			return "EN-US";
        }

        public static string GetPlatform()
        {
#if ( UNITY_IOS )
            return "iOS";
#endif
            return "Android";
        }
        public enum TileType
		{
			Dirt = 0,
			Gold = 1,
			GoldSmall = 2,
			Crystal = 3,
			CrystalSmall = 4,
			Tunnel = 5,
			Relic = 6,
			Lava = 7,
			Stone = 8,
			None = 9,
			Diamond = 10,
			DiamondSmall = 11,
			Power = 12,
			Map = 13,
		}

		public enum DiggableType
		{
			None = 0,
			Diggable = 1,
			Blocked = 2,
			TemporarilyBlocked = 3,
			FutureBlocked = 4,
		}

		public enum TowerType
		{
			None = 0,
			IceBolt = 1,
			FrostBolt = 2,
			LongBolt = 3,
			Fire = 4,
			Rapid = 5,
			FireBomb = 6,
			Lightning = 7,
			Branching = 8,
			Charging = 9,
			Earth = 10,
			Splash = 11,
			Concussion = 12,
		}

		public enum SupportType
		{
			None = 0,
			Damage = 1,
			XP = 2,
			Range = 3,
			Gold = 4,
		}

		public enum SkillCategory
		{
			Ice = 0,
			Fire = 1,
			Lightning = 2,
			Earth = 3,
            Relic = 4,
            None = 5
        }

		public enum ProjectileType
		{
			None = 0,
			IceBolt = 1,
			FrostBolt = 2,
			LongBolt = 3,
			Fire = 4,
			Rapid = 5,
			FireBomb = 6,
			Lightning = 7,
			Branching = 8,
			Charging = 9,
			Earth = 10,
			Spread = 11,
			Concussion = 12,
			ItemFireBall = 13,
		}

		public enum EnemyType
		{
			None = 0,
			Weak = 1,
			Fast = 2,
			Normal = 3,
			Tough = 4,
			Ogre = 5,
			Splitter = 6,
			Armored = 7,
			Ghost = 8,
			Taunt = 9,
			FinalBoss = 10,
			Spawner = 11,
			IceElemental = 12,
			FireElemental = 13,
			LightningElemental = 14,
			EarthElemental = 15,
			IceBolt = 16,
			Destroyer = 17,
		}

		public enum EnemyMoveType
		{
			Center = 0,
			Left = 1,
			Right = 2,
			LeftRight = 3,
			LeftRightCenter = 4,
		}

		public enum RelicType
		{
			None = 0,
			Health = 1,
			Speed = 2,
			Number = 3,
			Gold = 4,
		}

		public enum MineType
		{
			Damage = 0,
			Freeze = 1,
			Acid = 2,
			Sticky = 3,
			Exploded = 4,
			None = 5,
		}

		public enum ItemType
		{
			RepairEarth = 0,
			Missile = 1,
			PowerOrb = 2,
			Freeze = 3,
			TreasureChest = 4,
			Fireball = 5,
		}

		// Types of missle available
		public enum MissileType
		{
			Fireball = 0,
			Damage = 1,
		}

        // Startup scenes of the game
        public enum Scenes
        {
            Splash = 0,
            PreMenu = 1,
            Menu = 2,
            PreGame = 3,
            Game = 4
        }

        #endregion
    }

}
