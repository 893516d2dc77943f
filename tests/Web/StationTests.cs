/*
 * Integration tests that drive the running web host over HTTP for stations, terminals, pumps,
 * products, prices, charging points, CSV imports and JSON exports, and check the results both in
 * the JSON replies and directly in the database through MPPAEntities. NewUser registers a fresh
 * e-mail user, optionally gives it a role in the database, and logs it in twice, once as the
 * website and once as a device, keeping both cookie values in a Site. NewSite builds on that: it
 * creates a station through odata/StationsConfiguration, then writes the station's logged-in
 * terminal, pump 1 and one product at 1.80 straight into the database. Each test starts from
 * NewSite or NewUser and finds its own rows by the random values stored in the Site. Send and
 * Status are blocking helpers that post anonymous objects as JSON, and Mine picks out the one list
 * entry belonging to the site.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using com.selvenex.services.mppa.datamodel;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MPPA.Tests.Web
{
    /// <summary>Stations, terminals, pumps, products and prices (issue 9). Each test signs in its own global-admin user
    /// (a registered PSP customer given the seed's Global Admin role) and makes its station through odata/StationsConfiguration;
    /// what only the core server writes (a terminal's log-in, its pumps and products) is written to the database.</summary>
    [Collection("Web")]
    public class StationTests
    {
        /// <summary>
        /// Fixture shared by the "Web" collection; xUnit runs the tests of one collection one after
        /// another, not in parallel.
        /// </summary>
        private readonly HostFixture _host;

        public StationTests(HostFixture host) { _host = host; }

        /// <summary>
        /// Holds everything one test creates. User is the e-mail sign-in name and UserId the user's
        /// Id. Web and Mobile hold the ASP_COOKIE values from the website and device log-ins. Ca is
        /// the value sent as CardAcceptorID, Product the product code and Text its
        /// AdditionalProductInfo. NewUser fills Mandator and NewSite fills the other Guids.
        /// </summary>
        internal class Site
        {
            public string User, UserId, Web, Mobile, Ca, Product, Text;
            public Guid Mandator, Station, Terminal, Pump;
        }

        /// <summary>
        /// Posts by default, blocks on the reply and parses it. A null body sends no content, and
        /// an empty reply returns null rather than letting JToken.Parse throw. The status code is
        /// not checked, so a failed call only shows up later as a missing or wrong property.
        /// </summary>
        internal static JToken Send(HttpClient client, string path, object body, HttpMethod method = null)
        {
            var request = new HttpRequestMessage(method ?? HttpMethod.Post, path) { Content = body == null ? null : new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json") };
            var text = client.SendAsync(request).Result.Content.ReadAsStringAsync().Result;
            return text.Length == 0 ? null : JToken.Parse(text);
        }

        /// <summary>
        /// Returns only the status code: a GET when body is null, otherwise a POST of body as JSON.
        /// The reply body is left unread. The permission test compares the result against Forbidden
        /// or OK.
        /// </summary>
        internal static HttpStatusCode Status(HttpClient client, string path, object body = null)
        {
            return body == null ? client.GetAsync(path).Result.StatusCode : client.PostAsync(path, new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json")).Result.StatusCode;
        }

        /// <summary>A registered PSP user of the seed's mandator; with a role name, that role is given to it.</summary>
        internal static Site NewUser(HostFixture host, string role = "Global Admin")
        {
            // The "N" form of a new GUID makes the e-mail unique on every call, so the Single
            // lookup by UserName below finds exactly this user.
            var s = new Site { User = "st" + Guid.NewGuid().ToString("N") + "@test.local" };
            // The registration reply is ignored; if registration failed, the Single lookup that
            // follows throws instead.
            Send(host.Client(), "api/User/RegisterCustomerWithPasswordByEmail", new { Email = s.User, Password = "St-Pass-123", ConfirmPassword = "St-Pass-123", MandatorShortName = "Admin", IsPSP = true });
            using (var db = new MPPAEntities())
            {
                var user = db.AspNetUsers.Single(u => u.UserName == s.User);
                // With role null no role is added, which gives the plain customer used by the
                // permission test. A non-null name must match exactly one role, or Single throws.
                if (role != null) user.AspNetRoles.Add(db.AspNetRoles.Single(r => r.Name == role));
                db.SaveChanges();
                s.UserId = user.Id;
                // The mandator comes from the registration under short name "Admin"; every station
                // that NewSite makes for this user is posted with it.
                s.Mandator = user.MandatorGuid;
            }
            // Two separate sessions: the website cookie is used for portal and OData calls, the
            // device cookie for the mobile and v2 station calls.
            s.Web = LogIn(host, s.User, true);
            s.Mobile = LogIn(host, s.User, false);
            return s;
        }

        static string LogIn(HostFixture host, string user, bool website)
        {
            // A DeviceIMEI is sent only for the device log-in; deriving it from the unique user
            // name keeps it unique as well.
            var body = new { Username = user, Password = "St-Pass-123", ComesFromWebsite = website, IsPSP = true, DeviceIMEI = website ? null : "imei-" + user };
            var response = host.Client().PostAsync("api/controllers/v2/account/LogIn", new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json")).Result;
            // Takes the first Set-Cookie value starting with "ASP_COOKIE=", drops those 11
            // characters and cuts at the first semicolon. For example, "ASP_COOKIE=abc123; path=/;
            // HttpOnly" yields "abc123". GetValues throws when the reply has no Set-Cookie header,
            // so a failed log-in stops the test here.
            return response.Headers.GetValues("Set-Cookie").First(c => c.StartsWith("ASP_COOKIE=")).Substring(11).Split(';')[0];
        }

        /// <summary>A new station with one terminal, logged in, with pump 1 selling one product at 1.80.</summary>
        internal static Site NewSite(HostFixture host, Site s = null)
        {
            // When a Site is passed in, the station belongs to that user's mandator and is created
            // with that user's web session. Its Ca, Product and Text fields are overwritten, as
            // happens with the manager in the permission test.
            s = s ?? NewUser(host);
            // The first 10 hex characters of a new GUID. They are shared by the CardAcceptorID,
            // TerminalID, WorkstationID, station name and product text, so each of these rows can
            // be found again by them.
            var id = Guid.NewGuid().ToString("N").Substring(0, 10);
            s.Ca = "CA" + id;
            // A random three-digit product code from 100 to 999, since Random.Next excludes its
            // upper bound.
            s.Product = new Random().Next(100, 1000).ToString();
            s.Text = "Fuel " + id;
            // One terminal is posted with the station. The coordinates 47.1/8.1 are the point the
            // distance tests search from later.
            var added = Send(host.Client(s.Web), "odata/StationsConfiguration", new { CardAcceptorID = s.Ca, Name = "Station " + id, MandatorGuid = s.Mandator, Protocol = "IFSF",
                TerminalID = "T" + id, GPSLat = 47.1, GPSLong = 8.1, Town = "Bern", IsActive = true, Terminals = new[] { new { WorkstationID = "W" + id } } });
            Assert.True((bool)added["Success"]);
            using (var db = new MPPAEntities())
            {
                // This is the terminal the server created for the posted WorkstationID; its
                // StationGuid leads back to the new station, and Value throws if it is unset.
                var terminal = db.Terminals.Single(t => t.WorkstationID == "W" + id);
                // The terminal is marked logged in directly in the database; no terminal log-in
                // request is made.
                terminal.IsLoggedIn = true;
                s.Station = terminal.StationGuid.Value;
                s.Terminal = terminal.Guid;
                s.Pump = Guid.NewGuid();
                // The product is priced at 1.80 per "L". Later tests expect 1.80 from several
                // endpoints, and 1.70 once a 0.10 discount applies.
                var product = new Product { Guid = Guid.NewGuid(), ProductCode = s.Product, AdditionalProductInfo = s.Text, UnitPrice = 1.80m, UnitMeasure = "L", AdditionalProductCode = 0 };
                db.Pumps.Add(new Pump { Guid = s.Pump, PumpNumber = 1, PumpIdentifier = "P1", TerminalGuid = terminal.Guid });
                db.Products.Add(product);
                // The link ties the product to pump 1 at Sequence 1. Without it the pump's
                // Products lists would be empty and the [0] lookups in the tests would throw.
                db.ProductPumpLinks.Add(new ProductPumpLink { Guid = Guid.NewGuid(), ProductGuid = product.Guid, PumpGuid = s.Pump, Sequence = 1 });
                // A single SaveChanges writes the terminal flag, the pump, the product and the
                // link together.
                db.SaveChanges();
            }
            return s;
        }

        /// <summary>
        /// Matches on CardAcceptorID, or on SiteID where an entry has no CardAcceptorID. Single
        /// throws when the site is listed zero times or more than once, so a bare call to Mine
        /// already works as an assertion.
        /// </summary>
        static JToken Mine(JToken list, Site s) { return list.Single(x => (string)(x["CardAcceptorID"] ?? x["SiteID"]) == s.Ca); }

        [Fact]
        public void PortalListsShowTheStation()
        {
            var s = NewSite(_host);
            var web = _host.Client(s.Web);
            // The result is discarded; the check is that Mine finds the station exactly once.
            Mine(JToken.Parse(web.GetStringAsync("api/Station/GetAllStations").Result), s);
            Assert.Equal(s.Station, (Guid)Mine(Send(web, "api/Station/GetStationsByMandatorGuid", null), s)["Guid"]);
            // ModelGuid carries the mandator's Guid, and the reply is expected to name the new
            // station by its StationGuid.
            Assert.Contains(Send(web, "api/Station/GetStationNameByMandatorGuid", new { ModelGuid = s.Mandator }), x => (Guid)x["StationGuid"] == s.Station);
        }

        [Fact]
        public void DeleteStationRemovesIt()
        {
            var s = NewSite(_host);
            // The bare Ca string is serialized as a JSON string literal and sent as the whole
            // body.
            Send(_host.Client(s.Web), "api/Station/DeleteStation", s.Ca);
            using (var db = new MPPAEntities())
                Assert.False(db.Stations.Any(x => x.CardAcceptorID == s.Ca));
        }

        [Fact]
        public void TerminalsAreAddedEditedAndDeleted()
        {
            var s = NewSite(_host);
            var web = _host.Client(s.Web);
            var ws = "X" + s.Ca;
            // The success value is read as text and compared with "true".
            Assert.Equal("true", (string)Send(web, "api/Station/AddNewTerminal", new { WorkstationID = ws, StationGuid = s.Station, CertificateThumbprint = "c" })["success"]);
            Guid guid;
            using (var db = new MPPAEntities())
                guid = db.Terminals.Single(t => t.WorkstationID == ws).Guid;
            // OldWorkstationID carries the current value and WorkstationID the new one, ws + "2",
            // which GetTerminal must then return.
            Send(web, "api/Station/EditTerminal", new { Guid = guid, WorkstationID = ws + "2", OldWorkstationID = ws, StationGuid = s.Station, CertificateThumbprint = "c" });
            Assert.Equal(ws + "2", (string)Send(web, "api/Station/GetTerminal", guid)["WorkstationID"]);
            Send(web, "api/Station/DeleteTerminal", guid);
            using (var db = new MPPAEntities())
                Assert.False(db.Terminals.Any(t => t.Guid == guid));
        }

        [Fact]
        public void PumpsAndProductsOfAStation()
        {
            var s = NewSite(_host);
            var web = _host.Client(s.Web);
            // Single expects exactly one pump at the station, the one NewSite wrote.
            var pump = Send(web, "api/Station/GetPumpByStationGuid", s.Station.ToString()).Single();
            Assert.Equal(s.Product, (string)pump["Products"][0]["ProductCode"]);
            Assert.Equal(1.80m, (decimal)pump["Products"][0]["UnitPrice"]);
            // This asks for the products by the pump's Guid rather than the station's, and expects
            // the same 1.80 price.
            Assert.Equal(1.80m, (decimal)Send(web, "api/Station/GetAllProductsByPumpId", s.Pump)[0]["UnitPrice"]);
        }

        [Fact]
        public void MobileStationListAndNearestStations()
        {
            var s = NewSite(_host);
            var mobile = _host.Client(s.Mobile);
            // The product code is reached by nesting: station, then Pumps[0], then Products[0].
            // This is the pump and product that NewSite wrote.
            Assert.Equal(s.Product, (string)Mine(Send(mobile, "api/Station/GetStations", new { }), s)["Pumps"][0]["Products"][0]["ProductCode"]);
            // 47.1/8.1 is the station's own position, so the station must be in the nearby list.
            Mine(Send(mobile, "api/Station/GetDistance", new { Latitude = 47.1, Longitude = 8.1 }), s);
            // A latitude of 46.1 lies one degree, about 111 km, south of the station, and the
            // station is expected to be left out there.
            Assert.DoesNotContain(Send(mobile, "api/Station/GetDistance", new { Latitude = 46.1, Longitude = 8.1 }), x => (string)x["CardAcceptorID"] == s.Ca);
            // The mixed list tags each entry with a Type; a station made through
            // StationsConfiguration is expected as "StandardStation".
            Assert.Equal("StandardStation", (string)Mine(Send(mobile, "api/Station/GetDistanceMixed", new { Latitude = 47.1, Longitude = 8.1 }), s)["Type"]);
        }

        [Fact]
        public void MobileMixedStationMapAndDetails()
        {
            var s = NewSite(_host);
            var mobile = _host.Client(s.Mobile);
            Mine(Send(mobile, "api/Station/GetMixedStationsMobile", null), s);
            Mine(Send(mobile, "api/Station/GetMixedStationsMobileImproved", null), s);
            // The request names stations by Guid and Type, the same pair the mixed lists carry.
            var details = Send(mobile, "api/Station/GetDetailsForStations", new { stations = new[] { new { Guid = s.Station, Type = "StandardStation" } } });
            Assert.Equal(s.Pump, (Guid)Mine(details, s)["Pumps"][0]["Guid"]);
            // The search by product code is limited to the given mandators, here only the site's
            // own.
            Mine(Send(mobile, "api/Station/GetStationsBasedOnProduct", new { ProductCode = s.Product, mandatorGuids = new[] { s.Mandator } }), s);
        }

        [Fact]
        public void ImprovedMixedStationListNamesTheCarEWalletPpoiOfAVinCard()
        {
            var s = NewSite(_host);
            var vin = "VIN" + s.Ca;
            using (var db = new MPPAEntities())
            {
                // The VIN row is added inside the Card initializer, so its Guid is known when
                // VINGuid is set. The PAN "71" + Ca keeps the card unique.
                var card = db.Cards.Add(new Card { Guid = Guid.NewGuid(), IsActive = true, MandatorGuid = s.Mandator, PAN = "71" + s.Ca, VINGuid = db.VINs.Add(new VIN { Guid = Guid.NewGuid(), VinNumber = vin }).Guid });
                // Making this the user's default card links the signed-in user to the VIN.
                db.AspNetUsers_Cards.Add(new AspNetUsers_Cards { Guid = Guid.NewGuid(), UserId = s.UserId, CardGuid = card.Guid, IsDefault = true });
                db.SaveChanges();
            }
            // Called with the site's Ca, a pPOI id built from it and the VIN. The improved list is
            // then expected to carry that pPOI id and a provider id of "prov-" + Ca.
            CarEWalletTests.GivePpoi(s.Ca, "pp" + s.Ca, vin);
            var station = Mine(Send(_host.Client(s.Mobile), "api/Station/GetMixedStationsMobileImproved", null), s);
            Assert.Equal("pp" + s.Ca, (string)station["CeWpPOIID"]);
            Assert.Equal("prov-" + s.Ca, (string)station["CeWProviderId"]);
        }

        [Fact]
        public void MobileChargingPointsOfAStation()
        {
            var s = NewSite(_host);
            // Three charging points share this EVSE id, each with a different suffix: none, "2"
            // and "3".
            var evse = "CH*S9*E" + s.Ca;
            using (var db = new MPPAEntities())
            {
                // This operating time has twentyforseven set, and the first point refers to it
                // through OpeningTimesGuid.
                var allDay = db.OperatingTimes.Add(new OperatingTime { Guid = Guid.NewGuid(), twentyforseven = true });
                db.ChargingPoints.Add(new ChargingPoint { Guid = Guid.NewGuid(), StationGuid = s.Station, EvseId = evse, PaymentOptions = "Direct;Contract", Status = "Available", OpeningTimesGuid = allDay.Guid });
                // The second point has no OpeningTimesGuid; its hours come from the RegularHour
                // row added next.
                var ochp = db.ChargingPoints.Add(new ChargingPoint { Guid = Guid.NewGuid(), StationGuid = s.Station, EvseId = evse + "2", Status = "Operative" });
                db.RegularHours.Add(new RegularHour { Guid = Guid.NewGuid(), ChargingPointGuid = ochp.Guid, ProviderName = "OCHP", WeekDaysAvailability = "Tuesday", periodBegin = "08:00", periodEnd = "18:00" });
                // The third point is Inoperative; the count below expects it to be left out.
                db.ChargingPoints.Add(new ChargingPoint { Guid = Guid.NewGuid(), StationGuid = s.Station, EvseId = evse + "3", Status = "Inoperative" });
                db.SaveChanges();
            }
            var points = Send(_host.Client(s.Mobile), "api/Station/GetChargingPoints", new { StationGuid = s.Station.ToString() });
            // Of the three points, only the Available and the Operative ones are expected back.
            Assert.Equal(2, points.Count());
            var point = points.Single(p => (string)p["EvseID"] == evse);
            // The stored "Direct;Contract" is expected split at the semicolon into two options,
            // kept in order.
            Assert.Equal(new[] { "Direct", "Contract" }, point["PaymentOptions"].ToObject<string[]>());
            Assert.True((bool)point["IsOpen24Hour"]);
            // The regular hour is expected in the form weekday;begin-end, so Tuesday, 08:00 and
            // 18:00 give "Tuesday;08:00-18:00".
            Assert.Equal(new[] { "Tuesday;08:00-18:00" }, points.Single(p => (string)p["EvseID"] == evse + "2")["OpeningTimes"].ToObject<string[]>());
        }

        [Fact]
        public void MobileProductsAndVehicleMapping()
        {
            var s = NewSite(_host);
            // The body is an array, one mapping per station, product code and product text; the
            // reply's Message is compared with a text key.
            Assert.Equal("stations.MappingSaved", (string)Send(_host.Client(s.Web), "api/Station/AddVehicleMapping",
                new[] { new { StationGuid = s.Station, ProductCode = s.Product, AdditionalProductText = s.Text, VehicleType = "Truck" } })["Message"]);
            // Filtered by Text because products of stations from other tests appear in the same
            // list.
            var product = Send(_host.Client(s.Mobile), "api/Station/GetProductsForStations", null).Single(p => (string)p["AdditionalProductText"] == s.Text);
            Assert.Equal(1.80m, (decimal)product["UnitPrice"]);
            Assert.Equal("Truck", (string)product["VehicleProductMappings"].Single()["VehicleType"]);
        }

        [Fact]
        public void FavouriteStationIsToggled()
        {
            var s = NewSite(_host);
            var mobile = _host.Client(s.Mobile);
            // The same request toggles the flag: this first call adds the favourite, and the
            // second call below, sent through the v2 route, removes it again.
            Assert.Equal("FAVORITE_STATION_ADDED", (string)Send(mobile, "api/Station/ChangeStatusFavoriteStation", new { StationGuid = s.Station.ToString() })["Message"]);
            Assert.True((bool)Mine(Send(mobile, "api/Station/GetStations", new { }), s)["IsFavorite"]);
            Assert.Equal("FAVORITE_STATION_DELETED", (string)Send(mobile, "api/controllers/v2/station/ChangeStatusFavoriteStation", new { StationGuid = s.Station.ToString() })["Message"]);
        }

        [Fact]
        public void StationMatchesTheCarEWalletPpoiOfTheVehicle()
        {
            var s = NewSite(_host);
            var vin = "VIN" + s.Ca;
            using (var db = new MPPAEntities())
            {
                // Unlike the previous test, the card's PAN here is the VIN itself.
                var v = new VIN { Guid = Guid.NewGuid(), VinNumber = vin };
                var card = new Card { Guid = Guid.NewGuid(), IsActive = true, MandatorGuid = s.Mandator, PAN = vin, VINGuid = v.Guid };
                db.VINs.Add(v);
                db.Cards.Add(card);
                db.AspNetUsers_Cards.Add(new AspNetUsers_Cards { Guid = Guid.NewGuid(), UserId = s.UserId, CardGuid = card.Guid, IsDefault = true });
                db.SaveChanges();
            }
            CarEWalletTests.GivePpoi(s.Ca, "pp" + s.Ca, vin);
            var mobile = _host.Client(s.Mobile);
            // The reply is a bare JSON boolean, true for the site's own Ca.
            Assert.True((bool)Send(mobile, "api/Station/CheckMatchingPPOI", new { CardAcceptorId = s.Ca }));
            Assert.Equal("pp" + s.Ca, (string)Send(mobile, "api/Station/CheckMatchingPPOIOptimized", new { CardAcceptorId = s.Ca })["pPOIId"]);
            // A CardAcceptorId that belongs to no station is expected to give false.
            Assert.False((bool)Send(mobile, "api/Station/CheckMatchingPPOI", new { CardAcceptorId = "other" }));
        }

        [Fact]
        public void StationsAreImportedFromCsv()
        {
            var s = NewUser(_host);
            var ca = "IMP" + Guid.NewGuid().ToString("N").Substring(0, 10);
            // The multipart form carries a MandatorGuid field and a file part named "file". The
            // data row sets Shop=1, Wash=0, S1=1, S2=0, S3=0 and S4=1, which is expected to become
            // the article Shop and the services S1 and S4.
            var form = new MultipartFormDataContent { { new StringContent(s.Mandator.ToString()), "MandatorGuid" },
                { new ByteArrayContent(Encoding.UTF8.GetBytes("Id,X,Name,Street,PostCode,Town,Country,Lat,Lon,Shop,Wash,S1,S2,S3,S4\n" + ca + ",,Imported,Weg 1,3000,Bern,CH,46.9,7.4,1,0,1,0,0,1\n")), "file", "stations.csv" } };
            var web = _host.Client(s.Web);
            // The upload replies at once with a started message; the import itself runs
            // afterwards.
            Assert.Equal("stations.UploadStarted", (string)JToken.Parse(web.PostAsync("api/Station/UploadStations", form).Result.Content.ReadAsStringAsync().Result)["Message"]);
            // Polls while the reply is "True", at most 40 times with 250 ms between tries, about
            // 10 seconds in all. If the import is still running after that, the next assertion
            // fails.
            for (int i = 0; i < 40 && (string)Send(web, "api/Station/CheckStationsImport", new { ModelGuid = s.Mandator })["Message"] == "True"; i++) Thread.Sleep(250);
            Assert.Equal("", (string)Send(web, "api/Station/CheckStationsImport", new { ModelGuid = s.Mandator })["Message"]);
            using (var db = new MPPAEntities())
            {
                var station = db.Stations.Single(x => x.CardAcceptorID == ca);
                Assert.Equal("Imported", station.Name);
                // The names are sorted, so the comparison does not depend on the order the
                // mappings are returned in.
                Assert.Equal(new[] { "S1", "S4" }, station.ServiceStationMappings.Select(m => m.ServiceName).OrderBy(n => n).ToArray());
                Assert.Equal("Shop", station.ArticleStationMappings.Single().ArticleName);
            }

            // a file failing in its second row imports none of its rows
            var failing = new MultipartFormDataContent { { new StringContent(s.Mandator.ToString()), "MandatorGuid" },
                { new ByteArrayContent(Encoding.UTF8.GetBytes("Id,X,Name,Street,PostCode,Town,Country,Lat,Lon,Shop,Wash,S1,S2,S3,S4\nN" + ca + ",,New,Weg 2,3000,Bern,CH,46.9,7.4,1,0,1,0,0,1\n" + ca + ",,Imported,Weg 3,3000,Bern,CH,46.9,7.4,x,0,1,0,0,1\n")), "file", "stations.csv" } };
            // The second row of this file reuses ca with "x" in the Shop column where 0 or 1
            // belongs. Its Street "Weg 3" would replace "Weg 1" if that row were applied.
            Assert.Equal("stations.UploadStarted", (string)JToken.Parse(web.PostAsync("api/Station/UploadStations", failing).Result.Content.ReadAsStringAsync().Result)["Message"]);
            for (int i = 0; i < 40 && (string)Send(web, "api/Station/CheckStationsImport", new { ModelGuid = s.Mandator })["Message"] == "True"; i++) Thread.Sleep(250);
            Assert.Equal("", (string)Send(web, "api/Station/CheckStationsImport", new { ModelGuid = s.Mandator })["Message"]);
            using (var db = new MPPAEntities())
            {
                Assert.False(db.Stations.Any(x => x.CardAcceptorID == "N" + ca));
                // Street1 still holds "Weg 1" from the first file, and no "N" + ca station exists.
                Assert.Equal("Weg 1", db.Stations.Single(x => x.CardAcceptorID == ca).Street1);
            }
        }

        [Fact]
        public void SdkMixedStationsNearestAndPrices()
        {
            var s = NewSite(_host);
            var sdk = _host.Client(s.Mobile);
            // These are the v2 routes, called with the device session.
            Mine(Send(sdk, "api/controllers/v2/station/GetMixedStationsMobile", null), s);
            Mine(Send(sdk, "api/controllers/v2/station/GetDistanceMixed", new { Latitude = 47.1, Longitude = 8.1 }), s);
            // A plain GET, unlike the POSTs Send makes.
            Assert.Equal(1.80m, (decimal)JToken.Parse(sdk.GetStringAsync("api/controllers/v2/station/GetProductsForStations").Result).Single(p => (string)p["AdditionalProductText"] == s.Text)["UnitPrice"]);
        }

        [Fact]
        public void ODataStationsAreQueriedReadAndEdited()
        {
            var s = NewSite(_host);
            var web = _host.Client(s.Web);
            // The OData filter quotes the CardAcceptorID, and Single expects exactly one match.
            var listed = JToken.Parse(web.GetStringAsync("odata/Stations?$filter=CardAcceptorID eq '" + s.Ca + "'").Result).Single();
            Assert.Equal(s.Station, (Guid)listed["Guid"]);
            // The single-entity key is the CardAcceptorID string, not the Guid.
            var station = JToken.Parse(web.GetStringAsync("odata/Stations('" + s.Ca + "')").Result);
            station["Name"] = "Renamed";
            // OldCardAcceptorId names the station to update. Giving it the same Ca as the body
            // keeps the key unchanged while the Name changes.
            station["OldCardAcceptorId"] = s.Ca;
            Assert.True((bool)Send(web, "odata/StationsConfiguration", station, HttpMethod.Put)["Success"]);
            Assert.Equal("Renamed", (string)JToken.Parse(web.GetStringAsync("odata/Stations('" + s.Ca + "')").Result)["Name"]);
            // A second POST with an existing CardAcceptorID is expected to be refused with a
            // message rather than create another row.
            Assert.Equal("stations.StationNumberExist", (string)Send(web, "odata/StationsConfiguration", new { CardAcceptorID = s.Ca, Name = "Again", MandatorGuid = s.Mandator })["Message"]);
        }

        [Fact]
        public void TerminalsAreListedAndReordered()
        {
            var s = NewSite(_host);
            var web = _host.Client(s.Web);
            // Adds a second terminal, so the station now has NewSite's terminal and the "Z" one.
            Send(web, "api/Station/AddNewTerminal", new { WorkstationID = "Z" + s.Ca, StationGuid = s.Station, CertificateThumbprint = "c" });
            var terminals = Send(web, "api/Terminal/GetTerminals", new { ModelGuid = s.Station });
            Assert.Equal(2, terminals.Count());
            var first = terminals.Single(t => (Guid)t["Guid"] == s.Terminal);
            var second = terminals.Single(t => (Guid)t["Guid"] != s.Terminal);
            // Only the two Guids are sent.
            Assert.True((bool)Send(web, "api/Terminal/OrderTerminals", new { FirstTerminal = new { Guid = s.Terminal }, SecondTerminal = new { Guid = (Guid)second["Guid"] } })["Success"]);
            using (var db = new MPPAEntities())
                Assert.Equal((string)second["WorkstationID"], db.Terminals.Single(t => t.Guid == s.Terminal).WorkstationID);
        }

        [Fact]
        public void ODataPumpsVeltatroPumpsAndUniquePrices()
        {
            var s = NewSite(_host);
            // A random pump number from 1000 to 999999, so the PumpNo filter below finds just this
            // row.
            var pumpNo = new Random().Next(1000, 1000000);
            using (var db = new MPPAEntities())
            {
                db.VeltatroPumps.Add(new VeltatroPump { Guid = Guid.NewGuid(), TerminalGuid = s.Terminal, PumpNo = pumpNo, Mode = "Auto", State = "Idle" });
                // A discount for this user on the site's product: a RelativeValueUnitPriceDiscount
                // with Value 0.10.
                db.UniquePrices.Add(new UniquePrice { Guid = Guid.NewGuid(), ActivationDateTime = DateTime.Now, Number = 1, Value = 0.10m, UserId = s.UserId, Type = "RelativeValueUnitPriceDiscount", ArticleCode = s.Product });
                db.SaveChanges();
            }
            var web = _host.Client(s.Web);
            var pump = JToken.Parse(web.GetStringAsync("odata/Pumps?$filter=Guid eq " + s.Pump).Result).Single();
            Assert.Equal(s.Product, (string)pump["Products"][0]["ProductCode"]);
            Assert.Equal("Idle", (string)JToken.Parse(web.GetStringAsync("odata/VeltatroPump?$filter=PumpNo eq " + pumpNo).Result).Single()["State"]);
            // The unique prices are read by the user's id, and Single expects one entry.
            var price = JToken.Parse(web.GetStringAsync("odata/UniquePrices(" + s.UserId + ")").Result).Single();
            // 1.80 minus the 0.10 discount gives a fleet card price of 1.70, while the station
            // price stays at the product's 1.80.
            Assert.Equal(1.70m, (decimal)price["FleetCardPrice"]);
            Assert.Equal(1.80m, (decimal)price["StationPrice"]);
        }

        [Fact]
        public void ProductDetailsPricesAndCodes()
        {
            var s = NewSite(_host);
            var web = _host.Client(s.Web);
            // The product details name each product by its Text; this one's StationPrice is
            // expected to be 1.80.
            Assert.Equal(1.80m, (decimal)Send(web, "api/controllers/product/GetProductDetails", new { ModelGuid = s.Mandator }).Single(p => (string)p["Name"] == s.Text)["StationPrice"]);
            Assert.Contains(Send(web, "api/controllers/product/GetPricesProducts", new { ModelGuid = s.Mandator }), p => (string)p["ProductCode"] == s.Product);
            Assert.Contains(Send(web, "api/controllers/product/ProductCodes", new { ModelGuid = s.Mandator }), p => (string)p["ProductCode"] == s.Product);
        }

        [Fact]
        public void StationsJsonIsExportedAndItsUrlGiven()
        {
            var s = NewSite(_host);
            // An application id unique to this site, so GetJsonUrl looks up only this mandator.
            var app = "app-" + s.Ca;
            string mandator;
            using (var db = new MPPAEntities())
            {
                var m = db.Mandators.Find(s.Mandator);
                m.MobileApplicationId = app;
                // The mandator's name becomes part of the export path checked below.
                mandator = m.Name;
                db.SaveChanges();
            }
            try
            {
                Assert.True((bool)Send(_host.Client(s.Web), "api/Station/ExportJsonStations", new { ModelGuid = s.Mandator })["Success"]);
                JToken url = null;
                // Polls anonymously, at most 40 times 250 ms apart, while the reply is JSON null,
                // meaning no export URL yet.
                for (int i = 0; i < 40 && (url = Send(_host.Client(), "api/Station/GetJsonUrl", new { MobileApplicationId = app })).Type == JTokenType.Null; i++) Thread.Sleep(250);
                // The expected URL is BaseUrl + "Assets/ExportedStations/" + the mandator name +
                // "/ExportedStations.json".
                Assert.Equal(_host.BaseUrl + "Assets/ExportedStations/" + mandator + "/ExportedStations.json", (string)url);
                // The downloaded file must contain the site's CardAcceptorID.
                Assert.Contains(s.Ca, _host.Client().GetStringAsync((string)url).Result);
            }
            finally
            {
                // Clears MobileApplicationId again, even when an assertion above failed.
                using (var db = new MPPAEntities()) { db.Mandators.Find(s.Mandator).MobileApplicationId = null; db.SaveChanges(); }
            }
        }

        [Fact]
        public void StationJobsNeedASessionPermissionsAndTheirOwnMandator()
        {
            var s = NewSite(_host);
            // A registered, logged-in user with no role at all.
            var customer = _host.Client(NewUser(_host, null).Web);
            // Each station, OData, price, product and terminal job is expected to refuse this user
            // with 403.
            Assert.Equal(HttpStatusCode.Forbidden, Status(customer, "api/Station/GetAllStations"));
            Assert.Equal(HttpStatusCode.Forbidden, Status(customer, "odata/Stations"));
            Assert.Equal(HttpStatusCode.Forbidden, Status(customer, "odata/UniquePrices(" + s.UserId + ")"));
            Assert.Equal(HttpStatusCode.Forbidden, Status(customer, "api/controllers/product/ProductCodes", new { ModelGuid = s.Mandator }));
            Assert.Equal(HttpStatusCode.Forbidden, Status(customer, "api/Terminal/OrderTerminals", new { FirstTerminal = new { Guid = s.Terminal }, SecondTerminal = new { Guid = s.Terminal } }));

            // A station manager (all Stations permissions, not global admin) can't touch another mandator's station.
            var manager = NewUser(_host, StationManagerRole());
            // Any mandator other than the site's; First throws if the database holds only one.
            Guid other;
            using (var db = new MPPAEntities())
                other = db.Mandators.First(m => m.Guid != s.Mandator).Guid;
            // Made by the global admin, so this station of the other mandator exists for the
            // manager to be refused on.
            var foreign = Send(_host.Client(s.Web), "odata/StationsConfiguration", new { CardAcceptorID = "F" + s.Ca, Name = "Foreign", MandatorGuid = other, Protocol = "IFSF", TerminalID = "F" + s.Ca, Terminals = new[] { new { WorkstationID = "F" + s.Ca } } });
            Assert.True((bool)foreign["Success"]);
            var client = _host.Client(manager.Web);
            Assert.Equal(HttpStatusCode.Forbidden, Status(client, "api/Station/DeleteStation", "F" + s.Ca));
            // Creating a station for the other mandator is refused, even with Protocol "NONE" and
            // no terminals.
            Assert.Equal(HttpStatusCode.Forbidden, Status(client, "odata/StationsConfiguration", new { CardAcceptorID = "G" + s.Ca, Name = "Foreign", MandatorGuid = other, Protocol = "NONE" }));
            // Moving the site's own terminal to a station of the other mandator is refused.
            Assert.Equal(HttpStatusCode.Forbidden, Status(client, "api/Station/EditTerminal", new { Guid = s.Terminal, WorkstationID = "x", StationGuid = StationOf(other), CertificateThumbprint = "c" }));
            Guid foreignStation, foreignTerminal;
            using (var db = new MPPAEntities())
            {
                foreignStation = db.Stations.Single(x => x.CardAcceptorID == "F" + s.Ca).Guid;
                foreignTerminal = db.Terminals.Single(t => t.StationGuid == foreignStation).Guid;
            }
            // The reverse move, the foreign terminal onto the site's own station, is refused as
            // well.
            Assert.Equal(HttpStatusCode.Forbidden, Status(client, "api/Station/EditTerminal", new { Guid = foreignTerminal, WorkstationID = "x", StationGuid = s.Station, CertificateThumbprint = "c" }));
            Assert.Equal(HttpStatusCode.Forbidden, Status(client, "api/Station/AddNewTerminal", new { WorkstationID = "N" + s.Ca, StationGuid = foreignStation, CertificateThumbprint = "c" }));
            // The file has only a header row; the other mandator's Guid in the form is what the
            // refusal turns on.
            var upload = new MultipartFormDataContent { { new StringContent(other.ToString()), "MandatorGuid" }, { new ByteArrayContent(Encoding.UTF8.GetBytes("Id,X,Name\n")), "file", "stations.csv" } };
            Assert.Equal(HttpStatusCode.Forbidden, client.PostAsync("api/Station/UploadStations", upload).Result.StatusCode);
            // A station the manager creates in its own mandator can be deleted, so the refusals
            // above come from the mandator check rather than from missing permissions.
            Assert.Equal(HttpStatusCode.OK, Status(client, "api/Station/DeleteStation", NewSite(_host, manager).Ca));
        }

        /// <summary>
        /// Returns the first station of the mandator; First throws when it has none.
        /// </summary>
        static Guid StationOf(Guid mandator)
        {
            using (var db = new MPPAEntities())
                return db.Stations.First(x => x.MandatorGuid == mandator).Guid;
        }

        /// <summary>A role, not global admin, holding the Stations permissions.</summary>
        static string StationManagerRole()
        {
            // A unique role name, so the Single lookup in NewUser finds exactly this role.
            var name = "Stations " + Guid.NewGuid().ToString("N");
            using (var db = new MPPAEntities())
            {
                // AccessLevel 2; the role has no Global Admin name and gets only the permissions
                // added below.
                var role = new AspNetRole { Id = Guid.NewGuid().ToString(), Name = name, AccessLevel = 2 };
                db.AspNetRoles.Add(role);
                // Every ModulePermission of the module named "Stations" is linked to the new role.
                // ToList reads them all before any RolePermission is added.
                foreach (var mp in db.ModulePermissions.Where(p => p.Module.Name == "Stations").ToList())
                    db.RolePermissions.Add(new RolePermission { Guid = Guid.NewGuid(), RoleGuid = role.Id, ModulePermissionGuid = mp.Guid });
                db.SaveChanges();
            }
            return name;
        }
    }
}
