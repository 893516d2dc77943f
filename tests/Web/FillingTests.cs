/*
 * Exercises the filling API from reservation to receipt, for pumps, indoor purchases and Veltatro
 * sessions. FuelSite creates a station through the admin OData endpoint, then adds a product and
 * pumps directly in the database. Driver registers and signs in a phone user and gives it an
 * active card. The server waits for payment approval or a filled amount, which the tests trigger
 * by posting to the core server's control endpoint, keyed by user id, match code or transaction
 * Guid. Results are read both from API answers and from the TransactionActiveStatus and
 * Transactions tables.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using com.selvenex.services.mppa.datamodel;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MPPA.Tests.Web
{
    /// <summary>A fuel station of mandator "Admin" added through odata/StationsConfiguration (one terminal), with the pumps
    /// its station system reports (written to the database, each selling Bleifrei 95 at 2.00 a litre), and the calls to the MPPA core server stand-in's control.</summary>
    internal class FuelSite
    {
        /// <summary>
        /// Id is ten hex characters of a new Guid, and the other names are built from it, so every
        /// site is unique.
        /// </summary>
        public string Id, CardAcceptorId, WorkstationId;
        public Guid StationGuid, MandatorGuid, TerminalGuid;

        /// <summary>
        /// Order matters: the station must exist through the admin call before its terminal can be
        /// read back, and the pumps hang on that terminal. With no pump numbers, no pump row is
        /// written.
        /// </summary>
        internal static FuelSite New(HostFixture host, string protocol = "IFSF", JObject extra = null, bool loggedIn = false, params int[] pumps)
        {
            var id = Guid.NewGuid().ToString("N").Substring(0, 10);
            // Veltatro sites use the card acceptor id as workstation id too, while others get WS
            // plus Id. For example, Id 0a1b2c3d4e gives CA0a1b2c3d4e and either CA0a1b2c3d4e or
            // WS0a1b2c3d4e.
            var s = new FuelSite { Id = id, CardAcceptorId = "CA" + id, WorkstationId = protocol == "VELTATRO" ? "CA" + id : "WS" + id };
            using (var db = new MPPAEntities())
                s.MandatorGuid = db.Mandators.Single(m => m.ShortName == "Admin").Guid;
            var body = new JObject { ["Name"] = "St " + id, ["MandatorGuid"] = s.MandatorGuid, ["CardAcceptorID"] = s.CardAcceptorId, ["Protocol"] = protocol,
                ["IsActive"] = true, ["Street1"] = "Weg 1", ["PostCode"] = "8000", ["Town"] = "Zuerich", ["Terminals"] = new JArray(new JObject { ["WorkstationID"] = s.WorkstationId }) };
            // Merge adds or overrides fields of the station body, such as the AuthToken the
            // Veltatro test passes.
            if (extra != null) body.Merge(extra);
            Assert.True((bool)Admin(host, "odata/StationsConfiguration", body)["Success"]);
            using (var db = new MPPAEntities())
            {
                // The CardAcceptorID is unique per site, so Single finds the one terminal created
                // by the admin call; IsLoggedIn is then set from loggedIn.
                var terminal = db.Terminals.Single(t => t.Station.CardAcceptorID == s.CardAcceptorId);
                terminal.IsLoggedIn = loggedIn;
                // .Value throws if the terminal has no station.
                s.StationGuid = terminal.StationGuid.Value;
                s.TerminalGuid = terminal.Guid;
                // Each site adds its own product row. At a unit price of 2.00, the filling of
                // amount 20 in FillingStatusFollowsTheFilling is expected to come out as quantity
                // 10.
                var product = db.Products.Add(new Product { Guid = Guid.NewGuid(), ProductCode = "95", AdditionalProductInfo = "Bleifrei 95", UnitPrice = 2.00m, UnitMeasure = "L" });
                foreach (var n in pumps)
                {
                    // PumpIdentifier is P plus the number, so pump 1 is P1, which the sign-in
                    // answer later reports. The QR code appends the site Id to keep it unique.
                    var pump = db.Pumps.Add(new Pump { Guid = Guid.NewGuid(), PumpNumber = n, PumpIdentifier = "P" + n, TerminalGuid = terminal.Guid, TwintPumpQRCode = "QRP" + n + id });
                    db.ProductPumpLinks.Add(new ProductPumpLink { Guid = Guid.NewGuid(), ProductGuid = product.Guid, PumpGuid = pump.Guid, Sequence = 1 });
                }
                db.SaveChanges();
            }
            return s;
        }

        internal static StringContent Json(object body) { return new StringContent(JToken.FromObject(body).ToString(), Encoding.UTF8, "application/json"); }

        internal static JToken Post(HttpClient client, string path, object body)
        {
            return JToken.Parse(client.PostAsync(path, Json(body)).Result.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// GET counterpart of Post; GetStringAsync throws on a non-success status instead of
        /// returning the body.
        /// </summary>
        internal static JToken Get(HttpClient client, string path) { return JToken.Parse(client.GetStringAsync(path).Result); }

        /// <summary>A call of the global admin (GET when body is null). Signed in again when refused: tests of other suites
        /// running at the same time sign the same admin in, which ends the admin's earlier web session.</summary>
        internal static JToken Admin(HostFixture host, string path, object body = null)
        {
            // At most ten attempts, i from 0 to 9, each with a fresh sign-in and a new client.
            for (var i = 0; ; i++)
            {
                var client = host.Client(host.LogIn());
                var response = body == null ? client.GetAsync(path).Result : client.PostAsync(path, Json(body)).Result;
                // Any answer other than 401 returns at once, and the tenth answer is parsed even
                // when refused.
                if (response.StatusCode != HttpStatusCode.Unauthorized || i == 9)
                    return JToken.Parse(response.Content.ReadAsStringAsync().Result);
            }
        }

        /// <summary>POST /control/approve or /control/amount of the core server stand-in (the payment host's or the station's side).</summary>
        internal static string Core(string action, string query)
        {
            // Posts an empty body to /control/{action}?{query} on the local machine at port
            // MPPA_CORE_PORT and returns the answer text without checking its status.
            using (var client = new HttpClient())
                return client.PostAsync("http://127.0.0.1:" + HostFixture.Settings["MPPA_CORE_PORT"] + "/control/" + action + "?" + query, new StringContent("")).Result.Content.ReadAsStringAsync().Result;
        }

        internal static TransactionActiveStatu Active(Func<TransactionActiveStatu, bool> which)
        {
            // A new context with AsNoTracking gives the rows as currently stored. All rows are
            // loaded and the predicate runs in memory; LastOrDefault takes the last match in
            // result order, or null when none matches.
            using (var db = new MPPAEntities())
                return db.TransactionActiveStatus.AsNoTracking().ToList().LastOrDefault(which);
        }
    }

    /// <summary>A phone user (registered through the API, signed in on the phone) with an active card, as the card import links it.</summary>
    internal class Driver
    {
        public string UserName, UserId, Cookie;
        public Guid CardGuid;
        public HttpClient Client;

        internal static Driver New(HostFixture host, string vin = null)
        {
            // The name is fill plus 32 hex characters, and the PAN below takes twelve of them.
            var d = new Driver { UserName = "fill" + Guid.NewGuid().ToString("N") + "@test.local" };
            Assert.Equal("REGISTRATION_SUCCESS", (string)FuelSite.Post(host.Client(), "api/User/RegisterCustomerWithPasswordByEmail",
                new { Email = d.UserName, Password = "Fill-Pass-123", ConfirmPassword = "Fill-Pass-123", MandatorShortName = "Admin", IsPSP = true })["Message"]);
            var login = host.Client().PostAsync("api/controllers/v2/account/LogIn", FuelSite.Json(new { Username = d.UserName, Password = "Fill-Pass-123", ComesFromWebsite = false, IsPSP = true })).Result;
            // Same cookie cut as the registration login: Substring(11) skips ASP_COOKIE= and the
            // split drops the attributes.
            d.Cookie = login.Headers.GetValues("Set-Cookie").First(c => c.StartsWith("ASP_COOKIE=")).Substring(11).Split(';')[0];
            // One client bound to the session cookie serves all of this driver's calls.
            d.Client = host.Client(d.Cookie);
            using (var db = new MPPAEntities())
            {
                var user = db.AspNetUsers.Single(u => u.UserName == d.UserName);
                d.UserId = user.Id;
                // Substring(4, 12) skips fill and takes the first twelve hex characters, so the
                // PAN is sixteen characters starting with 7000.
                var card = new Card { Guid = Guid.NewGuid(), IsActive = true, MandatorGuid = user.MandatorGuid, PAN = "7000" + d.UserName.Substring(4, 12) };
                if (vin != null)
                {
                    db.VINs.Add(new VIN { Guid = Guid.NewGuid(), VinNumber = vin });
                    // Local holds only the VIN added in this fresh context, so Single picks it and
                    // the card points at it.
                    card.VINGuid = db.VINs.Local.Single().Guid;
                }
                db.Cards.Add(card);
                db.AspNetUsers_Cards.Add(new AspNetUsers_Cards { Guid = Guid.NewGuid(), UserId = user.Id, CardGuid = card.Guid, IsDefault = true });
                db.SaveChanges();
                d.CardGuid = card.Guid;
            }
            return d;
        }

        internal JToken Post(string path, object body) { return FuelSite.Post(Client, path, body); }

        internal JToken Reserve(FuelSite site, int pump, string workstation = null)
        {
            // PreAuthAmount is always 50, and the workstation defaults to the site's own.
            return Post("api/Filling/ReservePump", new { CardAcceptorID = site.CardAcceptorId, WorkstationID = workstation ?? site.WorkstationId, PumpNumber = pump, PreAuthAmount = "50" });
        }

        /// <summary>Reserves, has the payment approved and authorizes: the pump is released (STARTED).</summary>
        internal Guid Start(FuelSite site, int pump)
        {
            Assert.Equal("Success", (string)Reserve(site, pump)["Status"]);
            // Approval is keyed by the user id; without it, AuthorizeCard answers 1005, as
            // AuthorizeCardReleasesThePumpOnlyWhenThePaymentIsApproved shows.
            FuelSite.Core("approve", "key=" + UserId);
            // The request names no site or pump, so it acts on the reservation just made with this
            // driver's session.
            var authorized = Post("api/Filling/AuthorizeCard", new { PIN = "", Mileage = -1 });
            Assert.Equal("Success", (string)authorized["Status"]);
            return (Guid)authorized["TransactionGuid"];
        }
    }

    [Collection("Web")]
    public class FillingTests
    {
        private readonly HostFixture _host;

        public FillingTests(HostFixture host) { _host = host; }

        [Fact]
        public void ReservePumpKeepsThePumpForOneDriver()
        {
            // Pump 1 is written to the database so that a later sign-in can report it.
            var site = FuelSite.New(_host, "IFSF", null, false, 1);
            var d = Driver.New(_host);
            var reserved = d.Reserve(site, 1);
            Assert.Equal("Success", (string)reserved["Status"]);
            Assert.True((bool)reserved["IgnorePin"]);
            Assert.Equal("PUMP_RESERVED", FuelSite.Active(t => t.UserId == d.UserId).Status);
            // Signing in again returns the pump this user holds, identified as P1.
            var login = FuelSite.Post(_host.Client(), "api/controllers/v2/account/LogIn", new { Username = d.UserName, Password = "Fill-Pass-123", ComesFromWebsite = false, IsPSP = true });
            Assert.Equal("P1", (string)login["pump"]["PumpIdentifier"]);
            // A second driver at the same pump is refused with Code 1003.
            var other = Driver.New(_host).Reserve(site, 1);
            Assert.Equal("Failed", (string)other["Status"]);
            Assert.Equal("1003", (string)other["Code"]);
        }

        [Fact]
        public void ReservePumpWithCarEWalletCardReservesAtThePPoi()
        {
            var site = FuelSite.New(_host);
            var vin = "VIN" + site.Id;
            var d = Driver.New(_host, vin);
            // Called with the card acceptor id twice and the VIN before the reservation names
            // provider prov- plus that id and the same point.
            CarEWalletTests.GivePpoi(site.CardAcceptorId, site.CardAcceptorId, vin);
            var reserved = d.Post("api/Filling/ReservePump", new { CardAcceptorID = site.CardAcceptorId, WorkstationID = site.WorkstationId, PumpNumber = 2, CeWProviderId = "prov-" + site.CardAcceptorId, CeWpPOIID = site.CardAcceptorId });
            Assert.Equal("Success", (string)reserved["Status"]);
            var active = FuelSite.Active(t => t.UserId == d.UserId);
            // The active row must record the site and pump 2 taken from the reservation body.
            Assert.Equal(site.CardAcceptorId, active.CardAcceptorID);
            Assert.Equal(2, active.PumpNumber);
            // The abort stops the Car eWallet transaction that the reservation started.
            Assert.Equal("Success", (string)FuelSite.Get(d.Client, "api/Filling/AbortTransaction")["Status"]);
            // The Car eWallet transaction id stored on the active row must report stopped after
            // the abort.
            var cew = FuelSite.Get(d.Client, "api/CarEWallet/CarEWalletGetTransactionDetails?service_type=fuelling&business_transaction_id=" + active.CeWTransactionID);
            Assert.Equal("stopped", (string)cew["status"]);
        }

        [Fact]
        public void AuthorizeCardReleasesThePumpOnlyWhenThePaymentIsApproved()
        {
            var site = FuelSite.New(_host);
            var d = Driver.New(_host);
            d.Reserve(site, 1);
            // Without approval AuthorizeCard answers 1005 and the reservation stays PUMP_RESERVED;
            // after approval the same call succeeds and the row turns STARTED.
            var declined = d.Post("api/Filling/AuthorizeCard", new { PIN = "1234", Mileage = -1 });
            Assert.Equal("1005", (string)declined["Code"]);
            Assert.Equal("PUMP_RESERVED", FuelSite.Active(t => t.UserId == d.UserId).Status);
            FuelSite.Core("approve", "key=" + d.UserId);
            var authorized = d.Post("api/Filling/AuthorizeCard", new { PIN = "1234", Mileage = -1 });
            Assert.Equal("Success", (string)authorized["Status"]);
            Assert.Equal("STARTED", FuelSite.Active(t => t.TransactionGuid == (Guid)authorized["TransactionGuid"]).Status);
        }

        [Fact]
        public void AuthorizeMileageCardReleasesTheReservedPump()
        {
            var site = FuelSite.New(_host);
            var d = Driver.New(_host);
            d.Reserve(site, 3);
            FuelSite.Core("approve", "key=" + d.UserId);
            // AuthorizeMileageCard is a GET with no body, and it must release the reserved pump 3
            // once the payment is approved.
            var authorized = FuelSite.Get(d.Client, "api/Filling/AuthorizeMileageCard");
            Assert.Equal("Success", (string)authorized["Status"]);
            Assert.Equal("STARTED", FuelSite.Active(t => t.UserId == d.UserId).Status);
        }

        [Fact]
        public void IndoorPurchaseIsPaidByMatchCode()
        {
            var site = FuelSite.New(_host);
            var d = Driver.New(_host);
            // An unknown card acceptor id answers Code 1008.
            Assert.Equal("1008", (string)d.Post("api/Filling/ReserveIndoor", new { CardAcceptorID = "unknown-" + site.Id, StationGuid = site.StationGuid })["Code"]);
            var reserved = d.Post("api/Filling/ReserveIndoor", new { CardAcceptorID = site.CardAcceptorId, StationGuid = site.StationGuid });
            var code = (string)reserved["TransactionMatchCode"];
            Assert.Equal("INDOOR_RESERVED", (string)d.Post("api/Filling/IndoorStatus", new { TransactionMatchCode = code })["Status"]);
            // An amount of 12.30 posted for the match code moves the status to
            // WAITING_FOR_MOBILEAUTH_RESPONSE; approval plus AuthorizeIndoor then leads to
            // RECEIPT_RECEIVED.
            FuelSite.Core("amount", "key=" + code + "&amount=12.30");
            Assert.Equal("WAITING_FOR_MOBILEAUTH_RESPONSE", (string)d.Post("api/Filling/IndoorStatus", new { TransactionMatchCode = code })["Status"]);
            FuelSite.Core("approve", "key=" + code);
            Assert.Equal("Success", (string)d.Post("api/Filling/AuthorizeIndoor", new { PIN = "", Mileage = -1 })["Status"]);
            Assert.Equal("RECEIPT_RECEIVED", (string)d.Post("api/Filling/IndoorStatus", new { TransactionMatchCode = code })["Status"]);
        }

        [Fact]
        public void FillingStatusFollowsTheFilling()
        {
            var site = FuelSite.New(_host, "IFSF", null, false, 1);
            var d = Driver.New(_host);
            var transaction = d.Start(site, 1);
            Assert.Equal("STARTED", (string)d.Post("api/Filling/FillingStatus", new { ModelGuid = transaction })["Status"]);
            // Appending lang=en to the cookie must not change the status.
            Assert.Equal("STARTED", (string)FuelSite.Post(_host.Client(d.Cookie + "; lang=en"), "api/Filling/FillingStatus", new { ModelGuid = transaction })["Status"]);
            // Amount 20 at 2.00 gives 10 litres; the admin's transaction view must show the
            // article, quantity 10 and 20.0000 CHF.
            FuelSite.Core("amount", "key=" + transaction + "&amount=20");
            Assert.Equal("RECEIPT_RECEIVED", (string)d.Post("api/Filling/FillingStatus", new { ModelGuid = transaction })["Status"]);
            var detail = FuelSite.Admin(_host, "api/Transaction/GetTransactions", new { Guid = transaction.ToString(), TransactionType = "Transaction" });
            Assert.Equal("Bleifrei 95", (string)detail["Article"]);
            Assert.Equal(10m, (decimal)detail["Quantity"]);
            Assert.Equal("20.0000 CHF", (string)detail["TotalAmount"]);
        }

        [Fact]
        public void AbortTransactionAbortsTheReservation()
        {
            var site = FuelSite.New(_host);
            var d = Driver.New(_host);
            d.Reserve(site, 1);
            // The transaction Guid is read from the active row before the abort removes the
            // reservation.
            var transaction = FuelSite.Active(t => t.UserId == d.UserId).TransactionGuid;
            Assert.Equal("Success", (string)FuelSite.Get(d.Client, "api/Filling/AbortTransaction")["Status"]);
            using (var db = new MPPAEntities())
                Assert.Equal("ABORTED", db.Transactions.Single(t => t.Guid == transaction).Status);
            // After the abort, another driver can reserve the same pump.
            Assert.Equal("Success", (string)Driver.New(_host).Reserve(site, 1)["Status"]);
        }

        [Fact]
        public void VeltatroSessionIsPaidAtThePumpChosenLater()
        {
            // The AuthToken is merged into the station body, and no active row exists for the site
            // yet.
            var site = FuelSite.New(_host, "VELTATRO", new JObject { ["AuthToken"] = "token-v" });
            Assert.Null(FuelSite.Active(t => t.CardAcceptorID == site.CardAcceptorId));
            var d = Driver.New(_host);
            // A wrong token must not start a session.
            Assert.NotEqual("Success", (string)d.Post("api/Filling/StartVeltatroSession", new { TSNumber = site.CardAcceptorId, AuthToken = "wrong" })["Status"]);
            Assert.Equal("Success", (string)d.Post("api/Filling/StartVeltatroSession", new { TSNumber = site.CardAcceptorId, AuthToken = "token-v" })["Status"]);
            FuelSite.Core("approve", "key=" + d.UserId);
            // The pump, 4, is chosen only when paying, after the session was started and approved.
            Assert.Equal("Success", (string)d.Post("api/Filling/SendVeltatroPayment", new { TSNumber = site.CardAcceptorId, PumpNo = 4 })["Status"]);
            var active = FuelSite.Active(t => t.UserId == d.UserId);
            Assert.Equal("STARTED", active.Status);
            Assert.Equal(4, active.PumpNumber);
            // A new reservation at pump 5 succeeds, but AuthorizeCard with an empty body then
            // answers Code 1046.
            Assert.Equal("Success", (string)d.Reserve(site, 5)["Status"]);
            var unpaid = JToken.Parse(d.Client.PostAsync("api/Filling/AuthorizeCard", new StringContent("", Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result);
            Assert.Equal("1046", (string)unpaid["Code"]);
        }

        [Fact]
        public void ReceiptsOfAFinishedFillingAreListed()
        {
            var site = FuelSite.New(_host);
            var d = Driver.New(_host);
            var transaction = d.Start(site, 2);
            // After filling 42.50, the receipt must carry the line Betrag 42.50, GetReceipt with
            // Guid.Empty must return this transaction first, and the latest-receipts list must
            // hold exactly this one.
            FuelSite.Core("amount", "key=" + transaction + "&amount=42.50");
            Assert.Contains(d.Post("api/Filling/GetReceipt", new { ModelGuid = transaction }), l => (string)l["TextLine"] == "Betrag 42.50");
            Assert.Equal(transaction, (Guid)d.Post("api/Filling/GetReceipt", new { ModelGuid = Guid.Empty })[0]["TransactionGuid"]);
            var lists = d.Post("api/Filling/GetLatestReceiptsAndUpdates", new { StartDate = "1600000000000", TransactionGuidList = new[] { new { TransactionGuid = transaction } } });
            Assert.Equal(transaction, (Guid)lists["LatestReceipts"].Single()["TransactionGuid"]);

            // The admin's web receipt names the pump as Zapfsäule 2.
            var web = FuelSite.Admin(_host, "api/Filling/GetWebReceipt", new { ModelGuid = transaction });
            Assert.Contains(web, l => (string)l["TextLine"] == "Zapfsäule 2");
        }

        [Fact]
        public void ConnectionTestToHostIsForGlobalAdmins()
        {
            var name = "Host " + Guid.NewGuid().ToString("N");
            Assert.True((bool)FuelSite.Admin(_host, "odata/Hosts", new { Name = name, IP = "127.0.0.1", Port = int.Parse(HostFixture.Settings["MPPA_HTTP_PORT"]), ConnectionTimeOut = 5, TerminalID = "T1", MerchantID = "M1", RequestResponseTimeOut = 5 })["Success"]);
            Guid host;
            using (var db = new MPPAEntities())
                host = db.Hosts.Single(h => h.Name == name).Guid;
            var test = new { HostGuid = host, Track = "", Amount = "1" };
            var answer = FuelSite.Admin(_host, "api/Filling/ConnectionTestToHost", test);
            Assert.True((bool)answer["Success"]);
            Assert.Equal("Connected to " + name, (string)answer["Message"]);
            // A phone user gets 403 for the same call.
            Assert.Equal(HttpStatusCode.Forbidden, Driver.New(_host).Client.PostAsync("api/Filling/ConnectionTestToHost", FuelSite.Json(test)).Result.StatusCode);
        }

        [Fact]
        public void FillingNeedsTheDriversUnexpiredMobileSession()
        {
            var site = FuelSite.New(_host);
            var d = Driver.New(_host);
            var body = FuelSite.Json(new { CardAcceptorID = site.CardAcceptorId, WorkstationID = site.WorkstationId, PumpNumber = 1 });
            // No cookie, the admin's web session and an expired driver session are all refused
            // with 401.
            Assert.Equal(HttpStatusCode.Unauthorized, _host.Client().PostAsync("api/Filling/ReservePump", body).Result.StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, _host.Client(_host.LogIn()).PostAsync("api/Filling/ReservePump", body).Result.StatusCode);
            using (var db = new MPPAEntities())
            {
                // Setting ExpirationTime a minute back expires the driver's session; Single
                // expects one session row per token.
                db.Sessions.Single(s => s.Token == d.Cookie).ExpirationTime = DateTime.Now.AddMinutes(-1);
                db.SaveChanges();
            }
            Assert.Equal(HttpStatusCode.Unauthorized, d.Client.PostAsync("api/Filling/ReservePump", body).Result.StatusCode);
        }
    }
}
