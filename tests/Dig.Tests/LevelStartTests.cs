/*
 * Tests for starting a level or survival from the level select screen. Each test registers an
 * empty GamePreScene so the load has a target. It presses a button, advances time with
 * Host.RunSeconds, and checks the loading cover, the active scene, the active level number and the
 * stored copy of the level's original data.
 */
using Xunit;
using StandIn;
using Dig.Common;

namespace Dig.Tests
{
    /// <summary>Starting a level or survival.</summary>
    public class LevelStartTests
    {
        [Fact]
        public void LevelButtonCoversTheScreenThenLoadsThePreGameSceneKeepingTheOldResult()
        {
            Fresh.App();
            // Progress(1) completes level 1, leaving level 3 locked.
            Fresh.Saved(() => Look.Progress(1));
            Host.RegisterScene("GamePreScene", () => { });
            Fresh.ToLevelSelect();

            // Pressing the locked level 3 still returns true, but no cover appears and no level is
            // set.
            Assert.True(Host.Press("LevelButton_3"));
            Host.RunSeconds(1f);
            Assert.False(Look.Shown("LoadingCover"));
            Assert.Null(Utils.ActiveLevelNumber);

            Assert.True(Host.Press("LevelButton_1"));
            Assert.True(Look.Shown("LoadingCover"));
            // At 0.3 seconds the menu scene is still active. By 0.6 seconds GamePreScene has
            // loaded, the main menu is gone and the loading cover is still showing.
            Host.RunSeconds(0.3f);
            Assert.Equal(Example.Scenes.Menu, Host.ActiveScene);
            Host.RunSeconds(0.3f);
            Assert.Equal("GamePreScene", Host.ActiveScene);
            Assert.Null(Host.Find("MainMenu"));
            Assert.True(Look.Shown("LoadingCover"));
            Assert.Equal(1, Utils.ActiveLevelNumber);
            LevelData kept = Utils.currentLevelOriginalData;
            // The kept data holds level 1's state at the moment of starting: unlocked with 2 stars
            // (1 % 3 + 1).
            Assert.Equal((1, true, 2), (kept.LevelNumber, kept.Unlocked, kept.Stars));
            Utils.playerSave.LevelData[1].Stars = 3;
            // Raising the saved stars to 3 afterwards leaves the kept copy at 2, so it is a
            // separate copy.
            Assert.Equal(2, kept.Stars);
            Look.Clean();
        }

        [Fact]
        public void SurvivalStartsWithNoLevelDataOnceUnlocked()
        {
            Fresh.App();
            Fresh.ToLevelSelect();
            Look.Tap("MM_Page0");
            Assert.True(Look.Shown("SurvivalUnlockLabel"));
            Assert.False(Look.Shown("MM_Survival"));
            // Without the survival unlock, page 0 shows the unlock label, hides the survival
            // button and refuses the shield press.
            Assert.False(Host.Press("MM_SurvivalShield"));
            Host.RunSeconds(1f);
            Assert.Null(Utils.ActiveLevelNumber);

            Fresh.App();
            Fresh.Saved(() =>
            {
                Look.Progress(20);
                Utils.playerSave.Unlocked_Survival = true;
            });
            Host.RegisterScene("GamePreScene", () => { });
            Fresh.ToLevelSelect();
            Look.Tap("MM_Page0");
            Assert.True(Look.Shown("SurvivalPlayNowLabel"));
            Assert.False(Look.Shown("SurvivalUnlockLabel"));
            // A snapshot is planted before starting survival so the test can show that survival
            // clears it.
            Utils.currentLevelOriginalData = new LevelData(Utils.playerSave.LevelData[20]);
            Assert.True(Host.Press("MM_Survival"));
            Host.RunSeconds(0.6f);
            Assert.Equal("GamePreScene", Host.ActiveScene);
            Assert.Equal(-1, Utils.ActiveLevelNumber);
            // Survival runs as level -1 and keeps no original level data.
            Assert.Null(Utils.currentLevelOriginalData);
            Look.Clean();
        }
    }
}
