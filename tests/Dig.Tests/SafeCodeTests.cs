/*
 * Checks safe codes against a code list served by a local web server. Submit closes any open shop,
 * IAP or safe screen, opens the safe from the shop, presses each dial as many times as its digit,
 * submits, and returns the refusal text when the shop dialog is still up or the success text
 * otherwise. The tests check the diamonds given and the saved list of used codes.
 */
using Xunit;
using StandIn;
using Dig.Common;

namespace Dig.Tests
{
    /// <summary>Safe codes checked against the list on the server.</summary>
    public class SafeCodeTests
    {
        /// <summary>
        /// One code per line with its diamond reward, optionally followed by the licence ids the
        /// code is bound to.
        /// </summary>
        private const string Codes = "/downloads/news/3.pt";

        private static string Submit(string code)
        {
            if (Look.Shown("ShopDialog"))
                Look.Tap("Shop_DialogClose");
            if (Look.Shown("IAPPopup"))
                Look.Tap("IAPDialog_Close");
            if (Look.Shown("SafeScreen"))
                Look.Tap("Safe_Back");
            Look.Tap("Shop_Safe");
            for (int dial = 0; dial < 3; dial++)
            {
                // A dial rises one per press from 0, so '3' takes three presses; the read-back of
                // all three dials must equal the code.
                for (int turn = 0; turn < code[dial] - '0'; turn++)
                    Assert.True(Host.Press("Safe_Dial" + (dial + 1)));
            }
            Assert.Equal(code, Look.Text("Safe_Dial1Number") + Look.Text("Safe_Dial2Number") + Look.Text("Safe_Dial3Number"));
            Look.Tap("Safe_CodeSubmit");
            // The shop dialog still showing means the code was refused.
            return Look.Shown("ShopDialog") ? Look.Text("InvalidCodeText") : Look.Text("SuccessGeneralDesc");
        }

        [Fact]
        public void AValidCodeOpensTheSafeOnce()
        {
            Fresh.App();
            using (WebServer server = new WebServer())
            {
                server.Put(Codes, "317,50\r\n");
                Ui.OpenShop();
                Assert.Equal("50 Diamonds", Submit("317"));
                Assert.Equal("Safe Opened!", Look.Text("SuccessGeneralTitle"));
                Assert.Equal("50", Look.Text("DiamondsLabel"));
                // Used codes are saved as a comma-terminated list.
                Assert.Equal("317,", Utils.playerData.UsedSafeCodes.ToString());

                // A second use is refused, and no diamonds are added.
                Assert.Equal("This code has already been used.", Submit("317"));
                Assert.Equal(50, (int)Utils.playerData.Diamonds);
                Look.Clean();
            }
        }

        [Fact]
        public void ExpiredUnknownLicenceBoundAndUnreadableCodes()
        {
            Fresh.App();
            using (WebServer server = new WebServer())
            {
                // Traced: 100 has reward 0 and is expired; 200 is bound to LIC-A on one line and
                // to LIC-B or LIC-C on another, so LIC-B gets 60; 300 is bound only to LIC-A; 400
                // has an unreadable reward; 500 has none.
                server.Put(Codes, "100,0\r\n200,70,LIC-A\r\n200,60,LIC-B,LIC-C\r\n300,40,LIC-A\r\n400,lots\r\n500\r\n");
                Ui.OpenShop(() => Utils.playerData.licenseID = "LIC-B");
                Assert.Equal("Sorry, this code has expired.", Submit("100"));
                // The new list is not fetched while the first is kept, so 999 stays unknown.
                server.Put(Codes, "999,10\r\n");
                Assert.Equal("Sorry, this code is not valid.", Submit("300"));
                Assert.Equal("Sorry, this code is not valid.", Submit("500"));
                // The list fetched on opening the safe is kept for five minutes.
                Assert.Equal("Sorry, this code is not valid.", Submit("999"));
                // An unreadable reward fails the check and gives no diamonds.
                Assert.StartsWith("The code could not be checked.", Submit("400"));
                Assert.Equal(0, (int)Utils.playerData.Diamonds);
                Assert.Equal("60 Diamonds", Submit("200"));
                Assert.Equal("200,", Utils.playerData.UsedSafeCodes.ToString());
                Assert.Contains("Safe Code Error {Error Code=ExpiredCode}", Host.Recorded("flurry"));
                Look.Clean();
            }
        }

        [Fact]
        public void WithNoServerTheCodeCannotBeCheckedAndIsCheckedOnceItAnswers()
        {
            Fresh.App();
            Ui.OpenShop();
            // With no server nothing is checked or marked used; once it answers, the same code
            // passes, so the failed fetch is not kept.
            Assert.StartsWith("The code could not be checked.", Submit("317"));
            Assert.Equal(string.Empty, Utils.playerData.UsedSafeCodes.ToString());

            using (WebServer server = new WebServer())
            {
                server.Put(Codes, "317,50\r\n");
                Assert.Equal("50 Diamonds", Submit("317"));
                Look.Clean();
            }
        }
    }
}
