/*
 * Builds, once per test run, the users, mandator, station, terminal, pump and product the
 * transaction tests share, then checks the portal and app views of transactions written straight
 * into the database. TransactionJobData makes the users and the mandator through the program's own
 * endpoints while signed in, and adds the station rows with Entity Framework. Its Call and Json
 * helpers send every request the tests make. Each test adds a transaction or active-status row,
 * reads it back through the staff portal or the customer's app session and compares fields, or
 * deletes rows and checks the table.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using com.selvenex.services.mppa.datamodel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MPPA.Tests.Web
{
    /// <summary>
    /// What the transaction, report, notification and device tests share, made once per run through the program's
    /// endpoints: a global-admin staff user of the seed's mandator, a new mandator (its mails go to the SMTP sink) with
    /// one mobile customer. Its station, terminal, pump 3 selling product "01" (Diesel at 2) and the transactions are
    /// rows the MPPA core server writes; they are made here in the database as it would.
    /// </summary>
    internal class TransactionJobData
    {
        public const string Password = "Secret-123";
        static TransactionJobData _data;
        /// <summary>
        /// Eight hex digits from a new Guid (the "N" format has no hyphens) tag every user name,
        /// mandator, station and token, so each run's rows carry names of their own.
        /// </summary>
        public readonly string Id = Guid.NewGuid().ToString("N").Substring(0, 8);
        public readonly string Staff, Customer, CustomerId, StationName;
        public readonly Guid Mandator, Station, Terminal;

        /// <summary>
        /// Creates the one instance on the first call; later calls return it whatever host is
        /// passed.
        /// </summary>
        public static TransactionJobData Get(HostFixture host) { return _data ?? (_data = new TransactionJobData(host)); }

        TransactionJobData(HostFixture host)
        {
            var name = "T12-" + Id;
            StationName = "Station " + Id;
            using (var db = new MPPAEntities())
            {
                // The staff user is made by the seed admin's session (LogIn with no arguments) in
                // the mandator named "Admin", with the "Global Admin" role and no mobile access.
                // It then creates everything else.
                Staff = NewUser(host.Client(host.LogIn()), db, "staff", "Global Admin", db.Mandators.Single(m => m.Name == "Admin").Guid, false);
                var staff = StaffPortal(host);
                Json(staff, "POST", "odata/Mandators", new
                {
                    Name = name, ShortName = name, Street = "Street 1", City = "Zurich", ZipCode = "8000", NumberOfDecimals = "2", IsActive = true,
                    CountryGuid = db.Countries.First(c => c.Name == "Switzerland").Guid, Email = "m@example.com", ContactEmail = "m@example.com",
                    SmtpHost = "127.0.0.1", SmtpPort = int.Parse(HostFixture.Settings["MPPA_SMTP_PORT"]), SmtpSender = "mppa@127.0.0.1",
                    ChangePasswordEmailSubject = "Password", ChangePasswordEmailBody = "%p%", RegisterUserEmailSubject = "Welcome", RegisterUserEmailBody = "%u%",
                    RegistrationInProcessEmailSubject = "Registration", RegistrationInProcessEmailBody = "%n%", CardImportServerPath = System.IO.Path.GetTempPath()
                });
                // The response to the POST is not used, so the mandator's Guid is read back by its
                // run-unique name.
                Mandator = db.Mandators.Single(m => m.Name == name).Guid;
                // The customer belongs to the new mandator, has the "M-Commerce" role and has
                // mobile access, so it can sign in through the app.
                Customer = NewUser(staff, db, "customer", "M-Commerce", Mandator, true);
                CustomerId = db.AspNetUsers.Single(u => u.UserName == Customer).Id;

                var station = db.Stations.Add(new Station { Guid = Guid.NewGuid(), Name = StationName, MandatorGuid = Mandator, CardAcceptorID = "CA-" + Id, Protocol = "IFSF", IsActive = true });
                var terminal = db.Terminals.Add(new Terminal { Guid = Guid.NewGuid(), Station = station, WorkstationID = "WS1", IsLoggedIn = true });
                // Rows are saved in steps: station and terminal first, then pump and product, then
                // the link. Each row that is referred to only by a Guid is stored before the row
                // that names it.
                db.SaveChanges();
                var pump = db.Pumps.Add(new Pump { Guid = Guid.NewGuid(), PumpNumber = 3, TerminalGuid = terminal.Guid });
                var product = db.Products.Add(new Product { Guid = Guid.NewGuid(), ProductCode = "01", AdditionalProductInfo = "Diesel", UnitPrice = 2 });
                db.SaveChanges();
                // Ties product "01" to pump 3 of the terminal, matching the pump number and
                // product code that AddTransaction writes.
                db.ProductPumpLinks.Add(new ProductPumpLink { Guid = Guid.NewGuid(), ProductGuid = product.Guid, PumpGuid = pump.Guid });
                db.SaveChanges();
                Station = station.Guid;
                Terminal = terminal.Guid;
            }
        }

        string NewUser(HttpClient portal, MPPAEntities db, string kind, string role, Guid mandator, bool mobile)
        {
            var userName = kind + "-" + Id + "@example.com";
            var roleId = db.AspNetRoles.Single(r => r.Name == role).Id;
            // The user is created without a password. Its Id is then read back by user name and an
            // admin call sets Password, so every user made here signs in with the same password.
            Json(portal, "POST", "api/User/AddNewUserWithoutPassword", new { Email = userName, UserName = userName, FirstName = kind, LastName = Id, MandatorGuid = mandator, IsActive = true, RoleGuid = roleId, HasMobileAccess = mobile });
            var id = db.AspNetUsers.Single(u => u.UserName == userName).Id;
            Json(portal, "POST", "api/User/AdminEditPassword", new { UserGuid = id, Password, ConfirmPassword = Password });
            return userName;
        }

        /// <summary>A fuel transaction at the station's pump 3: 40 CHF of product "01" at 2.</summary>
        public Guid AddTransaction(string status, DateTime startUtc, string receipt = "RECEIPT", string userId = null)
        {
            using (var db = new MPPAEntities())
            {
                // An amount of 40 at unit price 2 is what gives the tests their quantity of 20 (40
                // / 2 = 20). The user defaults to the customer, and the payment token carries the
                // run's Id, which the portal detail returns as PAN.
                var t = db.Transactions.Add(new Transaction
                {
                    Guid = Guid.NewGuid(), TerminalGuid = Terminal, PumpNumber = 3, ProductCode = "01", ProductUnitPrice = 2, ProductUnitMeasure = "L", TotalAmount = 40,
                    Currency = "CHF", Status = status, StartDateTime = startUtc, EndDateTime = startUtc, UserId = userId ?? CustomerId, Receipt = receipt, PaymentToken = "token-" + Id
                });
                db.SaveChanges();
                return t.Guid;
            }
        }

        public HttpClient StaffPortal(HostFixture host) { return host.Client(host.LogIn(Staff, Password)); }
        public HttpClient CustomerApp(HostFixture host) { return App(host, Customer); }

        /// <summary>Signs in as the app does, naming its device, so that a new sign-in replaces the user's mobile session.</summary>
        public HttpClient App(HostFixture host, string user)
        {
            // ComesFromWebsite false makes this an app sign-in. The IMEI is fixed per user, so
            // every sign-in for the same user names the same device.
            var response = Call(host.Client(), "POST", "api/controllers/v2/account/LogIn", new { Username = user, Password, ComesFromWebsite = false, DeviceIMEI = "imei-" + user });
            // The session is the ASP_COOKIE value taken from Set-Cookie and cut at the first ';'.
            // For example, "ASP_COOKIE=abc; path=/" gives "abc". If no such cookie is set, First
            // throws.
            return host.Client(response.Headers.GetValues("Set-Cookie").First(c => c.StartsWith("ASP_COOKIE=")).Substring("ASP_COOKIE=".Length).Split(';')[0]);
        }

        public static HttpResponseMessage Call(HttpClient client, string method, string path, object body = null)
        {
            var request = new HttpRequestMessage(new HttpMethod(method), path);
            // With no body the request carries no content; otherwise the object is sent as UTF-8
            // JSON.
            if (body != null) request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            // Result blocks until the response arrives. A failing status code is returned to the
            // caller, not thrown.
            return client.SendAsync(request).Result;
        }

        public static JToken Json(HttpClient client, string method, string path, object body = null)
        {
            var response = Call(client, method, path, body);
            var text = response.Content.ReadAsStringAsync().Result;
            // A failing status fails the test at once, with the method, path, code and response
            // body in the message.
            Assert.True(response.IsSuccessStatusCode, method + " " + path + ": " + (int)response.StatusCode + " " + text);
            return JToken.Parse(text);
        }
    }

    [Collection("Web")]
    public class TransactionTests
    {
        private readonly HostFixture _host;
        private readonly TransactionJobData _data;

        public TransactionTests(HostFixture host) { _host = host; _data = TransactionJobData.Get(host); }

        [Fact]
        public void PortalTransactionDetailShowsProductQuantityAndPayment()
        {
            var guid = _data.AddTransaction("SUCCEEDED", DateTime.UtcNow);
            var detail = TransactionJobData.Json(_data.StaffPortal(_host), "POST", "api/Transaction/GetTransactions", new { Guid = guid.ToString(), TransactionType = "Transaction" });
            Assert.Equal("Diesel", (string)detail["Article"]);
            // Quantity 20 is the amount 40 divided by the unit price 2. The amount comes back as
            // text with four decimals followed by the currency.
            Assert.Equal(20m, (decimal)detail["Quantity"]);
            Assert.Equal("40.0000 CHF", (string)detail["TotalAmount"]);
            Assert.Equal("token-" + _data.Id, (string)detail["PAN"]);
        }

        [Fact]
        public void MobileAppReadsOneTransaction()
        {
            var guid = _data.AddTransaction("SUCCEEDED", DateTime.UtcNow);
            var data = TransactionJobData.Json(_data.CustomerApp(_host), "GET", "api/Transaction/GetTransactionData?transactionGUID=" + guid);
            Assert.Equal("Diesel", (string)data["AdditionalProductText"]);
            Assert.Equal(20m, (decimal)data["Quantity"]);
            Assert.Equal(3, (int)data["PumpNumber"]);
        }

        [Fact]
        public void ErroneousActiveTransactionsAreDeletedOneOrSeveral()
        {
            // Only the first Guid also has a Transaction row; the other two exist only as
            // active-status rows.
            var guids = new[] { _data.AddTransaction("RESERVED", DateTime.UtcNow), Guid.NewGuid(), Guid.NewGuid() };
            using (var db = new MPPAEntities())
            {
                foreach (var g in guids)
                    db.TransactionActiveStatus.Add(new TransactionActiveStatu { Guid = g, CardAcceptorID = "CA-" + _data.Id, WorkstationID = "WS1", PumpNumber = 3, Odometer = "1234", Status = "RESERVED", ReservePumpRequestTime = DateTime.UtcNow });
                db.SaveChanges();
            }
            var portal = _data.StaffPortal(_host);
            Assert.Equal("1234", (string)TransactionJobData.Json(portal, "POST", "api/Transaction/GetTransactions", new { Guid = guids[0].ToString(), TransactionType = "ActiveTransactionStatus" })["Odometer"]);

            // One row is removed by DeleteTransaction, and the other two by a single
            // DeleteSelectedTransactions call that takes a list of ModelGuid objects. Both calls
            // must report Success.
            Assert.True((bool)TransactionJobData.Json(portal, "POST", "api/Transaction/DeleteTransaction", new { Guid = guids[0].ToString() })["Success"]);
            Assert.True((bool)TransactionJobData.Json(portal, "POST", "api/Transaction/DeleteSelectedTransactions", guids.Skip(1).Select(g => new { ModelGuid = g }))["Success"]);
            // None of the three Guids may remain in the active-status table.
            using (var db = new MPPAEntities())
                Assert.False(db.TransactionActiveStatus.Any(a => guids.Contains(a.Guid)));
        }

        [Fact]
        public void PortalShowsReceiptText()
        {
            // The receipt text carries the run's Id, so the value read back can only come from
            // this transaction.
            var guid = _data.AddTransaction("SUCCEEDED", DateTime.UtcNow, "Receipt " + _data.Id);
            var receipt = TransactionJobData.Json(_data.StaffPortal(_host), "POST", "api/Transaction/GetReceiptForWeb", new { ModelGuid = guid });
            Assert.Equal("Receipt " + _data.Id, (string)receipt["Receipt"]);
            Assert.Equal("SUCCEEDED", (string)receipt["Status"]);
        }
    }
}
