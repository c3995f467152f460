/*
 * Drives the news popup against a local web server that serves two files: pipe-separated items
 * (id, title, link, action) and a comma list giving the order they fill the buttons in. Each test
 * starts a fresh app, puts the files, boots, runs frames past the title, then reads the buttons by
 * object name and taps them. The checks are on the URLs, web requests and analytics events the
 * host recorded. A later fetch is forced by pausing, setting the paused time eleven minutes back,
 * and resuming.
 */
using System;
using Xunit;
using StandIn;
using Dig.Common;

namespace Dig.Tests
{
    /// <summary>The news.</summary>
    public class NewsTests
    {
        /// <summary>
        /// One item per line with fields split by '|'; lines may end in \r\n or in \n, as the
        /// second test shows.
        /// </summary>
        private const string Items = "/downloads/news/1.pt";
        /// <summary>
        /// Item ids in order, comma separated: the first fills the large button, the next two fill
        /// buttons 1 and 2.
        /// </summary>
        private const string Order = "/downloads/news/2.pt";

        [Fact]
        public void NewNewsPopsUpAfterTheTitleAndItsButtonsLeadOn()
        {
            Fresh.App();
            using (WebServer server = new WebServer())
            {
                // Item 1 has only a link, item 2 the action "store" and item 3 the action
                // "FEEDBACK", so the order 1,2,3 puts one kind of item on each button.
                server.Put(Items, "1|Big sale|https://news.example/sale|\r\n2|Visit the store||store\r\n3|Tell us||FEEDBACK\r\n");
                server.Put(Order, "1,2,3");
                Fresh.Boot();
                // The popup is not up at boot; six seconds of frames take the app past the title,
                // where changed news pops up by itself.
                Assert.False(Look.Shown("NewsPopup"));
                Host.RunSeconds(6f);
                Assert.True(Look.Shown("NewsPopup"));
                Assert.Equal("Big sale", Look.Text("NS_NewsButtonLargeText"));
                Assert.Equal("Visit the store", Look.Text("NS_NewsButton1Text"));
                Assert.Equal("Tell us", Look.Text("NS_NewsButton2Text"));

                // The link and the feedback action each record one URL and leave the popup open,
                // so the recorded URLs come in tap order.
                Look.Tap("NS_NewsButtonLarge");
                Look.Tap("NS_NewsButton2");
                Assert.Equal("https://news.example/sale", Host.Recorded("url")[0]);
                Assert.StartsWith("mailto:feedback@studio.example?subject=", Host.Recorded("url")[1]);
                Assert.True(Look.Shown("NewsPopup"));

                // The store action closes the news and opens the shop without opening a URL, so
                // the count stays at two.
                Look.Tap("NS_NewsButton1");
                Assert.False(Look.Shown("NewsPopup"));
                Assert.True(Look.Shown("ShopPopup"));
                Assert.Equal(2, Host.Recorded("url").Count);
                // The event carries the id of the tapped item, 2 here.
                Assert.Contains("News Item Clicked {ID=2}", Host.Recorded("flurry"));
                Look.Clean();
            }
        }

        [Fact]
        public void MissingNewsShowsNoButtonsAndALinklessItemOpensNothing()
        {
            Fresh.App();
            using (WebServer server = new WebServer())
            {
                // Nothing is served, so nothing pops up; opening the news from the title button
                // shows the popup with all three buttons hidden.
                Fresh.Boot();
                Host.RunSeconds(6f);
                Assert.False(Look.Shown("NewsPopup"));
                Look.Tap("TS_News");
                Assert.True(Look.Shown("NewsPopup"));
                Assert.False(Look.Shown("NS_NewsButtonLarge"));
                Assert.False(Look.Shown("NS_NewsButton1"));
                Assert.False(Look.Shown("NS_NewsButton2"));

                // Id 9 has no item, so button 1 stays hidden while 6 still fills button 2: slots
                // follow positions in the order list and are not packed together.
                server.Put(Items, "5|Coming soon\n6|Levels||LEVELS\n");
                server.Put(Order, "5,9,6");
                // The paused time set back between Pause and Resume makes the resume count as a
                // long absence, which fetches both files again into the open popup.
                Host.Pause();
                Utils.applicationPausedTime = DateTime.Now.AddMinutes(-11);
                Host.Resume();
                Host.RunSeconds(0.5f);
                Assert.Equal("Coming soon", Look.Text("NS_NewsButtonLargeText"));
                Assert.False(Look.Shown("NS_NewsButton1"));
                Assert.True(Look.Shown("NS_NewsButton2"));
                Look.Tap("NS_NewsButtonLarge");
                Look.Tap("NS_NewsButton2");
                // A linkless item and the LEVELS action open no URL, and the popup stays without
                // the shop.
                Assert.Empty(Host.Recorded("url"));
                Assert.True(Look.Shown("NewsPopup"));
                Assert.False(Look.Shown("ShopPopup"));
                Look.Clean();
            }
        }

        [Fact]
        public void AfterTenMinutesAwayTheNewsIsFetchedAgainAndPopsUpOnlyWhenChanged()
        {
            Fresh.App();
            using (WebServer server = new WebServer())
            {
                server.Put(Items, "1|Old news||\r\n");
                server.Put(Order, "1");
                Fresh.Boot();
                Host.RunSeconds(6f);
                // The popup is closed so that a later pop-up can be seen.
                Look.Tap("NS_CloseButton");

                // A short pause and resume does not refetch; only the eleven-minute one does.
                Host.Pause();
                Host.Resume();
                Host.Pause();
                Utils.applicationPausedTime = DateTime.Now.AddMinutes(-11);
                Host.Resume();
                Host.RunSeconds(0.5f);
                Assert.False(Look.Shown("NewsPopup"));
                // Four requests in all: both files at boot and both again after the long absence,
                // and unchanged news keeps the popup closed.
                Assert.Equal(4, Host.Recorded("www").FindAll(u => u.Contains("/news/")).Count);

                // A new item 2 placed first changes the news, so the next long absence pops it up
                // on the large button with item 1 on button 1.
                server.Put(Items, "1|Old news||\r\n2|New level pack||\r\n");
                server.Put(Order, "2,1");
                Host.Pause();
                Utils.applicationPausedTime = DateTime.Now.AddMinutes(-11);
                Host.Resume();
                Host.RunSeconds(0.5f);
                Assert.True(Look.Shown("NewsPopup"));
                Assert.Equal("New level pack", Look.Text("NS_NewsButtonLargeText"));
                Assert.Equal("Old news", Look.Text("NS_NewsButton1Text"));
                Look.Clean();
            }
        }
    }
}
