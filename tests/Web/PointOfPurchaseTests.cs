/*
 * Drives the point-of-purchase API with the token taken from the admin settings, against fuel
 * sites created per test. A purchase is keyed by its correlation id. FuelSite.Core("approve")
 * registers it, Acquire releases a pump under that id, and FuelSite.Core("amount") books the
 * fuelled amount, which later shows up among the pump's purchases. The PopId in every route is
 * "Admin" followed by the site's CardAcceptorId.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MPPA.Tests.Web
{
    /// <summary>The RYD point of purchase (api/pop), signed in with the RYD token of SettingsForAdmin. A station of mandator
    /// "Admin" (which has the "RYD Web Service Interface" function) gets the PopId "Admin" + its CardAcceptorID.</summary>
    [Collection("Web")]
    public class PointOfPurchaseTests
    {
        private readonly HostFixture _host;

        public PointOfPurchaseTests(HostFixture host) { _host = host; }

        /// <summary>
        /// Reads the current token from GetSettings on every call, so a token recreated in the
        /// meantime is picked up instead of an old one.
        /// </summary>
        private HttpClient Ryd() { return _host.Client((string)FuelSite.Admin(_host, "api/SettingsForAdmin/GetSettings")["Token"]); }

        private static HttpResponseMessage Acquire(HttpClient ryd, FuelSite site, int pump, string correlation)
        {
            // The pump number travels as the string Id, next to the correlation id and a purchase
            // limit of 60 under Attributes.PayLoad.
            var body = new { data = new { Type = "goods", Id = pump.ToString(), Correlation_ID = correlation, Attributes = new { PayLoad = new { PurchaseLimitEuro = 60 } } } };
            // Returns the response instead of asserting on it, because callers expect different
            // status codes.
            return ryd.PutAsync("api/pop/Admin" + site.CardAcceptorId + "/goods/acquire", FuelSite.Json(body)).Result;
        }

        [Fact]
        public void GoodsListThePumpsTheirStatusAndTheLastDaysPurchases()
        {
            var site = FuelSite.New(_host, loggedIn: true, pumps: new[] { 1, 2 });
            var ryd = Ryd();
            var correlation = "corr-" + site.Id;
            // Approval has to come before Acquire; without it Acquire answers 203, as the next
            // test shows.
            FuelSite.Core("approve", "key=" + correlation);
            Assert.Equal(HttpStatusCode.OK, Acquire(ryd, site, 1, correlation).StatusCode);
            // Books 30 for the purchase; the goods/1 options report it as totalPrice.
            FuelSite.Core("amount", "key=" + correlation + "&amount=30");

            var goods = FuelSite.Get(ryd, "api/pop/Admin" + site.CardAcceptorId + "/goods")["data"];
            // The ids are sorted before comparing because the test does not rely on the order of
            // the list.
            Assert.Equal(new[] { "1", "2" }, goods.Select(g => (string)g["id"]).OrderBy(i => i));
            // Pump 2 was not acquired, so it stays AVAILABLE.
            Assert.Equal("AVAILABLE", (string)goods.Single(g => (string)g["id"] == "2")["attributes"]["status"]);
            var one = FuelSite.Get(ryd, "api/pop/Admin" + site.CardAcceptorId + "/goods/1")["data"];
            var purchase = one["attributes"]["options"].Single();
            Assert.Equal(correlation, (string)purchase["_id"]);
            // totalPrice arrives as a string and is parsed with the invariant culture, so "30" or
            // "30.00" parse the same on any machine.
            Assert.Equal(30m, decimal.Parse((string)purchase["totalPrice"], System.Globalization.CultureInfo.InvariantCulture));
        }

        [Fact]
        public void AcquireReleasesThePumpUpToTheLimitOnlyWhenApproved()
        {
            var site = FuelSite.New(_host, loggedIn: true, pumps: new[] { 1, 2 });
            var ryd = Ryd();
            // An unapproved correlation id gets 203 NonAuthoritativeInformation rather than an
            // error code.
            Assert.Equal(HttpStatusCode.NonAuthoritativeInformation, Acquire(ryd, site, 1, "no-" + site.Id).StatusCode);
            var correlation = "yes-" + site.Id;
            FuelSite.Core("approve", "key=" + correlation);
            Assert.Equal(HttpStatusCode.OK, Acquire(ryd, site, 2, correlation).StatusCode);
            // The active transaction for pump 2 of this site is looked up directly and must be
            // STARTED.
            Assert.Equal("STARTED", FuelSite.Active(t => t.CardAcceptorID == site.CardAcceptorId && t.PumpNumber == 2).Status);
            // While its transaction is started, the pump is reported as NOT READY.
            Assert.Equal("NOT READY", (string)FuelSite.Get(ryd, "api/pop/Admin" + site.CardAcceptorId + "/goods/2")["data"]["attributes"]["status"]);
        }

        [Fact]
        public void PointOfPurchaseTakesOnlyTheRydToken()
        {
            var site = FuelSite.New(_host, loggedIn: true, pumps: new[] { 1 });
            var path = "api/pop/Admin" + site.CardAcceptorId + "/goods";
            // Anonymous clients and portal-login clients are both refused; only the settings token
            // opens the goods list.
            Assert.Equal(HttpStatusCode.Unauthorized, _host.Client().GetAsync(path).Result.StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, _host.Client(_host.LogIn()).GetAsync(path).Result.StatusCode);
            Assert.Equal(HttpStatusCode.OK, Ryd().GetAsync(path).Result.StatusCode);
        }
    }
}
