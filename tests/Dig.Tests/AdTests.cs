/*
 * Checks the banner ad: none is requested until the title has played, the bottom navigation and
 * level buttons shift for its height, and buying ad removal destroys it and restores the layout.
 * With no fill, house banners show instead, switch every 30 s with one new load request, and open
 * their page only on a plain press, not on a drag that ends over them.
 */
using UnityEngine;
using Xunit;
using StandIn;
using Dig.Common;

namespace Dig.Tests
{
    /// <summary>The banner and the house banner.</summary>
    public class AdTests
    {
        private static Vector2 NavOffset()
        {
            return Host.Find("BottomNav").GetComponent<tk2dCameraAnchor>().AnchorOffsetPixels;
        }

        [Fact]
        public void TheBannerShowsAfterTheTitleAndGoesWhenAdsAreBought()
        {
            Fresh.App();
            Fresh.Boot();
            // Right after boot no load has been asked for; the banner comes only in the 6 s that
            // follow.
            Assert.DoesNotContain(Host.Recorded("ads"), e => e.StartsWith("load banner"));
            Host.RunSeconds(6f);
            Assert.Contains("banner shown", Host.Recorded("ads"));
            Assert.True(Look.Shown("Banner_Blank"));
            Assert.False(Look.Shown("Banner_01"));
            // Asked again while ads are on, it destroys the banner it showed before.
            Utils.adManager.ShowOrHideAdBanner();
            // [^2] is the next-to-last ads entry, so one more entry follows the destroy.
            Assert.Equal("banner destroyed", Host.Recorded("ads")[^2]);

            Look.Tap("TS_StartButton");
            // The navigation's offset equals the banner height while it shows and falls to 25 px
            // without it; the level buttons sit at 320 with the banner and at 290 without.
            Assert.Equal(new Vector2(0, AdManager.BannerAdHeight), NavOffset());
            Assert.True(AdManager.BannerAdHeight >= 100f);
            Assert.Equal(320f, Host.Find("LevelButtons").transform.localPosition.y);

            Look.Tap("MM_Build");
            Look.Tap("Unlock_OK");
            Look.Tap("Build_Prev");
            // The product is marked paid in the store before Buy is tapped, so the purchase goes
            // through.
            Store.MarkPaid(IAPDefinitions.GetProductID(IAPDefinitions.IAPType.RemoveAds));
            Look.Tap("Build_Buy");
            Assert.Equal("Ads removed", Look.Text("SuccessGeneralDesc"));
            Assert.Contains("banner destroyed", Host.Recorded("ads"));
            Assert.False(Look.Shown("Banner_Blank"));
            Assert.Equal(new Vector2(0, 25), NavOffset());
            Assert.Equal(290f, Host.Find("LevelButtons").transform.localPosition.y);
            Assert.Equal("Purchased", Look.Text("BuyLabel"));
            Assert.True(Look.Shown("ShowInGameCheckBox"));
            Look.Clean();
        }

        [Fact]
        public void WithNoFillTheHouseBannerTakesTurnsAndOpensItsLinkOnATap()
        {
            Fresh.App();
            Ads.NoFill = true;
            Fresh.Boot();
            Host.RunSeconds(6f);
            Assert.True(Look.Shown("Banner_01"));
            Assert.False(Look.Shown("Banner_02"));
            Assert.False(Look.Shown("Banner_Blank"));
            Assert.Equal(AdManager.DefaultBannerAdHeight, AdManager.BannerAdHeight);

            // Counts the load requests so far, so the 30 s switch from Banner_01 to Banner_02 can
            // be checked to ask for exactly one more.
            int loads = Host.Recorded("ads").FindAll(e => e.StartsWith("load banner")).Count;
            Host.RunSeconds(30f);
            Assert.False(Look.Shown("Banner_01"));
            Assert.True(Look.Shown("Banner_02"));
            Assert.Equal(loads + 1, Host.Recorded("ads").FindAll(e => e.StartsWith("load banner")).Count);

            // A finger dragged up over the banner and lifted there is no tap.
            Vector3 banner = Host.ScreenPoint(Host.Find("Banner_02"));
            Host.Mouse(0, true, banner - new Vector3(0, 100, 0));
            Host.MoveMouse(banner);
            // After the drag no page has opened; the second press opens the studio's page, and
            // only once.
            Assert.True(Host.Press("Banner_02"));
            Assert.Empty(Host.Recorded("url"));
            Assert.True(Host.Press("Banner_02"));
            Assert.Equal("https://www.facebook.com/ExampleStudio", Assert.Single(Host.Recorded("url")));
            Look.Clean();
        }
    }
}
