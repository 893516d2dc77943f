/*
 * Integration tests of the TWINT flow against the hosted web API and its database, each starting
 * from a new checked-in station built by CheckedIn. CheckedIn stores TWINT credentials, sends the
 * check-in notice with them and takes the web-shop session out of the returned URL; the Shop
 * object then carries that session's client into Reserve, Enroll and StartOrder. A payment needs
 * this order: reserve the pump, enroll the cash register, approve the transaction on the core
 * server, start the order. StartOrder then reads the receipt session from the TWINTSessions row of
 * the web-shop session, and tests check results in both the HTTP answers and MPPAEntities.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using com.selvenex.services.mppa.datamodel;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MPPA.Tests.Web
{
    /// <summary>TWINT: its check-in notice (Basic credentials of SettingsForAdmin), the web shop (web-shop session) and the
    /// receipt page (receipt session), at a station with a TWINT merchant id, QR code and pump 1.</summary>
    [Collection("Web")]
    public class TWINTTests
    {
        private readonly HostFixture _host;

        public TWINTTests(HostFixture host) { _host = host; }

        /// <summary>
        /// Per-test state of one check-in: the station, the pairing id sent in the notice, the
        /// web-shop session taken from the check-in URL and a host client made for that session.
        /// </summary>
        private class Shop
        {
            public FuelSite Site;
            public string Pairing, Session;
            public HttpClient Client;

            public JToken Post(string api, object body) { return FuelSite.Post(Client, "api/" + api, body); }
            /// <summary>
            /// Body shared by StartOrder and AbortTWINT for pump 1 of the site: the pump is given
            /// both as PumpNumber and PumpNo, the amount is 25 and the guid is sent as a string.
            /// </summary>
            public object Pump(Guid transaction) { return new { CardAcceptorId = Site.CardAcceptorId, WorkstationId = Site.WorkstationId, PumpNumber = 1, PumpNo = 1, Amount = 25, TransactionGuid = transaction.ToString() }; }
        }

        /// <summary>
        /// Sends the check-in notice for the site's terminal with Basic credentials of
        /// user:password in UTF-8, Base64 encoded; the code field is "QRP1" plus the site id, the
        /// same value GetStationDetails resolves to pump 1. It returns the raw response so callers
        /// can check its status code.
        /// </summary>
        private HttpResponseMessage CheckIn(FuelSite site, string user, string password, string pairing)
        {
            var client = _host.Client();
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password)));
            return client.PostAsync("api/v2/twint/terminals/" + site.CardAcceptorId + "/checkin", FuelSite.Json(new { pairingUuid = pairing, code = "QRP1" + site.Id, loyalty = new object[0] })).Result;
        }

        /// <summary>A customer checks in at the pump's QR code: TWINT notifies, the web shop opens with its session.</summary>
        private Shop CheckedIn()
        {
            // Each call makes a new station with pump 1 whose merchant id and station QR code
            // carry fresh random parts, so tests do not reuse them.
            var site = FuelSite.New(_host, extra: new JObject { ["MerchantID"] = "M" + Guid.NewGuid().ToString("N").Substring(0, 8), ["TwintStationQRCode"] = "QR" + Guid.NewGuid().ToString("N") }, pumps: new[] { 1 });
            var shop = new Shop { Site = site, Pairing = "pair-" + site.Id };
            // The check-in notice is checked against these credentials, so they are stored before
            // CheckIn; user and password are both derived from the site id.
            Assert.True((bool)FuelSite.Admin(_host, "api/SettingsForAdmin/UpdateTwintDetails", new { TWINTUsername = "twint" + site.Id, TWINTPassword = "pw" + site.Id })["Success"]);
            var url = (string)JObject.Parse(CheckIn(site, "twint" + site.Id, "pw" + site.Id, shop.Pairing).Content.ReadAsStringAsync().Result)["checkInUrl"];
            Assert.StartsWith("http://127.0.0.1:" + HostFixture.Settings["MPPA_HTTP_PORT"] + "/twint/", url);
            Assert.EndsWith("/QRP1" + site.Id, url);
            shop.Session = url.Split('/')[4];
            shop.Client = _host.Client(shop.Session);
            return shop;
        }

        private Guid Reserve(Shop shop)
        {
            // Reserves pump 1 through the web-shop session; the returned TransactionGuid keys
            // every later call and database lookup for this payment.
            var reserved = shop.Post("ReservePumpTWINT", new { PumpNumber = 1, WorkstationID = shop.Site.WorkstationId, CardAcceptorID = shop.Site.CardAcceptorId });
            Assert.Equal("success", (string)reserved["Status"]);
            return (Guid)reserved["TransactionGuid"];
        }

        /// <summary>The admin enrolls the station's cash register with TWINT.</summary>
        private void Enroll(Shop shop)
        {
            // The merchant id is read from the station row and sent with the site's terminal id to
            // the admin enrollment call.
            string merchant;
            using (var db = new MPPAEntities())
                merchant = db.Stations.Single(s => s.Guid == shop.Site.StationGuid).MerchantID;
            Assert.True((bool)FuelSite.Admin(_host, "api/TWINT/EnrollCashRegister", new { MerchantId = merchant, CardAcceptorId = shop.Site.CardAcceptorId })["Success"]);
        }

        /// <summary>The approved TWINT order starts; its receipt session is returned.</summary>
        private static string StartOrder(Shop shop, Guid transaction)
        {
            // The core server approves the transaction first: without approval StartOrder answers
            // Success false, as ReservedPumpIsPaidByTheStartedTwintOrder checks.
            FuelSite.Core("approve", "key=" + transaction);
            Assert.True((bool)shop.Post("StartOrder", shop.Pump(transaction))["Success"]);
            // A started order leaves a receipt session on the TWINTSessions row of the web-shop
            // session; Single throws if no such row exists or more than one does.
            using (var db = new MPPAEntities())
                return db.TWINTSessions.Single(s => s.WebShopSessionID == shop.Session).ReceiptSessionID;
        }

        [Fact]
        public void CheckInOpensAWebShopSessionThatThePageStores()
        {
            var shop = CheckedIn();
            // The check-in stored the pairing id from the notice on the session row it opened.
            using (var db = new MPPAEntities())
                Assert.Equal(shop.Pairing, db.TWINTSessions.Single(s => s.WebShopSessionID == shop.Session).PairingID);
            // Saving the session in the page context sets the ASP_COOKIE cookie to it; a random
            // session id that was never issued is answered with 401.
            var saved = _host.Client().PostAsync("api/SaveSessionToContext", FuelSite.Json(new { SessionId = shop.Session })).Result;
            Assert.Contains(saved.Headers.GetValues("Set-Cookie"), c => c.StartsWith("ASP_COOKIE=" + shop.Session));
            Assert.Equal(HttpStatusCode.Unauthorized, _host.Client().PostAsync("api/SaveSessionToContext", FuelSite.Json(new { SessionId = Guid.NewGuid().ToString() })).Result.StatusCode);
        }

        [Fact]
        public void QrCodeIdentifiesTheStationOrThePump()
        {
            var shop = CheckedIn();
            string stationCode;
            using (var db = new MPPAEntities())
                stationCode = db.Stations.Single(s => s.Guid == shop.Site.StationGuid).TwintStationQRCode;
            // The station's own QR code resolves to the site's terminal id, while "QRP1" plus the
            // site id resolves to pump 1 and the site's workstation.
            Assert.Equal(shop.Site.CardAcceptorId, (string)shop.Post("GetStationDetails", new { TwintQRCode = stationCode })["CardAcceptorID"]);
            var pump = shop.Post("GetStationDetails", new { TwintQRCode = "QRP1" + shop.Site.Id });
            Assert.Equal(1, (int)pump["PumpNumber"]);
            Assert.Equal(shop.Site.WorkstationId, (string)pump["WorkstationID"]);
        }

        [Fact]
        public void ReservedPumpIsPaidByTheStartedTwintOrder()
        {
            var shop = CheckedIn();
            var transaction = Reserve(shop);
            // The reservation carries the check-in's pairing id.
            using (var db = new MPPAEntities())
                Assert.Equal(shop.Pairing, db.Transactions.Single(t => t.Guid == transaction).TWINTPairingId);
            // A second reservation of the same pump while the first is open is refused with code
            // "391".
            Assert.Equal("391", (string)shop.Post("ReservePumpTWINT", new { PumpNumber = 1, WorkstationID = shop.Site.WorkstationId, CardAcceptorID = shop.Site.CardAcceptorId })["Code"]);
            // Enrolling an unknown terminal id fails; the real enrollment follows.
            Assert.False((bool)FuelSite.Admin(_host, "api/TWINT/EnrollCashRegister", new { MerchantId = "M", CardAcceptorId = "unknown-" + shop.Site.Id })["Success"]);
            Enroll(shop);
            // Enrolled but not yet approved by the core server, the order cannot start.
            Assert.False((bool)shop.Post("StartOrder", shop.Pump(transaction))["Success"]);
            Assert.NotNull(StartOrder(shop, transaction));
            // After the start both the transaction status and the start-order status read STARTED.
            var status = shop.Post("ActiveTransactionStatusTWINT", new { TransactionGuid = transaction.ToString() });
            Assert.Equal("STARTED", (string)status["Status"]);
            Assert.Equal("STARTED", (string)status["StartOrderStatus"]);
        }

        [Fact]
        public void AbortTwintEndsTheReservation()
        {
            var shop = CheckedIn();
            var transaction = Reserve(shop);
            // Aborting through the web shop answers success and marks the stored transaction
            // ABORTED.
            Assert.Equal("success", (string)shop.Post("AbortTWINT", shop.Pump(transaction))["Status"]);
            using (var db = new MPPAEntities())
                Assert.Equal("ABORTED", db.Transactions.Single(t => t.Guid == transaction).Status);
        }

        [Fact]
        public void ReceiptPageShowsTheDetailsAndThePdf()
        {
            var shop = CheckedIn();
            var transaction = Reserve(shop);
            Enroll(shop);
            var receiptSession = StartOrder(shop, transaction);
            // The core server reports a filled amount of 25, which the receipt details return
            // below.
            FuelSite.Core("amount", "key=" + transaction + "&amount=25");
            // The receipt session is saved through its own endpoint and also ends up in
            // ASP_COOKIE.
            var saved = _host.Client().PostAsync("api/SaveReceiptSessionToContext", FuelSite.Json(new { SessionId = receiptSession })).Result;
            Assert.Contains(saved.Headers.GetValues("Set-Cookie"), c => c.StartsWith("ASP_COOKIE=" + receiptSession));
            var receipt = _host.Client(receiptSession);
            // Details are read with the receipt session; the assert expects the station name "St
            // <site id>".
            var details = FuelSite.Post(receipt, "api/TransactionDetailsTWINT", new { TransactionGuid = transaction.ToString() });
            Assert.Equal("St " + shop.Site.Id, (string)details["StationName"]);
            Assert.Equal(25m, (decimal)details["Amount"]);
            var pdf = receipt.PostAsync("api/TransactionDetailsAsPDFTWINT", FuelSite.Json(new { TransactionGuid = transaction })).Result;
            Assert.Equal("application/pdf", pdf.Content.Headers.ContentType.MediaType);
            // A PDF file begins with the bytes "%PDF", so the first four bytes are decoded as
            // ASCII and compared.
            Assert.StartsWith("%PDF", Encoding.ASCII.GetString(pdf.Content.ReadAsByteArrayAsync().Result, 0, 4));
            // The web-shop session cannot read receipt details; that call is answered only with
            // the receipt session.
            Assert.Equal(HttpStatusCode.Unauthorized, shop.Client.PostAsync("api/TransactionDetailsTWINT", FuelSite.Json(new { TransactionGuid = transaction.ToString() })).Result.StatusCode);
        }

        [Fact]
        public void TwintQrCodesAreMailedAsExcel()
        {
            var shop = CheckedIn();
            var to = "qr" + shop.Site.Id + "@test.local";
            // The export is requested for the site's mandator and mailed to an address unique to
            // this site, so its mail can be told apart from other tests' mails.
            Assert.True((bool)FuelSite.Admin(_host, "api/TWINT/ExportTwintQRCode", new { MandatorId = shop.Site.MandatorGuid, Email = to })["Success"]);
            string mail = null;
            // Polls the sink's mail folder up to 60 times with 500 ms pauses, about 30 s, until
            // some .eml file contains a "To: " line with this address.
            for (var i = 0; i < 60 && mail == null; i++, Thread.Sleep(500))
                mail = Directory.GetFiles(Path.Combine(HostFixture.RunDir, "mail"), "*.eml").Select(File.ReadAllText).FirstOrDefault(m => m.Contains("To: " + to));
            // The export arrives as an attachment with a fixed .xls file name; if no mail came,
            // mail is null and this assert fails.
            Assert.Contains("filename=ExportedTwintStations.xls", mail);
        }

        [Fact]
        public void TwintCallsNeedTheirCredentialsOrSession()
        {
            var shop = CheckedIn();
            // A wrong password for the stored TWINT user makes the check-in notice fail with 401.
            Assert.Equal(HttpStatusCode.Unauthorized, CheckIn(shop.Site, "twint" + shop.Site.Id, "wrong", "p").StatusCode);
            var body = FuelSite.Json(new { TwintQRCode = "QRP1" + shop.Site.Id });
            // GetStationDetails without any session is refused.
            Assert.Equal(HttpStatusCode.Unauthorized, _host.Client().PostAsync("api/GetStationDetails", body).Result.StatusCode);
            using (var db = new MPPAEntities())
            {
                // Moving the web-shop expiry one minute into the past makes the otherwise valid
                // session refused too.
                db.TWINTSessions.Single(s => s.WebShopSessionID == shop.Session).ExpirationWebShopTime = DateTime.UtcNow.AddMinutes(-1);
                db.SaveChanges();
            }
            Assert.Equal(HttpStatusCode.Unauthorized, shop.Client.PostAsync("api/GetStationDetails", body).Result.StatusCode);
            // Enrollment is an admin call; a client without an admin login gets 401.
            Assert.Equal(HttpStatusCode.Unauthorized, _host.Client().PostAsync("api/TWINT/EnrollCashRegister", FuelSite.Json(new { MerchantId = "M", CardAcceptorId = shop.Site.CardAcceptorId })).Result.StatusCode);
        }
    }
}
