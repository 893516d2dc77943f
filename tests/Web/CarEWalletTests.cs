/*
 * Drives the host's Car eWallet endpoints over HTTP and checks their JSON. Each fuelling or pPOI
 * test first posts a pPOI and a vehicle to the Car eWallet service on MPPA_CEW_PORT, then calls
 * api/CarEWallet as a logged-in web user. The tests share HostFixture through the xUnit Web
 * collection, so they do not run in parallel with other tests of that collection. Each test builds
 * its own site id from a new Guid so its data cannot match another run's. All calls block on
 * .Result.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MPPA.Tests.Web
{
    /// <summary>Car eWallet jobs (CarEWalletController) against the Car eWallet stand-in, which is given its pPOIs and
    /// vehicle positions first.</summary>
    [Collection("Web")]
    public class CarEWalletTests
    {
        /// <summary>
        /// The shared fixture that xUnit passes in. Client() with no argument gives a client
        /// without a login, which is why the 401 checks use it.
        /// </summary>
        private readonly HostFixture _host;

        public CarEWalletTests(HostFixture host) { _host = host; }

        /// <summary>Gives the stand-in one pPOI at the test station's place (8.1, 47.1) and the vehicle standing beside it.</summary>
        internal static void GivePpoi(string site, string ppoi, string vehicle)
        {
            // This separate client talks straight to the Car eWallet service's control endpoints,
            // not to the host under test.
            var cew = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:" + HostFixture.Settings["MPPA_CEW_PORT"] + "/") };
            // The provider id is "prov-" plus the site, and the start call must repeat it. The
            // coordinates follow GeoJSON order, longitude first.
            var ppois = new JArray(new JObject { ["ppoi_id"] = ppoi, ["provider_id"] = "prov-" + site, ["site_id"] = site, ["service_type"] = new JArray("fuelling"),
                ["geometry"] = new JObject { ["type"] = "Point", ["coordinates"] = new JArray(8.1, 47.1) } });
            Assert.True(cew.PostAsync("control/ppois", new StringContent(ppois.ToString())).Result.IsSuccessStatusCode);
            // The vehicle stands 0.0005 degrees north and east of the pPOI, written here as lat
            // and lon rather than in GeoJSON order.
            var vehicles = new JArray(new JObject { ["vehicle_identifier"] = vehicle, ["lat"] = 47.1005, ["lon"] = 8.1005 });
            Assert.True(cew.PostAsync("control/vehicles", new StringContent(vehicles.ToString())).Result.IsSuccessStatusCode);
        }

        /// <summary>
        /// Builds the start_time and end_time query for a UTC window from ten minutes before now to
        /// ten minutes after. For example, at 12:00:00 UTC it gives 11:50:00 to 12:10:00, each
        /// written with a T before the time and a trailing Z. A transaction started during the test
        /// therefore falls inside the window.
        /// </summary>
        static string Window()
        {
            return "start_time=" + DateTime.UtcNow.AddMinutes(-10).ToString("yyyy-MM-ddTHH:mm:ssZ") + "&end_time=" + DateTime.UtcNow.AddMinutes(10).ToString("yyyy-MM-ddTHH:mm:ssZ");
        }

        [Fact]
        public void PartnerListsStationsWithItsOwnCredentials()
        {
            var s = StationTests.NewSite(_host);
            var user = "cew" + s.Ca;
            // The web user stores a Car eWallet username and password. From then on, partner calls
            // must send that pair as Basic credentials.
            Assert.True((bool)StationTests.Send(_host.Client(s.Web), "api/SettingsForAdmin/UpdateCarEWallet", new { CarEWalletUsername = user, CarEWalletPassword = "pw" })["Success"]);
            var partner = _host.Client();
            // The header value is the UTF-8 text "user:pw" in base64, as the HTTP Basic scheme
            // requires.
            partner.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":pw")));
            // Single fails the test if the list holds no station with this SiteID, or more than
            // one.
            var station = JToken.Parse(partner.GetStringAsync("api/CarEWallet/GetStations").Result).Single(x => (string)x["SiteID"] == s.Ca);
            Assert.Equal(s.Product, (string)station["Terminals"][0]["Pumps"][0]["Products"][0]["ProductCode"]);
            // The same username with a wrong password must get 401, so the password is checked,
            // not just the username.
            partner.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":wrong")));
            Assert.Equal(HttpStatusCode.Unauthorized, partner.GetAsync("api/CarEWallet/GetStations").Result.StatusCode);
        }

        [Fact]
        public void FuellingIsStartedQueriedAndStopped()
        {
            var s = StationTests.NewUser(_host);
            // The site id is CEW plus the first ten hex digits of a new Guid, so no earlier run's
            // rows can match it.
            var site = "CEW" + Guid.NewGuid().ToString("N").Substring(0, 10);
            GivePpoi(site, "pp" + site, "VIN" + site);
            var web = _host.Client(s.Web);
            // The body repeats the provider, pPOI and vehicle posted above and asks for pump 2
            // with diesel.
            var start = new { provider_id = "prov-" + site, ppoi_id = "pp" + site, vehicle_id = "VIN" + site, pump_nr = 2, fuel_type = "diesel" };
            var started = StationTests.Send(web, "api/CarEWallet/CarEWalletStartTransaction", start);
            Assert.Equal("accepted", (string)started["status"]);
            // The accepted reply's value is the business transaction id that the later lookups and
            // the stop use.
            var id = (string)started["value"];
            // Sending the identical start again before the stop must come back rejected.
            Assert.Equal("rejected", (string)StationTests.Send(web, "api/CarEWallet/CarEWalletStartTransaction", start)["status"]);

            // The listing is filtered by the time window and the vehicle. Single asserts that
            // exactly one transaction matches, the one just started.
            var found = JToken.Parse(web.GetStringAsync("api/CarEWallet/CarEWalletGetTransactionsDetails?" + Window() + "&vehicle_identifier=VIN" + site).Result).Single();
            Assert.Equal(id, (string)found["business_transaction_id"]);
            Assert.Equal(site, (string)found["site_id"]);

            // The stop reply is read as a plain string that must contain "accepted".
            Assert.Contains("accepted", (string)StationTests.Send(web, "api/CarEWallet/CarEWalletStopTransaction", new { business_transaction_id = id }));
            // After the stop, the single lookup by id must report the status "stopped".
            var one = JToken.Parse(web.GetStringAsync("api/CarEWallet/CarEWalletGetTransactionDetails?service_type=fuelling&business_transaction_id=" + id).Result);
            Assert.Equal("stopped", (string)one["status"]);
        }

        [Fact]
        public void PpoisNearAPlace()
        {
            var s = StationTests.NewUser(_host);
            var site = "CEW" + Guid.NewGuid().ToString("N").Substring(0, 10);
            GivePpoi(site, "pp" + site, "VIN" + site);
            var web = _host.Client(s.Web);
            // The query point is 0.0001 degrees from the pPOI on each axis, inside radius 1000, so
            // exactly this site comes back.
            var near = JToken.Parse(web.GetStringAsync("api/CarEWallet/CarEWalletPPoI?vehicle_identifier=VIN" + site + "&radius=1000&lat=47.1001&lon=8.1001").Result);
            Assert.Equal(site, (string)near.Single()["site_id"]);
            // At latitude 46, more than a degree south of the pPOI, the same search must return an
            // empty array.
            Assert.Empty(JToken.Parse(web.GetStringAsync("api/CarEWallet/CarEWalletPPoI?vehicle_identifier=VIN" + site + "&radius=1000&lat=46&lon=8").Result));
            // Without a login, the pPOI search and both GetToken endpoints must answer 401.
            Assert.Equal(HttpStatusCode.Unauthorized, _host.Client().GetAsync("api/CarEWallet/CarEWalletPPoI?vehicle_identifier=x&radius=1").Result.StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, _host.Client().GetAsync("api/CarEWallet/GetToken").Result.StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, _host.Client().GetAsync("api/Station/GetToken").Result.StatusCode);
        }
    }
}
