/*
 * Checks what the menu does when the game comes back from a level: which level page shows, how new
 * stars animate in, and the order of the unlock, rate-me and special offer popups. Return sets the
 * active level and runs a results callback, then loads the menu scene, loading the splash scene
 * first if the persistent objects are not up. Played writes a level result the way play would.
 * Each case then runs frames and reads the menu by object name.
 */
using System;
using System.Linq;
using Xunit;
using StandIn;
using Dig.Common;

namespace Dig.Tests
{
    /// <summary>Back from a level.</summary>
    public class ReturnFromLevelTests
    {
        /// <summary>Comes back to the menu as the game does from a level: the persistent objects up, the results set.</summary>
        private static void Return(int? level, Action results = null)
        {
            // Only the first return in a fresh app loads the splash scene; later returns reuse the
            // persistent objects it made.
            if (Utils.persistentObjectsParent == null)
            {
                Host.LoadScene(Example.Scenes.Splash);
                Host.RunSeconds(0.5f);
            }
            Utils.ActiveLevelNumber = level;
            // Results run after the level is set and before the menu loads, so the menu sees them
            // on its first frame.
            results?.Invoke();
            Host.LoadScene(Example.Scenes.Menu);
        }

        /// <summary>The open level's data from before it was played is kept; it now has these stars and opens the next.</summary>
        private static void Played(int level, int stars)
        {
            Utils.playerSave.LevelData[level].Unlocked = true;
            // The copy is taken before the stars change: the menu shows this old data first and
            // animates to the new stars.
            Utils.currentLevelOriginalData = new LevelData(Utils.playerSave.LevelData[level]);
            Utils.playerSave.LevelData[level].Stars = stars;
            // The next level is opened and the last result set, as a finished level does.
            Utils.playerSave.LevelData[level + 1].Unlocked = true;
            Utils.lastResult_Stars = stars;
        }

        private static string Term(string term)
        {
            // Texts are compared with the translated term, so the checks hold in any language.
            return I2.Loc.LocalizationManager.GetTermTranslation(term);
        }

        [Fact]
        public void ReturnShowsTheLevelsPageAndAnimatesItsNewResult()
        {
            Fresh.App();
            // After one frame the menu is on level select at page 1 under the loading cover, with
            // level 1 still at its old 0 stars and level 2 already open.
            Return(1, () => Played(1, 3));
            Host.RunFrame();
            Assert.True(Look.OnLevelSelect());
            Assert.Equal(1, Look.Page());
            Assert.True(Look.Shown("LoadingCover"));
            Assert.Equal(0, Look.Stars(1));
            Assert.Equal(0, Look.Stars(2));
            // The cover is gone after one second, and the 3 stars show only after another.
            Host.RunSeconds(1f);
            Assert.False(Look.Shown("LoadingCover"));
            Assert.Equal(0, Look.Stars(1));
            Host.RunSeconds(1f);
            Assert.Equal(3, Look.Stars(1));
            // A plain return opens none of these popups and plays the music.
            foreach (string popup in new[] { "UnlockScreen", "RateMeScreen", "IAPPopup", "SpecialOfferButton", "Splash" })
                Assert.False(Look.Shown(popup), popup);
            Assert.True(Utils.gameAudioManager.MusicSource.isPlaying);
            Look.Clean();

            // Page 2 starts at 16, page 4 at 46 and page 5 at 61, while level -1 gives page 0.
            foreach ((int level, int page) in new[] { (-1, 0), (15, 1), (16, 2), (45, 3), (46, 4), (60, 4), (61, 5) })
            {
                Return(level);
                Host.RunFrame();
                Assert.Equal(page, Look.Page());
            }
            Look.Clean();
        }

        [Fact]
        public void UnlockPopupsComeFirstOneAReturnAndGoToTheirPage()
        {
            Fresh.App();
            // Both chapter unlocks are set together, and the 4000 seconds with 3 stars would also
            // call for rate-me, yet only the chapter 2 popup shows.
            Return(15, () =>
            {
                Played(15, 3);
                Utils.playerData.SecondsPlayed = 4000;
                Utils.UnlockChapter2 = true;
                Utils.UnlockChapter3 = true;
            });
            Host.RunSeconds(1.5f);
            Assert.True(Look.Shown("UnlockScreen"));
            Assert.Equal(Term("Unlock/Chapter2"), Look.Text("UnlockScreenText"));
            Assert.False(Look.Shown("RateMeScreen"));
            // The new stars wait for the popup; OK closes it and leaves on page 2, and only then
            // do the 3 stars show.
            Assert.Equal(0, Look.Stars(15));
            Look.Tap("Unlock_OK");
            Host.RunSeconds(0.5f);
            Assert.False(Look.Shown("UnlockScreen"));
            Assert.Equal(2, Look.Page());
            Assert.Equal(3, Look.Stars(15));

            // Each next return, with what is still to unlock: the popup's term, the page it leaves on.
            foreach ((int level, Action unlock, string term, int page) in new (int, Action, string, int)[]
            {
                (30, () => { }, "Unlock/Chapter3", 3),
                (-1, () => Utils.UnlockSurvival = true, "Unlock/Survival", 0),
                (40, () => Utils.UnlockSurvivalReminder = true, "Unlock/SurvivalReminder", 3),
            })
            {
                // Each return shows one pending unlock; chapter 3 is still pending from the first
                // setup, so its return sets nothing new.
                Return(level, unlock);
                Host.RunSeconds(1.5f);
                Assert.Equal(Term(term), Look.Text("UnlockScreenText"));
                Assert.False(Look.Shown("RateMeScreen"));
                Look.Tap("Unlock_OK");
                Assert.False(Look.Shown("UnlockScreen"));
                Assert.Equal(page, Look.Page());
            }

            // With no unlock pending, rate-me finally shows.
            Return(40);
            Host.RunSeconds(1.5f);
            Assert.False(Look.Shown("UnlockScreen"));
            Assert.True(Look.Shown("RateMeScreen"));
            Look.Clean();
        }

        [Fact]
        public void RateMeAsksOnlyAfterHalfAnHourAndAGoodResult()
        {
            Fresh.App();
            // Seconds played, stars, relic and level of the last result; whether the dialog asks.
            foreach ((int seconds, int stars, bool relic, int level, bool asks) in new[]
            {
                (1800, 3, false, 5, false),
                (1801, 2, false, 5, false),
                (1801, 2, true, 5, true),
                (1801, 0, false, -1, true),
                (1801, 3, false, 5, true),
            })
            {
                Return(level, () =>
                {
                    Utils.playerData.SecondsPlayed = seconds;
                    Utils.lastResult_Stars = stars;
                    Utils.lastResult_GotRelic = relic;
                });
                Host.RunSeconds(1.5f);
                Assert.Equal(asks, Look.Shown("RateMeScreen"));
            }

            Return(5, () =>
            {
                Played(5, 3);
                // A review date a day ahead holds the dialog off, while the stars still animate
                // in.
                Utils.playerData.RequestReviewDate = DateTime.Now.AddDays(1);
            });
            Host.RunSeconds(2f);
            Assert.False(Look.Shown("RateMeScreen"));
            Assert.Equal(3, Look.Stars(5));
            Look.Clean();
        }

        [Fact]
        public void RateMeLaterAsksAgainInAWeekOkOpensTheStoreNeverStops()
        {
            Fresh.App();
            Return(5, () =>
            {
                Played(5, 3);
                Utils.playerData.SecondsPlayed = 4000;
            });
            Host.RunSeconds(1.5f);
            Assert.Equal(0, Look.Stars(5));
            // Later closes the dialog, lets the stars in, keeps asking on, and sets the next ask 7
            // days ahead, so an immediate return shows nothing.
            Look.Tap("RateMe_Later");
            Host.RunSeconds(0.5f);
            Assert.False(Look.Shown("RateMeScreen"));
            Assert.Equal(3, Look.Stars(5));
            Assert.True(Utils.playerData.RequestReview);
            Assert.InRange(Utils.playerData.RequestReviewDate, DateTime.Now.AddDays(6.9), DateTime.Now.AddDays(7));
            Return(5);
            Host.RunSeconds(1.5f);
            Assert.False(Look.Shown("RateMeScreen"));

            // A MinValue date makes the dialog due; Escape closes it and also pushes the date a
            // week on.
            Utils.playerData.RequestReviewDate = DateTime.MinValue;
            Return(5);
            Host.RunSeconds(1.5f);
            Look.Back();
            Assert.False(Look.Shown("RateMeScreen"));
            Assert.True(Utils.playerData.RequestReviewDate > DateTime.Now.AddDays(6.9));

            Utils.playerData.RequestReviewDate = DateTime.MinValue;
            Return(5);
            Host.RunSeconds(1.5f);
            Assert.Empty(Host.Recorded("url"));
            // OK opens the store listing and stops further asks; Substring(17) strips the
            // 17-character "Rate Me Dialog - " prefix from each event.
            Look.Tap("RateMe_OK");
            Assert.StartsWith("market://details?id=", Assert.Single(Host.Recorded("url")));
            Assert.False(Utils.playerData.RequestReview);
            Assert.Equal(new[] { "First Ask {Action=Later}", "Multiple Ask {Action=Cancel}", "Multiple Ask {Action=OK}" },
                Host.Recorded("analytics").Where(e => e.StartsWith("Rate Me Dialog - ")).Select(e => e.Substring(17)));
            Look.Clean();

            Fresh.App();
            Return(-1, () => Utils.playerData.SecondsPlayed = 4000);
            Host.RunSeconds(1.5f);
            // Never opens nothing, and the restart shows that asking is stopped and that the ask
            // is recorded as made.
            Look.Tap("RateMe_Never");
            Assert.Empty(Host.Recorded("url"));
            Fresh.Restart();
            Assert.False(Utils.playerData.RequestReview);
            Assert.True(Utils.playerData.RequestedReviewOnce);
        }

        [Fact]
        public void SpecialOfferPopsUpOnReturnBeforeTheNewStarsShow()
        {
            Fresh.App();
            // Saved progress gives level 9 one star (9 % 3 + 1 = 1) before it is replayed for 3.
            Fresh.Saved(() => Look.Progress(9));
            Return(9, () => Played(9, 3));
            // The offer popup opens on return, and level 9 keeps its old star until it is closed.
            Host.RunSeconds(1.5f);
            Assert.True(Look.Shown("SpecialOfferButton"));
            Assert.Equal("Menu_Nav_Shop", Look.Sprite("SpecialOfferButton"));
            Assert.True(Look.Shown("Shop_IAPDialog_Special1IAP"));
            Assert.False(Look.Shown("Shop_IAPDialog_Special2IAP"));
            Assert.Equal(1, Look.Stars(9));
            Look.Tap("IAPDialog_Close");
            Host.RunSeconds(0.5f);
            Assert.False(Look.Shown("IAPPopup"));
            Assert.Equal(3, Look.Stars(9));
            Look.Clean();
        }
    }
}
