/*
 * Drives the build screen in three scenario tests. Each test starts a fresh app, reaches level
 * select and opens the screen with MM_Build, then taps buttons and checks labels, sprites, saved
 * player data and recorded events. The first covers the welcome dialog, a failed and then a paid
 * castle purchase, and switching back to the default castle. The second covers page wrapping and
 * the show-in-game toggles of owned extras, and the third covers the new-item path for the Ice
 * Castle.
 */
using Xunit;
using StandIn;
using Dig.Common;

namespace Dig.Tests
{
    /// <summary>The build screen.</summary>
    public class BuildScreenTests
    {
        [Fact]
        public void ACastleIsBoughtThenSelectedInTurnWithTheDefault()
        {
            Fresh.App();
            Ui.ToLevelSelect();
            // On first opening, the welcome dialog covers the screen and must be dismissed with
            // Unlock_OK before the castle page can be used.
            Look.Tap("MM_Build");
            Assert.True(Look.Shown("BuildPopup"));
            Assert.Equal("Welcome to the Build menu! Pick a castle to defend, or unlock extras for your journey.", Look.Text("UnlockScreenText"));
            Look.Tap("Unlock_OK");
            Assert.Equal("Stone Castle", Look.Text("BuildTitle"));
            Assert.Equal("Menu_Castle_Default", Look.Sprite("CastleSprite"));
            Assert.Equal("Active", Look.Text("BuyLabel"));
            // The default castle is already active, so pressing Buy on it is expected to report
            // false.
            Assert.False(Host.Press("Build_Buy"));

            Look.Tap("Build_Next");
            Assert.Equal("Dwarf Castle", Look.Text("BuildTitle"));
            Assert.Equal("Towers: 8", Look.Text("TowerCount"));
            Assert.Equal("Buy", Look.Text("BuyLabel"));
            // With nothing marked paid in Store the purchase fails, and the failure dialog has to
            // be closed before the retry.
            Look.Tap("Build_Buy");
            Assert.True(Look.Shown("Result_Failed"));
            Look.Tap("IAPDialog_Close");

            // Once the Castle1 product is marked paid, the next Buy succeeds. The success text
            // says this castle also removes ads, and buying it makes it the selected castle, index
            // 1.
            Store.MarkPaid(IAPDefinitions.GetProductID(IAPDefinitions.IAPType.Castle1));
            Look.Tap("Build_Buy");
            Assert.Equal("Castle unlocked\nAds removed", Look.Text("SuccessGeneralDesc"));
            Assert.Equal("Active", Look.Text("BuyLabel"));
            Assert.Equal("Menu_Button_Grey", Look.Sprite("Build_Buy"));
            Assert.Equal(1, Utils.GetSelectedCastle());
            Look.Tap("IAPDialog_Close");

            // The default castle is owned but not active, so it offers Select on a green button.
            // Selecting it makes it active again, and once the screen closes the saved preference
            // is back to 0.
            Look.Tap("Build_Prev");
            Assert.Equal("Select", Look.Text("BuyLabel"));
            Assert.Equal("Menu_Button_Green", Look.Sprite("Build_Buy"));
            Look.Tap("Build_Buy");
            Assert.Equal("Active", Look.Text("BuyLabel"));
            Assert.True(Look.Shown("StarEffect"));
            Look.Tap("Build_Close");
            Assert.False(Look.Shown("BuildPopup"));
            Assert.Equal(0, Utils.playerData.PrefferedCastle);
            Look.Clean();
        }

        [Fact]
        public void PagesWrapAndTheInGameTogglesAppearOnceOwned()
        {
            Fresh.App();
            // The welcome flag is set in the save, so this test needs no Unlock_OK tap after
            // opening the screen.
            Ui.ToLevelSelect(() => Utils.playerSave.SeenBuildWelcome = true);
            Look.Tap("MM_Build");
            // Prev from the first page wraps to the last page, Remove Ads, which shows the Sheep
            // graphic instead of a castle. Extras that are not owned have no show-in-game
            // checkbox.
            Look.Tap("Build_Prev");
            Assert.Equal("Remove Ads", Look.Text("BuildTitle"));
            Assert.True(Look.Shown("Sheep"));
            Assert.False(Look.Shown("Castle"));
            Assert.False(Look.Shown("ShowInGameCheckBox"));

            Look.Tap("Build_Prev");
            Assert.Equal("Jeweller", Look.Text("BuildTitle"));
            Assert.True(Look.Shown("Jeweller"));
            Assert.False(Look.Shown("TowerCount"));
            Assert.False(Look.Shown("ShowInGameCheckBox"));
            // After the Jeweller is bought its label reads Purchased and its show-in-game box
            // starts checked. Tapping the box clears both the box and the saved ShowJewellerInGame
            // flag.
            Store.MarkPaid(IAPDefinitions.GetProductID(IAPDefinitions.IAPType.Jeweller));
            Look.Tap("Build_Buy");
            Look.Tap("IAPDialog_Close");
            Assert.Equal("Purchased", Look.Text("BuyLabel"));
            Assert.True(Look.Shown("ShowInGameChecked"));
            Look.Tap("ShowInGameCheckBox");
            Assert.False(Look.Shown("ShowInGameChecked"));
            Assert.False(Utils.playerData.ShowJewellerInGame);

            // Remove Ads also reads Purchased here, and unticking its box clears
            // ShowRemoveAdsInGame.
            Look.Tap("Build_Next");
            Assert.Equal("Purchased", Look.Text("BuyLabel"));
            Look.Tap("ShowInGameCheckBox");
            Assert.False(Utils.playerData.ShowRemoveAdsInGame);
            // Next from Remove Ads wraps back to Stone Castle, which has no toggle. The earlier
            // Remove Ads untick is expected in the flurry record with Turned On=0.
            Look.Tap("Build_Next");
            Assert.Equal("Stone Castle", Look.Text("BuildTitle"));
            Assert.False(Look.Shown("ShowInGameCheckBox"));
            Assert.Contains("Build Graphic Toggled - Remove Ads {Turned On=0}", Host.Recorded("flurry"));
            Look.Clean();
        }

        [Fact]
        public void TheNewIceCastleOpensFirstUntilTheScreenIsClosed()
        {
            Fresh.App();
            // The save is given one star on LevelData[1]; the test then expects a build alert and
            // the screen to open on the Ice Castle with a new-item badge.
            Ui.ToLevelSelect(() => Utils.playerSave.LevelData[1].Stars = 1);
            Assert.True(Look.Shown("BuildAlert"));
            Look.Tap("MM_Build");
            Look.Tap("Unlock_OK");
            Assert.Equal("Ice Castle", Look.Text("BuildTitle"));
            Assert.True(Look.Shown("NewItemBadge"));

            // Leaving with Back sets SeenBuildIceCastle and removes the alert. Reopening still
            // lands on the Ice Castle, but now without the badge or the unlock screen.
            Look.Back();
            Assert.False(Look.Shown("BuildPopup"));
            Assert.False(Look.Shown("BuildAlert"));
            Assert.True(Utils.playerSave.SeenBuildIceCastle);
            Look.Tap("MM_Build");
            Assert.Equal("Ice Castle", Look.Text("BuildTitle"));
            Assert.False(Look.Shown("NewItemBadge"));
            Assert.False(Look.Shown("UnlockScreen"));
            Look.Clean();
        }
    }
}
