/*
 * Checks when the upgrade alert and its hint text appear on the level select screen, based on the
 * stars and relics earned against those spent in the save. Both tests open the upgrade screen,
 * change StarsSpent or RelicsSpent directly while it is open, then close it with US_Close or
 * Look.Back and read the alert and hint again.
 */
using Xunit;
using StandIn;
using Dig.Common;

namespace Dig.Tests
{
    /// <summary>The upgrade alert and hint and the upgrade screen; help and info open and close in BackButtonTests.</summary>
    public class UpgradeTests
    {
        [Fact]
        public void UnspentStarsRaiseTheAlertAndHintUntilSpent()
        {
            Fresh.App();
            Fresh.Saved(() => Utils.playerSave.LevelData[1].Stars = 3);
            Fresh.Boot();
            // Six seconds on the title screen still show no alert; it appears only after the start
            // button leads to level select.
            Host.RunSeconds(6f);
            Assert.False(Look.Shown("UpgradeAlert"));
            Look.Tap("TS_StartButton");
            Assert.True(Look.Shown("UpgradeAlert"));
            Assert.Equal("You have stars to spend! Tap Upgrades to make your towers stronger.", Look.Text("UpgradesAvailableText"));

            // Opening and closing Upgrades without spending anything keeps the alert up.
            Look.Tap("MM_Upgrades");
            Assert.True(Look.Shown("UpgradePopup"));
            Look.Tap("US_Close");
            Assert.False(Look.Shown("UpgradePopup"));
            Assert.True(Look.Shown("UpgradeAlert"));

            Look.Tap("MM_Upgrades");
            // UpgradeScreen has no upgrade tree here: the stars are spent as it would spend them.
            Utils.playerSave.StarsSpent = 3;
            Look.Tap("US_Close");
            // With all 3 earned stars spent, both the alert and the hint message go away.
            Assert.False(Look.Shown("UpgradeAlert"));
            Assert.False(Look.Shown("UpgradesAvailableMessage"));
            Look.Clean();
        }

        [Fact]
        public void TheHintNamesStarsOrRelicsLeftOnceTheTutorialIsDone()
        {
            Fresh.App();
            Fresh.Saved(() =>
            {
                Utils.playerSave.CompletedUpgradeScreenTutorial = true;
                // Ten levels at 3 stars give 30 stars, and levels 1 to 6 give 6 relics; 18 of the
                // stars are marked spent.
                for (int level = 1; level <= 10; level++)
                {
                    Utils.playerSave.LevelData[level].Stars = 3;
                    Utils.playerSave.LevelData[level].Relic = level <= 6;
                }
                Utils.playerSave.StarsSpent = 18;
            });
            Fresh.ToLevelSelect();
            Assert.Equal("You have unspent stars. Visit Upgrades to use them!", Look.Text("UpgradesAvailableText"));

            Look.Tap("MM_Upgrades");
            // Raising StarsSpent from 18 to 20 switches the hint from stars to relics.
            Utils.playerSave.StarsSpent = 20;
            Look.Back();
            Assert.False(Look.Shown("UpgradePopup"));
            Assert.Equal("You have unspent relics. Visit Upgrades to use them!", Look.Text("UpgradesAvailableText"));

            Look.Tap("MM_Upgrades");
            // Spending 1 of the 6 relics hides the hint message, while UpgradeAlert stays shown.
            Utils.playerSave.RelicsSpent = 1;
            Look.Back();
            Assert.False(Look.Shown("UpgradesAvailableMessage"));
            Assert.True(Look.Shown("UpgradeAlert"));
            Look.Clean();
        }
    }
}
