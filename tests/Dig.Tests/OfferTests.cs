/*
 * Checks the special offer button on level select and the rewarded video offer. Tests set saved
 * progress inside Ui.ToLevelSelect, tap buttons by name, mark store products paid, and read player
 * data, sprites and recorded ad requests. ReturnFromALevel reloads the menu scene as if level 10
 * had been played, and can move the offer refresh date into the past so that the offer turns.
 */
using System;
using Xunit;
using StandIn;
using Dig.Common;

namespace Dig.Tests
{
    /// <summary>The special offer and the rewarded video offer.</summary>
    public class OfferTests
    {
        private static void ReturnFromALevel(bool twoDaysLater = true)
        {
            // An IAP popup left over from the previous step is closed, so a popup seen after the
            // reload is one that the return opened.
            if (Look.Shown("IAPPopup"))
                Look.Tap("IAPDialog_Close");
            // The offers turn at most every two days.
            if (twoDaysLater)
                Utils.playerData.ShowSpecialOfferRefreshDate = DateTime.Now.AddMinutes(-1);
            // With an active level set, the menu load behaves as a return from play.
            Utils.ActiveLevelNumber = 10;
            Host.LoadScene(Example.Scenes.Menu);
            Host.RunSeconds(2f);
        }

        [Fact]
        public void TheSpecialOfferTurnsBetweenJewellerAndCastlesEveryTwoDays()
        {
            Fresh.App();
            // With level 10 unlocked the offer button shows, first with the shop sprite.
            Ui.ToLevelSelect(() => Utils.playerSave.LevelData[10].Unlocked = true);
            Assert.True(Look.Shown("SpecialOfferButton"));
            Assert.Equal("Menu_Nav_Shop", Look.Sprite("SpecialOfferButton"));
            // The tap opens the Special1 dialog and marks offer 1 as seen.
            Look.Tap("SpecialOfferButton");
            Assert.True(Look.Shown("Shop_IAPDialog_Special1IAP"));
            Assert.True(Utils.playerData.SeenSpecialOffer1);

            // On each return with a past refresh date the IAP popup opens by itself, with Special1
            // for the shop sprite and Special2 for the castle sprite.
            string[] turns = { "Menu_Nav_Shop", "Menu_Nav_Offer_Castle", "Menu_Nav_Shop" };
            foreach (string sprite in turns)
            {
                ReturnFromALevel();
                Assert.Equal(sprite, Look.Sprite("SpecialOfferButton"));
                Assert.True(Look.Shown("IAPPopup"));
                Assert.Equal(sprite == "Menu_Nav_Shop", Look.Shown("Shop_IAPDialog_Special1IAP"));
                Assert.Equal(sprite != "Menu_Nav_Shop", Look.Shown("Shop_IAPDialog_Special2IAP"));
            }
            // After these three returns the show counter stands at 1.
            Assert.Equal(1, Utils.playerData.SpecialOfferShowCounter);

            // Without moving the date, the sprite stays, no popup opens and the counter is
            // unchanged.
            ReturnFromALevel(false);
            Assert.Equal("Menu_Nav_Shop", Look.Sprite("SpecialOfferButton"));
            Assert.False(Look.Shown("IAPPopup"));
            Assert.Equal(1, Utils.playerData.SpecialOfferShowCounter);
            Look.Clean();
        }

        [Fact]
        public void BuyingTheCastleOfferGivesEverythingAndHidesOffersForTwoDays()
        {
            Fresh.App();
            Ui.ToLevelSelect(() =>
            {
                Utils.playerSave.LevelData[10].Unlocked = true;
                // A counter of 3 makes the castle offer the one first shown.
                Utils.playerData.SpecialOfferShowCounter = 3;
            });
            Assert.Equal("Menu_Nav_Offer_Castle", Look.Sprite("SpecialOfferButton"));
            Look.Tap("SpecialOfferButton");
            // A paid mark lets the purchase go through when the dialog button is tapped.
            Store.MarkPaid(IAPDefinitions.GetProductID(IAPDefinitions.IAPType.Special2));
            Look.Tap("Shop_IAPDialog_Special2");
            // One purchase gives 4000 diamonds, all three castles with castle 1 selected, and no
            // ads; it also hides the button, with the block date more than 1.9 days ahead.
            Assert.Equal("4000 Diamonds\nAll castles unlocked\nAds removed", Look.Text("SuccessGeneralDesc"));
            Assert.Equal("4000", Look.Text("DiamondsLabel"));
            Assert.True(Utils.HasCastle1 && Utils.HasCastle2 && Utils.HasCastle3);
            Assert.Equal(1, Utils.GetSelectedCastle());
            Assert.False(Utils.ShowAds);
            Assert.False(Look.Shown("SpecialOfferButton"));
            Assert.True(Utils.playerData.DontAllowSpecialOfferBeforeThisDate > DateTime.Now.AddDays(1.9));
            Look.Clean();
        }

        [Fact]
        public void AWatchedVideoGivesFiftyDiamondsThenWaitsOutItsCooldown()
        {
            Fresh.App();
            Ui.ToLevelSelect(() =>
            {
                // Stars on levels 1 to 11 are enough for the video offer, where one starred level
                // in the next test is not.
                for (int level = 1; level <= 11; level++)
                    Utils.playerSave.LevelData[level].Stars = 1;
            });
            Assert.True(Look.Shown("VideoOfferButton"));
            // Offers worked out again, back at the title and Start once more: the offer stays, counted once.
            int offers = Utils.playerData.VideoAdOffersCount;
            Look.Back();
            Look.Tap("TS_StartButton");
            Assert.True(Look.Shown("VideoOfferButton"));
            Assert.Equal(offers, Utils.playerData.VideoAdOffersCount);
            // The watch completes at once in the host: it adds 50 diamonds, counts one watch, and
            // hides the button for a cooldown of 14 to 15 minutes.
            Look.Tap("VideoOfferButton");
            Assert.Equal("+50 Diamonds", Look.Text("SuccessGeneralDesc"));
            Assert.Equal("Success!", Look.Text("SuccessGeneralTitle"));
            Assert.Equal("50", Look.Text("DiamondsLabel"));
            Assert.Equal(1, Utils.playerData.VideoAdOffersWatched);
            Assert.False(Look.Shown("VideoOfferButton"));
            Assert.InRange(Utils.VideoOffer_EndCooldownTime, DateTime.Now.AddMinutes(14), DateTime.Now.AddMinutes(15));

            // One more second lets the next rewarded video load, making two loads; the button
            // stays hidden through the cooldown, also after a menu reload.
            Host.RunSeconds(1f);
            Assert.Equal(2, Host.Recorded("ads").FindAll(e => e.StartsWith("load rewarded video")).Count);
            Assert.False(Look.Shown("VideoOfferButton"));
            ReturnFromALevel(false);
            Assert.False(Look.Shown("VideoOfferButton"));
            Look.Clean();
        }

        [Fact]
        public void HowManyVideosInARowFollowsProgressAndWatching()
        {
            Fresh.App();
            Ui.ToLevelSelect(() => Utils.playerSave.LevelData[1].Stars = 1);
            Assert.False(Look.Shown("VideoOfferButton"));

            // A second fresh app gives a new case in the same test.
            Fresh.App();
            Ui.ToLevelSelect(() =>
            {
                for (int level = 1; level <= 18; level++)
                    Utils.playerSave.LevelData[level].Stars = 1;
                // With 18 starred levels and one earlier offer watched, three videos in a row are
                // offered, then the button goes: 3 × 50 = 150 diamonds.
                Utils.playerData.VideoAdOffersCount = 1;
                Utils.playerData.VideoAdOffersWatched = 1;
            });
            for (int watch = 1; watch <= 3; watch++)
            {
                Assert.True(Look.Shown("VideoOfferButton"), "watch " + watch);
                Look.Tap("VideoOfferButton");
                // Each watch leaves the success popup up, and it is closed before the next tap.
                Look.Tap("IAPDialog_Close");
            }
            Assert.False(Look.Shown("VideoOfferButton"));
            Assert.Equal(150, (int)Utils.playerData.Diamonds);
            Look.Clean();
        }
    }
}
