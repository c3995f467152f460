/*
 * Checks persistence. Fresh.Saved sets fields and saves them, Fresh.Restart reloads, and the test
 * compares each field. A broken progress save is passed to Fresh.App as the stored data. Licences
 * come from purchase receipts, or from a cache while the store cannot start.
 */
using System;
using Xunit;
using StandIn;
using Dig.Common;

namespace Dig.Tests
{
    /// <summary>Saving and loading, and store licences.</summary>
    public class SaveTests
    {
        [Fact]
        public void ASavedGameLoadsBackWhole()
        {
            // A fixed time lets the review date be compared exactly after the load.
            DateTime review = new DateTime(2030, 5, 6, 7, 8, 9);
            Fresh.App();
            Fresh.Saved(() =>
            {
                Utils.playerSave.LevelData[1].Stars = 3;
                Utils.playerSave.LevelData[2].Unlocked = true;
                Utils.playerSave.LevelData[2].Relic = true;
                Utils.playerSave.StarsSpent = 2;
                Utils.playerSave.SeenDiamond = true;
                Utils.playerData.Diamonds = 1234;
                Utils.playerData.SurvivalHighestScore = 4321;
                Utils.playerData.UsedSafeCodes = "317,";
                Utils.playerData.IAPsHandled = "a,";
                Utils.playerData.IAPQueue = "b,";
                Utils.playerData.IAPCache = "c,";
                Utils.playerData.RequestReviewDate = review;
                Utils.playerData.licenseID = "LIC-A";
                Utils.playerData.PlayMusic = false;
                Utils.playerData.UnlockAchievement(PlayerData.AchievementKey.Stars_90);
            });

            // Each load adds one to TimesLoaded.
            int timesLoaded = Utils.playerData.TimesLoaded;
            Fresh.Restart();
            Assert.Equal(timesLoaded + 1, Utils.playerData.TimesLoaded);
            Assert.Equal(3, Utils.playerSave.LevelData[1].Stars);
            Assert.True(Utils.playerSave.LevelData[2].Unlocked && Utils.playerSave.LevelData[2].Relic);
            // Level 3 stays locked: only what was saved comes back.
            Assert.False(Utils.playerSave.LevelData[3].Unlocked);
            // Available stars are 3 earned minus 2 spent.
            Assert.Equal(1, Utils.playerSave.AvailableStars);
            Assert.Equal(new[] { 1234, 4321 }, new[] { (int)Utils.playerData.Diamonds, (int)Utils.playerData.SurvivalHighestScore });
            // The lists are joined with spaces, and each keeps its trailing comma.
            Assert.Equal("317, a, b, c,", string.Join(" ", Utils.playerData.UsedSafeCodes, Utils.playerData.IAPsHandled, Utils.playerData.IAPQueue, Utils.playerData.IAPCache));
            Assert.Equal(review, Utils.playerData.RequestReviewDate);
            Assert.Equal("LIC-A", Utils.playerData.licenseID);
            Assert.False(Utils.playerData.PlayMusic);
            Assert.True(Utils.playerData.AchievementUnlocks["Stars_90"]);
            Assert.Single(Utils.playerData.AchievementUnlocks);
        }

        [Fact]
        public void ABrokenProgressSaveStartsOverAndKeepsThePlayersData()
        {
            // The progress XML stops mid-element, so progress starts over with level 1 open and no
            // stars, while the player data and the separate diamond value still load.
            Fresh.App("{ \"PlayerSave\": \"<PlayerSave><LevelData>\", \"PlayerData\": \"<PlayerData><licenseID>LIC-B</licenseID></PlayerData>\", \"PlayerData.Diamonds\": 77 }");
            Assert.True(Utils.playerSave.LevelData[1].Unlocked);
            Assert.Equal(0, Utils.playerSave.TotalStars);
            Assert.Equal("LIC-B", Utils.playerData.licenseID);
            Assert.Equal(77, (int)Utils.playerData.Diamonds);
            Fresh.Boot();
            Host.RunSeconds(6f);
            Look.Tap("TS_StartButton");
            Assert.Equal("77", Look.Text("DiamondsLabel"));
            Look.Clean();
        }

        [Fact]
        public void LicencesComeFromReceiptsAndFromTheCacheOnlyWhileTheStoreIsDown()
        {
            string jeweller = IAPDefinitions.GetProductID(IAPDefinitions.IAPType.Jeweller);
            Fresh.App();
            Ui.OpenShop();
            Store.MarkPaid(jeweller);
            // Buying the jeweller records its product id in the cache.
            Look.Tap("Shop_Jeweller");
            Assert.Equal(jeweller + ",", Utils.playerData.IAPCache.ToString());

            Fresh.Restart();
            // While the store cannot start, the cached id grants the jeweller: ads are off, no
            // banner loads, and the shop shows it as purchased.
            Store.FailInitialization = true;
            Fresh.ToLevelSelect();
            Assert.True(Utils.HasJeweller);
            Assert.False(Utils.ShowAds);
            Assert.DoesNotContain(Host.Recorded("ads"), e => e.StartsWith("load banner"));
            Look.Tap("MM_Shop");
            Assert.Equal("Purchased", Look.Text("JewellerPrice"));

            // With the store up, the cached id no longer counts: the jeweller and its ad removal
            // are gone, the cache is emptied, and the id is not among the handled purchases.
            Fresh.Restart();
            Fresh.ToLevelSelect();
            Assert.False(Utils.HasJeweller);
            Assert.True(Utils.ShowAds);
            Assert.Equal(string.Empty, Utils.playerData.IAPCache.ToString());
            Assert.DoesNotContain(jeweller, Utils.playerData.IAPsHandled.ToString());
            Look.Tap("MM_Shop");
            Assert.Equal("Buy", Look.Text("JewellerPrice"));
            Look.Clean();
        }
    }
}
