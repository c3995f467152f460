/*
 * Keeps the player's settings and counters as public fields, plus a record of which achievements
 * are unlocked. That record lives in AchievementUnlocks under each AchievementKey's name, and
 * reaches XML as a string array through UnlockedAchievements. UnlockAchievement adds a name to
 * that record, then raises AchievementUnlocked with the matching definition from
 * Utils.GetAchievementByKey.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using CodeStage.AntiCheat.ObscuredTypes;

namespace Dig.Common
{
    /// <summary>
    /// The player's settings, purchases, counters and achievements. Saved as XML by Utils.Save;
    /// the six [XmlIgnore] values it does not carry are stored apart in ObscuredPrefs.
    /// </summary>
    public class PlayerData
    {
        /// <summary>
        /// Saves store each achievement by its member name, not its number. Reordering members
        /// leaves saved unlocks intact, but renaming one makes an earlier save's entry for it go
        /// unmatched.
        /// </summary>
        public enum AchievementKey
        {
            CompleteLevel_1,
            CompleteChapter_1,
            CompleteChapter_2,
            CompleteChapter_3,
            CompleteChapter_4,
            Stars_90,
            Stars_180,
            Relic_1,
            Relic_30,
            Relic_60,
            BuildTower_100,
            BuildTower_1000,
            BuildSupport_50,
            BuildSupport_500,
            BuildTrap_25,
            BuildTrap_250,
            BuildIceTowers_500,
            BuildFireTowers_500,
            BuildLightningTowers_500,
            BuildEarthTowers_500,
            Gold_10000,
            Gold_100000,
            Crystal_5000,
            Crystal_50000,
            Diamond_1000,
            Diamond_10000,
            Power_20,
            Power_200,
            EnemiesKilled_5000,
            EnemiesKilled_50000,
            Survival_10,
            Survival_20,
            MaxTowerUpgrade_1,
            MaxTowerUpgrade_8,
            TowerFullySupported,
            SupportFullyUtilised,
            FullPotential,
            MaxHitDamage,
            FrozenStickyStun,
            FireballKills_30,
            TrapExplosion_12,
            SplashDamageKills_10,
            DiamondSpender_1500,
            DiamondSpender_15000,
            CompleteChapter_5,
            Stars_216,
            Relic_72,
        }

        /// <summary>
        /// Raised only from UnlockAchievement, synchronously, after the unlock is already recorded.
        /// </summary>
        public event EventHandler<AchievementUnlockedEventArgs> AchievementUnlocked;

        /// <summary>
        /// Kept out of XML directly but written and read through UnlockedAchievements. Lookups must
        /// use the enum member name, e.g. "Relic_30".
        /// </summary>
        [XmlIgnore] public Dictionary<string, bool> AchievementUnlocks = new Dictionary<string, bool>();
        public bool AutoGameHubLogin;
        public int BaseSpendLevel;
        public double BaseTotalSpend;
        public string DefaultLanguage;
        /// <summary>
        /// ObscuredInt and ObscuredString come from the CodeStage AntiCheat library and convert
        /// implicitly to and from int and string.
        /// </summary>
        [XmlIgnore] public ObscuredInt Diamonds;
        public int DiamondsSpent;
        public DateTime DontAllowSpecialOfferBeforeThisDate;
        public bool HighQualityEffects = true;
        [XmlIgnore] public ObscuredString IAPCache = string.Empty;
        [XmlIgnore] public ObscuredString IAPQueue = string.Empty;
        [XmlIgnore] public ObscuredString IAPsHandled = string.Empty;
        public bool LoggedCalculatedAdHeight;
        public bool LoggedMissingScreenDPI;
        public bool LoggedModifiedAdHeight;
        public bool OfferVideoAds = true;
        public bool PlayMusic = true;
        public bool PlaySounds = true;
        public bool PlayVibrations = true;
        public int PrefferedCastle;
        public int PurchaseNumber;
        public bool RequestReview = true;
        public DateTime RequestReviewDate;
        public bool RequestedReviewOnce;
        public int SecondsPlayed;
        public bool SeenSpecialOffer1;
        public bool SeenSpecialOffer2;
        public bool ShowJewellerInGame = true;
        public bool ShowRemoveAdsInGame = true;
        public DateTime ShowSpecialOfferRefreshDate;
        public int SpecialOfferShowCounter;
        [XmlIgnore] public ObscuredInt SurvivalHighestScore;
        public int SurvivalHighestWave;
        public int SurvivalLastScore;
        public int TimesLoaded;
        [XmlIgnore] public ObscuredString UsedSafeCodes = string.Empty;
        public int VideoAdOffersCount;
        public int VideoAdOffersWatched;
        public bool VideoAdOffersWatchedThreeInARow;
        public bool VideoAdWatchedFor100;
        public string licenseID;

        /// <summary>
        /// The saved form of AchievementUnlocks: the keys of the unlocked achievements.
        /// </summary>
        public string[] UnlockedAchievements
        {
            get
            {
                // Only entries whose value is true are written out. An empty dictionary gives an
                // empty array, not null.
                List<string> keys = new List<string>();
                foreach (KeyValuePair<string, bool> unlock in AchievementUnlocks)
                {
                    if (unlock.Value)
                        keys.Add(unlock.Key);
                }
                return keys.ToArray();
            }
            set
            {
                // Clearing first makes a load replace the whole record instead of merging into it.
                // A null array throws at the foreach, after the clear.
                AchievementUnlocks.Clear();
                foreach (string key in value)
                {
                    // Repeated keys collapse into one entry, and every key read back counts as
                    // unlocked.
                    AchievementUnlocks[key] = true;
                }
            }
        }

        /// <summary>
        /// Marks the achievement unlocked and raises AchievementUnlocked, the first time only.
        /// </summary>
        public void UnlockAchievement(AchievementKey key)
        {
            // Enum ToString gives the member name, e.g. AchievementKey.Stars_90 becomes
            // "Stars_90".
            string name = key.ToString();

            // ContainsKey guards the indexer, which would throw KeyNotFoundException for a missing
            // key. A key stored as false falls through and is unlocked.
            if (AchievementUnlocks.ContainsKey(name) && AchievementUnlocks[name])
                return;

            // Recorded before the event fires, so a handler that unlocks the same key again
            // returns early.
            AchievementUnlocks[name] = true;

            // With no subscribers the unlock is still recorded, only silently.
            if (AchievementUnlocked != null)
            {
                AchievementUnlockedEventArgs args = new AchievementUnlockedEventArgs();
                args.Definition = Utils.GetAchievementByKey(name);
                args.AchivementKey = key;
                AchievementUnlocked(this, args);
            }
        }
    }
}
