/*
 * Exercises the stored-card endpoints of both payment API versions against the shared host of the
 * "Web" collection. Each card test opens a new Driver session, and its Single() calls on the card
 * list rely on that user having no cards yet. AddCard chains three steps in a fixed order: the
 * insert token, the approval sent through FuelSite.Core, then the assertion. The theories run the
 * same steps once per route prefix, so both controllers must behave alike. The payment-page
 * callbacks and the authorization checks use fixed routes only.
 */
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MPPA.Tests.Web
{
    /// <summary>The stored cards (aliases) of PaymentController (api/payment) and PaymentV2Controller (api/controllers/v2/payment).</summary>
    [Collection("Web")]
    public class PaymentTests
    {
        /// <summary>
        /// Host fixture handed in by xUnit through the "Web" collection; every client in these
        /// tests is built from it.
        /// </summary>
        private readonly HostFixture _host;

        public PaymentTests(HostFixture host) { _host = host; }

        /// <summary>Adds a card in the two steps: AliasInsert hands out the card-entry token, the card is entered (approved
        /// at the payment host) and AliasAssertInsert stores it.</summary>
        private static JToken AddCard(Driver d, string api, string pan)
        {
            // The token from AliasInsert is the key that both the approval and the assertion refer
            // to; an empty object is enough as the request body.
            var token = (string)d.Post(api + "/AliasInsert", new { })["Token"];
            // The approval has to come before AliasAssertInsert, which answers "Error" for an
            // entry that is not approved yet.
            FuelSite.Core("approve", "key=" + token + "&pan=" + pan + "&holder=Eva&expMonth=1&expYear=2030");
            Assert.Equal("Success", (string)d.Post(api + "/AliasAssertInsert", new { Token = token, IsDefault = false })["Success"]);
            // The list holds only masked numbers, so the card is found by its last four digits:
            // for 5500000000000004 that is "0004". Single() throws if two cards of the same driver
            // share those digits.
            return FuelSite.Get(d.Client, api + "/CardAliasList").Single(a => ((string)a["MaskedNumber"]).EndsWith(pan.Substring(pan.Length - 4)));
        }

        [Fact]
        public void PaymentPageCallbacksAnswer()
        {
            var client = _host.Client();
            // The callbacks answer with a JSON string literal, which is why the expected values
            // carry quotes. The mixed casing of "payment" and "Payment" in the paths is also
            // checked.
            Assert.Equal("\"success\"", client.GetStringAsync("api/payment/Success").Result);
            Assert.Equal("\"fail\"", client.GetStringAsync("api/Payment/Fail").Result);
            Assert.Equal("\"abort\"", client.GetStringAsync("api/Payment/Abort").Result);
            // Notify is checked only for status 200, not for its body.
            Assert.Equal(HttpStatusCode.OK, client.GetAsync("api/Payment/Notify").Result.StatusCode);
        }

        [Theory]
        [InlineData("api/payment")]
        [InlineData("api/controllers/v2/payment")]
        public void CardIsAddedOnlyAfterItsEntryIsApproved(string api)
        {
            var d = Driver.New(_host);
            // The first assertion on the new token must fail with "Error" because nothing is
            // approved for it yet. The same token is then approved and asserted again.
            var token = (string)d.Post(api + "/AliasInsert", new { })["Token"];
            Assert.Equal("Error", (string)d.Post(api + "/AliasAssertInsert", new { Token = token, IsDefault = true })["Success"]);
            FuelSite.Core("approve", "key=" + token + "&pan=4111111111111111&holder=Max&expMonth=12&expYear=2030");
            Assert.Equal("Success", (string)d.Post(api + "/AliasAssertInsert", new { Token = token, IsDefault = true })["Success"]);
            // Single() also shows that the failed first assertion stored nothing.
            var card = FuelSite.Get(d.Client, api + "/CardAliasList").Single();
            // The masked number keeps the last four digits and replaces the other twelve with 'x',
            // 16 characters in all.
            Assert.Equal("xxxxxxxxxxxx1111", (string)card["MaskedNumber"]);
            // The test sends no payment method, so the expected value is one the server works out
            // for this number.
            Assert.Equal("VISA", (string)card["PaymentMethod"]);
        }

        [Theory]
        [InlineData("api/payment")]
        [InlineData("api/controllers/v2/payment")]
        public void DefaultCardIsListedFirstAndADeletedCardIsGone(string api)
        {
            var d = Driver.New(_host);
            // Both cards are added with IsDefault false, so the default is set explicitly with
            // AliasDefault below.
            var first = AddCard(d, api, "4111111111111111");
            var second = AddCard(d, api, "5500000000000004");
            Assert.Equal("Success", (string)d.Post(api + "/AliasDefault", new { CardAlias = (string)second["AliasId"] })["Success"]);
            var list = FuelSite.Get(d.Client, api + "/CardAliasList");
            // The default card comes first even though it was added second.
            Assert.Equal((string)second["AliasId"], (string)list[0]["AliasId"]);
            Assert.True((bool)list[0]["IsDefault"]);
            Assert.Equal("Success", (string)d.Post(api + "/AliasDelete", new { CardAlias = (string)first["AliasId"] })["Success"]);
            // Deleting the non-default card leaves exactly the default one.
            Assert.Equal((string)second["AliasId"], (string)FuelSite.Get(d.Client, api + "/CardAliasList").Single()["AliasId"]);
        }

        [Theory]
        [InlineData("api/payment")]
        [InlineData("api/controllers/v2/payment")]
        public void AliasUpdateChangesTheExpiry(string api)
        {
            var d = Driver.New(_host);
            var card = AddCard(d, api, "4111111111111111");
            // Only the alias id and the new expiry are sent; AddCard stored month 1 and year 2030.
            Assert.Equal("Success", (string)d.Post(api + "/AliasUpdate", new { AliasId = (string)card["AliasId"], ExpMonth = 3, ExpYear = 2031 })["Success"]);
            card = FuelSite.Get(d.Client, api + "/CardAliasList").Single();
            Assert.Equal(3, (int)card["ExpMonth"]);
            Assert.Equal(2031, (int)card["ExpYear"]);
        }

        [Fact]
        public void CardsNeedASignedInPhoneUser()
        {
            // A client with no cookie at all.
            Assert.Equal(HttpStatusCode.Unauthorized, _host.Client().GetAsync("api/payment/CardAliasList").Result.StatusCode);
            // A portal session from _host.LogIn() is refused too; the card endpoints want the
            // phone-user session that Driver.New creates.
            Assert.Equal(HttpStatusCode.Unauthorized, _host.Client(_host.LogIn()).PostAsync("api/payment/AliasInsert", FuelSite.Json(new { })).Result.StatusCode);
            var cookie = Driver.New(_host).Cookie;
            // Replacing the last two characters with "AA", or with "BB" when the cookie ends in
            // "A", always changes the value. A cookie ending "xA" becomes "…BB", and one ending
            // "xQ" becomes "…AA".
            var altered = cookie.Substring(0, cookie.Length - 2) + (cookie.EndsWith("A") ? "BB" : "AA");
            Assert.Equal(HttpStatusCode.Unauthorized, _host.Client(altered).GetAsync("api/controllers/v2/payment/CardAliasList").Result.StatusCode);
        }
    }
}
