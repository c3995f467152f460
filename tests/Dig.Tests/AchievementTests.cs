/*
 * Checks the achievements popup through the running game: its 47 cards with grey icons for locked
 * entries, scrolling by a drag that stops at the last card and resets to the top on reopening, and
 * the unlock popup, which shows queued unlocks one at a time and ignores a repeat. Card and Icon
 * reach into a card by its "AchievementCard_<index>" object name and the name of one child object.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using StandIn;
using Dig.Common;

namespace Dig.Tests
{
    /// <summary>The achievements list and the unlock popups.</summary>
    public class AchievementTests
    {
        private static T Card<T>(int index, string part) where T : Component
        {
            return Host.Find("AchievementCard_" + index).transform.Find(part).GetComponent<T>();
        }

        private static string Icon(int index)
        {
            return Card<tk2dSprite>(index, "CardIcon").spriteName;
        }

        [Fact]
        public void TheListShowsEveryAchievementLockedOrUnlocked()
        {
            Fresh.App();
            Ui.ToLevelSelect(() => Utils.playerData.UnlockAchievement(PlayerData.AchievementKey.Relic_1));
            Look.Tap("MM_Achievements");
            Assert.True(Look.Shown("AchievementsPopup"));
            // Relic_1, unlocked during setup, shows at index 7 without the _Grey suffix, while the
            // locked first and last cards keep it.
            Assert.Equal(47, Host.Objects().Count(o => o.name.StartsWith("AchievementCard_") && o.activeInHierarchy));
            Assert.Equal("Achievements_CompleteLevel_1_Grey", Icon(0));
            Assert.Equal("Achievements_Relic_1", Icon(7));
            Assert.Equal("Achievements_Relic_72_Grey", Icon(46));
            Assert.NotEqual(Card<tk2dSprite>(0, "IconBorder").color, Card<tk2dSprite>(7, "IconBorder").color);
            Assert.Equal("Relic Finder", Card<TMPro.TextMeshPro>(7, "CardTitle").text);
            Assert.Equal("Find your first relic", Card<TMPro.TextMeshPro>(7, "CardDescription").text);

            Look.Tap("Achievements_Close");
            Assert.False(Look.Shown("AchievementsPopup"));
            Look.Clean();
        }

        /// <summary>Inside the camera's view, which the menu's camera centres on the origin.</summary>
        private static bool OnScreen(int index)
        {
            return Mathf.Abs(Host.Find("AchievementCard_" + index).transform.position.y) <= Utils.AdjustedScreenHeight / 2;
        }

        [Fact]
        public void DraggingScrollsTheListUpToItsLastCardAndReopeningStartsAtTheTop()
        {
            Fresh.App();
            Ui.ToLevelSelect();
            Look.Tap("MM_Achievements");
            // The screen's centre in pixels, (540, 960) on the 1080 × 1920 screen that Screen
            // reports.
            Vector3 middle = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            Assert.True(OnScreen(4));
            Assert.False(OnScreen(5));
            Host.Drag(middle, 400);
            Assert.True(OnScreen(5));

            // A drag far past the end stops at the last scroll position, Count × 110 − 325; with
            // the 47 entries the cards suggest, that is 5170 − 325 = 4845.
            Host.Drag(middle, 100000);
            Transform scroll = Host.Find("AchievementsScroll").transform;
            Assert.Equal(Utils.AchievementList.Count * 110f - 325f, scroll.localPosition.y);
            Assert.True(OnScreen(46));

            Look.Tap("Achievements_Close");
            Look.Tap("MM_Achievements");
            // Reopening puts the scroll back at 0, so card 5 is out of view again.
            Assert.Equal(0f, scroll.localPosition.y);
            Assert.False(OnScreen(5));
            Look.Clean();
        }

        [Fact]
        public void UnlocksPopUpOneAfterAnotherAndOnlyOnce()
        {
            Fresh.App();
            Ui.ToLevelSelect();
            Assert.False(Look.Shown("AchievementUnlock"));
            // Relic_1 is unlocked twice; the repeat must not queue a second popup.
            Utils.playerData.UnlockAchievement(PlayerData.AchievementKey.Relic_1);
            Utils.playerData.UnlockAchievement(PlayerData.AchievementKey.CompleteLevel_1);
            Utils.playerData.UnlockAchievement(PlayerData.AchievementKey.Relic_1);
            Host.RunFrame();
            Assert.True(Look.Shown("AchievementUnlock"));
            Assert.Equal("Achievements_Relic_1", Look.Sprite("AchievementIcon"));
            Assert.Equal("Relic Finder", Look.Text("AchievementName"));

            // Each shows for 0.75 s sliding in, 3 s held and 2 s fading.
            Host.RunSeconds(5.5f);
            // After the frame and 5.5 s the first popup has had less than its 0.75 + 3 + 2 = 5.75
            // s, so it still shows Relic_1; 0.5 s more passes that and brings the next.
            Assert.Equal("Achievements_Relic_1", Look.Sprite("AchievementIcon"));
            Host.RunSeconds(0.5f);
            Assert.Equal("Achievements_CompleteLevel_1", Look.Sprite("AchievementIcon"));
            Assert.Equal("First Steps", Look.Text("AchievementName"));
            // 6 s covers the second popup's 5.75 s, and with the repeat ignored nothing follows
            // it.
            Host.RunSeconds(6f);
            Assert.False(Look.Shown("AchievementUnlock"));

            Look.Tap("MM_Achievements");
            // Once unlocked, CompleteLevel_1's card has lost its _Grey suffix.
            Assert.Equal("Achievements_CompleteLevel_1", Icon(0));
            Look.Clean();
        }
    }
}
