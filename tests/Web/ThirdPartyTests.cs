/*
 * Integration tests of the integrator API: each test builds a new station with pumps 1 and 2 and
 * an integrator for it through NewIntegrator, then calls the API with the integrator's Basic
 * credentials. A filling runs ReservePump, approval on the core server, ReleasePump, then the
 * amount the core reports; post-paid payment adds a second approval and CardTransaction. Results
 * are checked in the answers, through FuelSite.Active for the live transaction state and through
 * MPPAEntities for the stored transaction.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using com.selvenex.services.mppa.datamodel;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MPPA.Tests.Web
{
    /// <summary>An integrator's calls (ThirdPartyController, Basic credentials of its ThirdParties row). The integrator is added
    /// through odata/ThirdParties and its function "3rd.&lt;app id&gt;" given to mandator "Admin" through
    /// api/Function/ChangeStatusFunction; the station's terminal is logged in to the core server.</summary>
    [Collection("Web")]
    public class ThirdPartyTests
    {
        private readonly HostFixture _host;

        public ThirdPartyTests(HostFixture host) { _host = host; }

        /// <summary>
        /// One integrator under test: its application id, a client carrying its Basic credentials
        /// and the station it serves.
        /// </summary>
        private class Integrator
        {
            public string App;
            public HttpClient Client;
            public FuelSite Site;

            public JToken Post(string api, object body) { return FuelSite.Post(Client, "api/" + api, body); }
        }

        private Integrator NewIntegrator()
        {
            // The site is created logged in to the core server with two pumps; the integrator's
            // user name, password and application id all derive from the site id, so each call
            // gives a distinct integrator.
            var i = new Integrator { Site = FuelSite.New(_host, loggedIn: true, pumps: new[] { 1, 2 }) };
            i.App = "app" + i.Site.Id;
            Assert.True((bool)FuelSite.Admin(_host, "odata/ThirdParties", new { Username = "tp" + i.Site.Id, Password = "pw" + i.Site.Id, MobileApplicationId = i.App, APIUrl = "http://127.0.0.1/" })["Success"]);
            // Selects the function "3rd." plus the application id for the site's mandator through
            // ChangeStatusFunction.
            var functions = new { Functions = new[] { new { Name = "3rd." + i.App, MandatorGuid = i.Site.MandatorGuid, IsSelected = true } } };
            Assert.True((bool)FuelSite.Admin(_host, "api/Function/ChangeStatusFunction", functions)["Success"]);
            // The client is built only after both admin calls reported success.
            i.Client = Basic("tp" + i.Site.Id, "pw" + i.Site.Id);
            return i;
        }

        /// <summary>
        /// Returns a host client with a Basic header of user:password in UTF-8, Base64 encoded;
        /// used for both valid and wrong credentials.
        /// </summary>
        private HttpClient Basic(string user, string password)
        {
            var client = _host.Client();
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password)));
            return client;
        }

        /// <summary>
        /// Body for ReleasePump, Abort and TransactionStatus; when payment is null a default token
        /// "pay-&lt;site id&gt;" with MaxAmount 80 is sent.
        /// </summary>
        private static object Tx(Integrator i, int pump, Guid transaction, object payment = null)
        {
            return new { MobileApplicationId = i.App, SiteId = i.Site.CardAcceptorId, PumpNumber = pump, TransactionGuid = transaction.ToString(), Payment = payment ?? new { PaymentToken = "pay-" + i.Site.Id, MaxAmount = 80 } };
        }

        private static Guid Reserve(Integrator i, int pump)
        {
            // Reserves the given pump, asserts success and returns the transaction guid used by
            // all later calls; PumpNumber 0 is the indoor case, tested separately.
            var reserved = i.Post("ReservePump", new { MobileapplicationId = i.App, SiteId = i.Site.CardAcceptorId, PumpNumber = pump });
            Assert.Equal("success", (string)reserved["Status"]);
            return (Guid)reserved["TransactionGuid"];
        }

        [Fact]
        public void SiteListAndSiteInformationShowTheIntegratorsStations()
        {
            var i = NewIntegrator();
            // GetSiteList includes this integrator's site by its terminal id; SiteInformation
            // lists both pumps the site was built with.
            Assert.Contains(i.Post("GetSiteList", new { MobileApplicationId = i.App }), s => (string)s["SiteId"] == i.Site.CardAcceptorId);
            var info = i.Post("SiteInformation", new { MobileApplicationId = i.App, SiteId = i.Site.CardAcceptorId });
            Assert.Equal(i.Site.CardAcceptorId, (string)info["SiteId"]);
            Assert.Equal(2, info["Pumps"].Count());
        }

        [Fact]
        public void ReservePumpReservesAPumpOrAnIndoorPayment()
        {
            var i = NewIntegrator();
            var transaction = Reserve(i, 1);
            // Right after reservation the live transaction is PUMP_RESERVED.
            Assert.Equal("PUMP_RESERVED", FuelSite.Active(t => t.TransactionGuid == transaction).Status);
            // The admin transaction view, asked by the live transaction's own Guid, reports the
            // reservation's TransactionGuid and "-" as PAN.
            var detail = FuelSite.Admin(_host, "api/Transaction/GetTransactions", new { Guid = FuelSite.Active(t => t.TransactionGuid == transaction).Guid.ToString(), TransactionType = "ActiveTransactionStatus" });
            Assert.Equal(transaction, (Guid)detail["Guid"]);
            Assert.Equal("-", (string)detail["PAN"]);
            // Pump number 0 reserves an indoor payment; its answer carries a TransactionMatchCode,
            // by which the live transaction is found as INDOOR_RESERVED.
            var indoor = i.Post("ReservePump", new { MobileapplicationId = i.App, SiteId = i.Site.CardAcceptorId, PumpNumber = 0 });
            Assert.Equal("success", (string)indoor["Status"]);
            Assert.Equal("INDOOR_RESERVED", FuelSite.Active(t => t.TransactionMatchCode == (string)indoor["TransactionMatchCode"]).Status);
        }

        [Fact]
        public void ReleasePumpPaysOnlyAnApprovedPaymentAndKeepsItsToken()
        {
            var i = NewIntegrator();
            var transaction = Reserve(i, 1);
            // Before the core approves, ReleasePump answers code "1005"; after approval it
            // succeeds and the transaction moves to STARTED.
            Assert.Equal("1005", (string)i.Post("ReleasePump", Tx(i, 1, transaction))["Code"]);
            FuelSite.Core("approve", "key=" + transaction);
            Assert.Equal("success", (string)i.Post("ReleasePump", Tx(i, 1, transaction))["Status"]);
            Assert.Equal("STARTED", FuelSite.Active(t => t.TransactionGuid == transaction).Status);
            // The payment token from the release body is stored on the transaction.
            using (var db = new MPPAEntities())
                Assert.Equal("pay-" + i.Site.Id, db.Transactions.Single(t => t.Guid == transaction).PaymentToken);
        }

        [Fact]
        public void CardTransactionIsRefusedBeforeTheFillingIsCompleted()
        {
            var i = NewIntegrator();
            var transaction = Reserve(i, 2);
            // The filling on pump 2 is only reserved, so CardTransaction fails with code "1061".
            var answer = i.Post("CardTransaction", new { MobileApplicationId = i.App, SiteId = i.Site.CardAcceptorId, PumpNumber = 2, TransactionGuid = transaction.ToString(), Payment = new { PaymentToken = "x" }, Amount = 10 });
            Assert.Equal("failure", (string)answer["Status"]);
            Assert.Equal("1061", (string)answer["Code"]);
        }

        [Fact]
        public void CardTransactionPaysAPostPaidFillingOnceApproved()
        {
            var i = NewIntegrator();
            var transaction = Reserve(i, 2);
            // Post-paid path: approve, release with token "pay", then the core reports 20.50,
            // which leaves the filling COMPLETED.
            FuelSite.Core("approve", "key=" + transaction);
            Assert.Equal("success", (string)i.Post("ReleasePump", Tx(i, 2, transaction, new { PaymentToken = "pay" }))["Status"]);
            FuelSite.Core("amount", "key=" + transaction + "&amount=20.50");
            Assert.Equal("COMPLETED", FuelSite.Active(t => t.TransactionGuid == transaction).Status);
            var card = new { MobileApplicationId = i.App, SiteId = i.Site.CardAcceptorId, PumpNumber = 2, TransactionGuid = transaction.ToString(), Payment = new { PaymentToken = "pay" }, Amount = 20.50 };
            // The approval given before release does not cover the card payment: CardTransaction
            // answers 1005 until the core approves again.
            Assert.Equal("1005", (string)i.Post("CardTransaction", card)["Code"]);
            FuelSite.Core("approve", "key=" + transaction);
            var answer = i.Post("CardTransaction", card);
            Assert.Equal("success", (string)answer["Status"]);
            // The paid transaction answers with its own guid and its stored receipt shows "Betrag
            // 20.50".
            Assert.Equal(transaction, (Guid)answer["TransactionGuid"]);
            using (var db = new MPPAEntities())
                Assert.Contains("Betrag 20.50", db.Transactions.Single(t => t.Guid == transaction).Receipt);
        }

        [Fact]
        public void AbortEndsTheReservation()
        {
            var i = NewIntegrator();
            var transaction = Reserve(i, 2);
            // Abort answers success and marks the transaction ABORTED.
            Assert.Equal("success", (string)i.Post("Abort", Tx(i, 2, transaction))["Status"]);
            using (var db = new MPPAEntities())
                Assert.Equal("ABORTED", db.Transactions.Single(t => t.Guid == transaction).Status);
            // Reserving pump 2 again succeeds (Reserve asserts it), so the abort also freed the
            // pump.
            Reserve(i, 2);
        }

        [Fact]
        public void StatusDetailsAndReceiptsOfAFinishedFilling()
        {
            var i = NewIntegrator();
            var transaction = Reserve(i, 1);
            FuelSite.Core("approve", "key=" + transaction);
            i.Post("ReleasePump", Tx(i, 1, transaction));
            // After release the status is STARTED; once the core reports 33.10 it becomes
            // RECEIPT_RECEIVED.
            Assert.Equal("STARTED", (string)i.Post("TransactionStatus", Tx(i, 1, transaction))["TransactionStatus"]);
            FuelSite.Core("amount", "key=" + transaction + "&amount=33.10");
            var details = new { MobileApplicationId = i.App, SiteId = i.Site.CardAcceptorId, TransactionGuid = transaction.ToString() };
            Assert.Equal("RECEIPT_RECEIVED", (string)i.Post("TransactionStatus", Tx(i, 1, transaction))["TransactionStatus"]);
            // Details, receipt lines and formatted receipt all come from the finished filling:
            // amount 33.10, a line "Betrag 33.10" and a receipt naming pump 1.
            Assert.Equal(33.10m, (decimal)i.Post("TransactionDetails", details)["Amount"]);
            Assert.Contains(i.Post("GetReceipt", details), l => (string)l["TextLine"] == "Betrag 33.10");
            var improved = i.Post("GetReceiptImproved", details);
            Assert.Equal("SUCCEEDED", (string)improved["Status"]);
            Assert.Contains("Zapfsäule 1", (string)improved["Receipt"]);

            // another integrator, naming the first one's application or its own site → nothing
            var other = NewIntegrator();
            Assert.Null((decimal?)other.Post("TransactionDetails", details)["Amount"]);
            Assert.Null((string)other.Post("GetReceiptImproved", details)["Status"]);
            Assert.Null((string)other.Post("GetReceiptImproved", new { MobileApplicationId = other.App, SiteId = other.Site.CardAcceptorId, TransactionGuid = transaction.ToString() })["Status"]);
        }

        [Fact]
        public void IntegratorsNeedTheirCredentials()
        {
            var i = NewIntegrator();
            var body = FuelSite.Json(new { MobileApplicationId = i.App });
            // No credentials and a wrong password both give 401; valid credentials with a body
            // holding only the site id give 400.
            Assert.Equal(HttpStatusCode.Unauthorized, _host.Client().PostAsync("api/GetSiteList", body).Result.StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, Basic("tp" + i.Site.Id, "wrong").PostAsync("api/GetSiteList", body).Result.StatusCode);
            Assert.Equal(HttpStatusCode.BadRequest, i.Client.PostAsync("api/ReservePump", FuelSite.Json(new { SiteId = i.Site.CardAcceptorId })).Result.StatusCode);
        }
    }
}
