/*
 * Boot tests: the splash hands over to the menu within 2 s, the title animates with its start
 * button off until it finishes, a first launch records session events and takes its language from
 * the machine's UI culture, title buttons open popups and the studio's pages with one view event
 * each, and a saved auto-login flag signs in at boot.
 */
using System.Globalization;
using System.Linq;
using I2.Loc;
using TMPro;
using UnityEngine;
using Xunit;
using StandIn;
using Dig.Common;

namespace Dig.Tests
{
    /// <summary>Boot and title.</summary>
    public class BootTests
    {
        [Fact]
        public void SplashGivesWayToTheMenuAndTheTitleAnimatesIn()
        {
            Fresh.App();
            Host.LoadScene(Example.Scenes.Splash);
            Host.RunSeconds(0.5f);
            // Still on the splash at 0.5 s; by 2 s in all the menu is active.
            Assert.Equal(Example.Scenes.Splash, Host.ActiveScene);

            Host.RunSeconds(1.5f);
            Assert.Equal(Example.Scenes.Menu, Host.ActiveScene);
            TitleScreen title = Host.FindComponent<TitleScreen>();
            // The message lists the errors, so a failure shows them.
            Assert.True(Fresh.Errors.Count == 0, string.Join("\n", Fresh.Errors));
            Assert.True(title.Animating);
            Assert.False(Host.Find("TS_StartButton").activeSelf);

            Host.RunSeconds(6f);
            Assert.False(title.Animating);
            Assert.True(title.TitleFinishedAnimating);
            Assert.True(Host.Find("TS_StartButton").activeInHierarchy);
            Assert.Empty(Fresh.Errors);
        }

        [Fact]
        public void AFirstLaunchStartsTheSessionAndTakesTheDevicesLanguage()
        {
            Fresh.App();
            // Set before boot because Application.systemLanguage reads this culture: its English
            // name "German (Germany)" is cut at " (" to "German" and parsed as
            // SystemLanguage.German.
            CultureInfo.CurrentUICulture = CultureInfo.GetCultureInfo("de-DE");
            Fresh.Boot();
            Assert.Equal("session started", Host.Recorded("flurry")[0]);
            Assert.StartsWith("Game Load {Game Loaded=1,", Host.Recorded("flurry")[1]);
            Assert.Equal(Utils.LANG_GERMAN, LocalizationManager.CurrentLanguage);
            Assert.Equal(Utils.LANG_GERMAN, Utils.playerData.DefaultLanguage);
            Assert.Equal("Spielen", Look.Text("PlayLabel"));
            Look.Clean();
        }

        [Fact]
        public void TitleButtonsOpenNewsSettingsInfoAndTheStudiosPages()
        {
            Fresh.App();
            Fresh.Boot();
            Host.RunSeconds(6f);
            Assert.False(Look.Shown("NewsPopup"));
            Look.Tap("TS_News");
            Assert.True(Look.Shown("NewsPopup"));
            Look.Tap("NS_CloseButton");
            Assert.False(Look.Shown("NewsPopup"));
            Look.Tap("TS_Settings");
            Assert.True(Look.Shown("SettingsPopup"));
            Look.Tap("Settings_Close");
            Assert.False(Look.Shown("SettingsPopup"));
            Look.Tap("TS_Info");
            Assert.True(Look.Shown("InfoPopup"));
            Assert.False(Look.Shown("SettingsPopup") || Look.Shown("NewsPopup"));
            Look.Back();
            Assert.False(Look.Shown("InfoPopup"));
            // The popups opened no page; the two social buttons then record their two pages in tap
            // order.
            Assert.Empty(Host.Recorded("url"));

            Look.Tap("TS_Facebook");
            Look.Tap("TS_Twitter");
            Assert.Equal(new[] { "https://www.facebook.com/ExampleGamesStudio", "https://twitter.com/examplegamesstudio" }, Host.Recorded("url"));
            // Exactly the three title popups are logged as views, in the order tapped.
            Assert.Equal(new[] { "View Title News", "View Title Settings", "View Title Info" }, Host.Recorded("flurry").Where(e => e.StartsWith("View Title ")));
            Look.Clean();
        }

        [Fact]
        public void AutoLoginSignsInAtBoot()
        {
            Fresh.App();
            // The flag is saved before boot, so it is in place when the game loads.
            Fresh.Saved(() => Utils.playerData.AutoGameHubLogin = true);
            Fresh.Boot();
            Assert.Contains("signed in", Host.Recorded("social"));
            Look.Clean();
        }
    }
}
