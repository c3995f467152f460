using System;
using System.Linq;
using TMPro;
using Xunit;
using StandIn;
using Dig.Common;

namespace Dig.Tests
{
    internal static class Ui
    {
        /// <summary>
        /// Saves a profile with SeenDiamond set and runs edit inside the same save, so its changes
        /// are stored together, then goes to level select.
        /// </summary>
        public static void ToLevelSelect(Action edit = null)
        {
            Fresh.Saved(() =>
            {
                Utils.playerSave.SeenDiamond = true;
                edit?.Invoke();
            });
            Fresh.ToLevelSelect();
        }

        /// <summary>
        /// Reaches level select with the same save and optional edit, then taps MM_Shop to open the
        /// shop popup.
        /// </summary>
        public static void OpenShop(Action edit = null)
        {
            ToLevelSelect(edit);
            Look.Tap("MM_Shop");
        }
    }

    /// <summary>Shop and store.</summary>
    public class ShopTests
    {
        /// <summary>
        /// Product ID of the smallest diamond pack, looked up once and reused for prices, payments
        /// and queue strings.
        /// </summary>
        private static readonly string Diamonds1 = IAPDefinitions.GetProductID(IAPDefinitions.IAPType.Diamonds1);

        [Fact]
        public void UnpaidPurchaseFailsAndAPaidOneGivesItsDiamonds()
        {
            Fresh.App();
            // Only this product gets a store price, so Diamonds2 keeps its fallback label "Buy"
            // while Diamonds1 shows the store's string.
            Store.SetPrice(Diamonds1, "$1.99");
            Ui.OpenShop();
            Assert.True(Look.Shown("ShopPopup"));
            Assert.Equal("$1.99", Look.Text("Diamonds1Price"));
            Assert.Equal("Buy", Look.Text("Diamonds2Price"));

            // The product is not marked paid yet, so the store declines it: a failure result, no
            // success popup, and the balance stays 0.
            Look.Tap("Shop_Diamonds1");
            Assert.True(Look.Shown("Result_Failed"));
            Assert.False(Look.Shown("Success_General"));
            Assert.Equal("0", Look.Text("DiamondsLabel"));

            Look.Tap("IAPDialog_Close");
            // Marking the product paid after closing the dialog lets the same tap succeed and
            // credit 1500 diamonds.
            Store.MarkPaid(Diamonds1);
            Look.Tap("Shop_Diamonds1");
            Assert.True(Look.Shown("Success_General"));
            Assert.Equal("Purchase Successful!", Look.Text("SuccessGeneralTitle"));
            Assert.Equal("1500 Diamonds", Look.Text("SuccessGeneralDesc"));
            Assert.True(Look.Shown("Diamonds_S"));
            Assert.Equal("1500", Look.Text("DiamondsLabel"));
            // A granted purchase leaves the queue empty and is appended to IAPsHandled with a
            // trailing comma.
            Assert.Equal(string.Empty, Utils.playerData.IAPQueue.ToString());
            Assert.Equal(Diamonds1 + ",", Utils.playerData.IAPsHandled.ToString());
            // Skip(1) drops the first recorded store event; the rest, cut to their first word,
            // must show the declined attempt followed by the paid one.
            Assert.Equal(new[] { "purchase", "declined", "purchase", "paid" }, Host.Recorded("store").Skip(1).Select(e => e.Split(' ')[0]));
            Look.Clean();
        }

        [Fact]
        public void TheJewellerIsBoughtOnceAndRemovesAds()
        {
            Fresh.App();
            Ui.OpenShop();
            // Before purchase the remove-ads badge shows and the Jeweller button uses the green
            // sprite.
            Assert.True(Look.Shown("RemoveAdsBadge"));
            Assert.Equal("Menu_Button_Green", Look.Sprite("Shop_Jeweller"));

            Store.MarkPaid(IAPDefinitions.GetProductID(IAPDefinitions.IAPType.Jeweller));
            // One purchase both unlocks the Jeweller and turns ads off, and the shop then shows it
            // as owned: badge hidden, grey sprite and "Purchased" as its price.
            Look.Tap("Shop_Jeweller");
            Assert.Equal("Jeweller unlocked\nAds removed", Look.Text("SuccessGeneralDesc"));
            Assert.True(Look.Shown("Diamonds_M"));
            Assert.True(Utils.HasJeweller);
            Assert.False(Utils.ShowAds);
            Assert.False(Look.Shown("RemoveAdsBadge"));
            Assert.Equal("Menu_Button_Grey", Look.Sprite("Shop_Jeweller"));
            Assert.Equal("Purchased", Look.Text("JewellerPrice"));

            Look.Tap("IAPDialog_Close");
            // The event count is taken after the purchase so the check below can show that tapping
            // an owned Jeweller, and then its info button, sends nothing more to the store and
            // opens the JewellerIAP info dialog rather than the buy dialog.
            int storeEvents = Host.Recorded("store").Count;
            Look.Tap("Shop_Jeweller");
            Look.Tap("Shop_JewellerInfo");
            Assert.True(Look.Shown("Shop_IAPDialog_JewellerIAP"));
            Assert.False(Look.Shown("Shop_IAPDialog_Jeweller"));
            Assert.Equal(storeEvents, Host.Recorded("store").Count);
            Look.Clean();
        }

        [Fact]
        public void AStoreThatFailsToStartShowsBasePricesAndSellsNothing()
        {
            Fresh.App();
            // Set before the shop opens, so the store never starts, and the price labels fall back
            // to base prices such as $1.99 and $19.99.
            Store.FailInitialization = true;
            Ui.OpenShop();
            Assert.Equal("$1.99", Look.Text("Diamonds1Price"));
            Assert.Equal("$19.99", Look.Text("Diamonds4Price"));

            // Restoring purchases with no running store shows no IAP popup.
            Look.Tap("Shop_RestorePurchases");
            Assert.False(Look.Shown("IAPPopup"));
            // Even a paid product is refused with a "Store Unavailable" result, no diamonds, and
            // no purchase event reaching the store.
            Store.MarkPaid(Diamonds1);
            Look.Tap("Shop_Diamonds1");
            Assert.True(Look.Shown("Result_General"));
            Assert.Equal("Store Unavailable", Look.Text("ResultGeneralTitle"));
            Assert.Equal(0, (int)Utils.playerData.Diamonds);
            Assert.DoesNotContain(Host.Recorded("store"), e => e.StartsWith("purchase"));
            Look.Clean();
        }

        [Fact]
        public void QueuedPurchasesAreGivenOnePerDialogClose()
        {
            Fresh.App();
            // Two comma-terminated product IDs are queued in the save, Diamonds2 first; they are
            // handed out after boot without any shop tap.
            Fresh.Saved(() => Utils.playerData.IAPQueue = IAPDefinitions.GetProductID(IAPDefinitions.IAPType.Diamonds2) + "," + Diamonds1 + ",");
            Fresh.Boot();
            // Half a second after boot the first queued pack is granted: 4000 diamonds for
            // Diamonds2.
            Host.RunSeconds(0.5f);
            Assert.True(Look.Shown("Success_General"));
            Assert.Equal("4000 Diamonds", Look.Text("SuccessGeneralDesc"));
            Assert.Equal(4000, (int)Utils.playerData.Diamonds);

            // Each close hands out the next item: 4000 + 1500 = 5500 and the queue is emptied. The
            // third close finds nothing left, so no popup opens and the total stays 5500.
            Look.Tap("IAPDialog_Close");
            Assert.True(Look.Shown("Success_General"));
            Assert.Equal("1500 Diamonds", Look.Text("SuccessGeneralDesc"));
            Assert.Equal(5500, (int)Utils.playerData.Diamonds);
            Assert.Equal(string.Empty, Utils.playerData.IAPQueue.ToString());

            Look.Tap("IAPDialog_Close");
            Assert.False(Look.Shown("IAPPopup"));
            Assert.Equal(5500, (int)Utils.playerData.Diamonds);
            Host.RunSeconds(5f);
            Look.Tap("TS_StartButton");
            Assert.Equal("5500", Look.Text("DiamondsLabel"));
            // This save does not set SeenDiamond, unlike Ui.ToLevelSelect, and the test expects
            // the diamond plus button to be hidden and MM_Shop not to respond to a press.
            Assert.False(Look.Shown("DiamondPlus"));
            Assert.False(Host.Press("MM_Shop"));
            Assert.False(Look.Shown("ShopPopup"));
            Look.Clean();
        }

        [Fact]
        public void DiamondsStopAtTheCapAndAPackThatWouldPassItIsRefused()
        {
            Fresh.App();
            Ui.ToLevelSelect(() =>
            {
                // 999000 + 1500 from the queued pack would be 1000500, so the granted balance
                // stops at the cap of 999999.
                Utils.playerData.Diamonds = 999000;
                Utils.playerData.IAPQueue = Diamonds1 + ",";
            });
            Host.RunSeconds(0.5f);
            Assert.Equal("999999", Look.Text("DiamondsLabel"));

            Look.Tap("IAPDialog_Close");
            // With the balance at the cap, buying the same pack again is refused before any
            // purchase event reaches the store, and the balance stays 999999.
            Look.Tap("MM_Shop");
            Store.MarkPaid(Diamonds1);
            Look.Tap("Shop_Diamonds1");
            Assert.True(Look.Shown("Result_Failed"));
            Assert.Equal(999999, (int)Utils.playerData.Diamonds);
            Assert.DoesNotContain(Host.Recorded("store"), e => e.StartsWith("purchase"));
            Look.Clean();
        }
    }
}
