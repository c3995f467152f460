/*
 * Checks the back button: from level select it goes to the title, then opens the quit dialog,
 * which back or No closes and Yes confirms with a quit, an "Application Quit" event and one more
 * prefs save. The second test stacks twelve layers and checks that each back closes only the
 * topmost.
 */
using System.Linq;
using Xunit;
using StandIn;
using Dig.Common;

namespace Dig.Tests
{
    /// <summary>The back button and the quit dialog.</summary>
    public class BackButtonTests
    {
        [Fact]
        public void BackLeavesLevelSelectForTheTitleThenAsksBeforeQuitting()
        {
            Fresh.App();
            Fresh.ToLevelSelect();
            Look.Back();
            Assert.False(Look.OnLevelSelect());
            Assert.Equal(UnityEngine.Vector3.zero, Host.Find("TitleScreen").transform.localPosition);
            Assert.False(Look.Shown("QuitScreen"));
            Look.Back();
            Assert.True(Look.Shown("QuitScreen"));
            // Back on an open quit dialog closes it, as No does.
            Look.Back();
            Assert.False(Look.Shown("QuitScreen"));
            Look.Back();
            Look.Tap("QuitScreen_No");
            Assert.False(Look.Shown("QuitScreen"));
            Assert.Empty(Host.Recorded("quit"));

            Look.Back();
            // The prefs count before Yes, so exactly one save is tied to quitting.
            int saves = Host.Recorded("prefs").Count;
            Look.Tap("QuitScreen_Yes");
            Assert.Single(Host.Recorded("quit"));
            Assert.Contains("Application Quit", Host.Recorded("flurry"));
            Assert.Equal(saves + 1, Host.Recorded("prefs").Count);
            Look.Clean();
        }

        [Fact]
        public void BackClosesTheTopmostLayerFirst()
        {
            Fresh.App();
            Fresh.Saved(() => Utils.playerSave.SeenDiamond = true);
            Fresh.Boot();
            Host.RunSeconds(6f);
            foreach (string button in new[] { "TS_Info", "TS_News", "TS_StartButton", "MM_Upgrades", "MM_Achievements", "MM_Help", "MM_Settings", "Settings_ResetProgress", "MM_Build", "MM_Shop", "Shop_Safe", "Shop_JewellerInfo" })
                Look.Tap(button);

            // The build screen's first visit opens its welcome on the unlock popup.
            string[] layers = { "UnlockScreen", "NewsPopup", "IAPPopup", "SafeScreen", "ShopPopup", "BuildPopup", "ResetScreen", "SettingsPopup", "InfoPopup", "HelpPopup", "AchievementsPopup", "UpgradePopup" };
            for (int i = 0; i < layers.Length; i++)
            {
                // Before each back every layer not yet closed is still shown, and the back removes
                // layers[i] alone.
                Assert.True(layers.Skip(i).All(Look.Shown), layers[i]);
                Look.Back();
                Assert.False(Look.Shown(layers[i]), layers[i]);
            }
            Assert.True(Look.OnLevelSelect());
            // One more back leaves level select without opening the quit dialog, which needs a
            // further back on the title.
            Look.Back();
            Assert.False(Look.OnLevelSelect());
            Assert.False(Look.Shown("QuitScreen"));
            Look.Clean();
        }
    }
}
