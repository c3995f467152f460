/*
 * Tests for the level select screen. Each test resets with Fresh.App, optionally seeds progress
 * through Fresh.Saved, and opens the screen with Fresh.ToLevelSelect. It reads state through Look
 * and presses controls through Host. The tests cover which page opens first, page locks, the
 * next-level marker, star counts, the page slide and wrapping past the last page. Each ends with
 * Look.Clean().
 */
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;
using StandIn;
using Dig.Common;

namespace Dig.Tests
{
    /// <summary>Level select.</summary>
    public class LevelSelectTests
    {
        [Fact]
        public void NewPlayerGetsPageOneWithLevelOneOpenAndLaterPagesLocked()
        {
            Fresh.App();
            Fresh.ToLevelSelect();
            Assert.True(Look.OnLevelSelect());
            Assert.Equal(1, Look.Page());
            Assert.Equal("Menu_LS_Nav_Page_Active", Look.Sprite("MM_Page1"));
            // Level 1 reads 0 stars because it is open but unplayed. Level 2 reads -1 because it
            // is still locked.
            Assert.Equal(0, Look.Stars(1));
            Assert.Equal(-1, Look.Stars(2));
            Assert.Equal("LevelButton_1", Host.Find("NextLevelEffect").transform.parent.name);
            for (int page = 2; page <= 5; page++)
            {
                Assert.Equal("Menu_LS_Nav_Page_Locked", Look.Sprite("MM_Page" + page));
                Assert.False(Host.Find("MM_Page" + page).transform.Find("PageNumber").gameObject.activeSelf);
                // A locked page hides its number and refuses the press.
                Assert.False(Host.Press("MM_Page" + page));
            }
            Assert.Equal("Menu_LS_Nav_Locked", Look.Sprite("MM_NextLevelPage"));
            Assert.False(Host.Press("MM_NextLevelPage"));
            Assert.Equal(1, Look.Page());

            // Going back from page 1 to page 0 starts a slide. The button row is off centre
            // straight away and back at x = 0 after half a second.
            Assert.True(Host.Press("MM_PreviousLevelPage"));
            Assert.NotEqual(0f, Host.Find("LevelButtons").transform.localPosition.x);
            Host.RunSeconds(0.5f);
            Assert.Equal(0f, Host.Find("LevelButtons").transform.localPosition.x);
            Assert.Equal(0, Look.Page());
            Assert.Equal("Menu_LS_Nav_Page_Active", Look.Sprite("MM_Page0"));
            Assert.Equal("Menu_LS_Nav_Page", Look.Sprite("MM_Page1"));
            Assert.Equal("Menu_LS_Nav_Page_Locked", Look.Sprite("MM_Page5"));
            // With no later levels open, page 0 is the first page and the back arrow is refused.
            Assert.False(Host.Press("MM_PreviousLevelPage"));
            Look.Tap("MM_NextLevelPage");
            Assert.Equal(1, Look.Page());
            Look.Clean();
        }

        [Fact]
        public void SavedProgressPicksTheStartPageAndMarksTheNextLevel()
        {
            // Highest level completed, the page the level select opens on, the level marked next.
            foreach ((int completed, int page, int next) in new[] { (14, 1, 15), (15, 2, 16), (59, 4, 60), (60, 5, 61), (71, 5, 72), (72, 0, 0) })
            {
                Fresh.App();
                Fresh.Saved(() => Look.Progress(completed));
                Fresh.ToLevelSelect();
                Assert.Equal(page, Look.Page());
                Assert.Equal("Menu_LS_Nav_Page_Active", Look.Sprite("MM_Page" + page));
                Assert.Equal(next > 0, Look.Shown("NextLevelEffect"));
                if (next > 0)
                {
                    Assert.Equal("LevelButton_" + next, Host.Find("NextLevelEffect").transform.parent.name);
                    Assert.Equal(0, Look.Stars(next));
                    if (next < 72)
                        Assert.Equal(-1, Look.Stars(next + 1));
                }
                // Completed levels are expected to carry n % 3 + 1 stars, the pattern seeded
                // through Look.Progress. For example, 14 completed gives level 14 three stars and
                // level 13 two.
                Assert.Equal(completed % 3 + 1, Look.Stars(completed));
                Assert.Equal((completed - 1) % 3 + 1, Look.Stars(completed - 1));
                Look.Clean();
            }
        }

        [Fact]
        public void PagesWrapRoundOnceTheLastPageIsOpen()
        {
            Fresh.App();
            Fresh.Saved(() => Look.Progress(72));
            Fresh.ToLevelSelect();
            Assert.Equal(0, Look.Page());
            // With every level done, the back arrow on page 0 is live instead of locked.
            Assert.Equal("Menu_LS_Nav_Left", Look.Sprite("MM_PreviousLevelPage"));

            // The back press slides the row to negative x and the next press follows during the
            // slide. Half a second later page 5 is shown with its sky tint.
            Assert.True(Host.Press("MM_PreviousLevelPage"));
            Assert.True(Host.Find("LevelButtons").transform.localPosition.x < 0f);
            Assert.True(Host.Press("MM_NextLevelPage"));
            Host.RunSeconds(0.5f);
            Assert.Equal(5, Look.Page());
            // The colours are compared as strings, matching their formatted values.
            Assert.Equal(Utils.GetChapterTint(5, true).ToString(), Host.Find("Sky").GetComponent<tk2dBaseSprite>().color.ToString());

            Assert.True(Host.Press("MM_NextLevelPage"));
            // From page 5, next wraps to page 0, sliding the row to positive x.
            Assert.True(Host.Find("LevelButtons").transform.localPosition.x > 0f);
            Host.RunSeconds(0.5f);
            Assert.Equal(0, Look.Page());
            Assert.Equal("Menu_LS_Nav_Page", Look.Sprite("MM_Page5"));
            Assert.Equal(Utils.GetChapterTint(0, true).ToString(), Host.Find("Sky").GetComponent<tk2dBaseSprite>().color.ToString());
            Look.Clean();
        }
    }
}
