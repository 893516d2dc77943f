/*
 * Drives the OCHP side of the web host from end to end. State that the clearing house should hold
 * is pushed as SOAP requests straight to the host's OCHP port, then read back through the
 * signed-in api/OCHP routes with an admin client. EvseIs and StatusOf pair up, so a test can set
 * an EVSE's status and then watch how select, control and release change it. The CDR test runs a
 * charge through ChargingTests and then checks the database row, the upload, the listing and the
 * confirmation, in that order. Each test makes its own random ids so it can't collide with other
 * data.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Xml.Linq;
using com.selvenex.services.mppa.datamodel;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MPPA.Tests.Web
{
    /// <summary>
    /// Classes in the "Web" collection run one after another, not in parallel, and get the
    /// HostFixture through their constructor.
    /// </summary>
    [Collection("Web")]
    public class OCHPTests
    {
        private readonly HostFixture _host;
        private readonly HttpClient _admin;

        /// <summary>
        /// xUnit makes a new instance for every test, so the admin logs in once per test, not once
        /// per class.
        /// </summary>
        public OCHPTests(HostFixture host) { _host = host; _admin = host.Client(host.LogIn()); }

        private JToken Get(string path)
        {
            // GetStringAsync throws on a status that isn't a success, so a failing route fails the
            // test here; the body must be JSON.
            return JToken.Parse(_admin.GetStringAsync("api/OCHP/" + path).Result);
        }

        /// <summary>What other roaming parties tell the clearing house (outside input): an OCHP 1.4 call to its stand-in.</summary>
        private static void ClearingHouse(string operation, string content)
        {
            // The operation name builds both the request element "<operation>Request" and the
            // SOAPAction. The content is inserted without escaping, so callers pass well-formed
            // XML fragments.
            var request = new StringContent("<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body><" + operation + "Request xmlns=\"http://ochp.eu/1.4\">"
                + content + "</" + operation + "Request></s:Body></s:Envelope>", Encoding.UTF8, "text/xml");
            request.Headers.Add("SOAPAction", "\"http://ochp.e-clearing.net/service/" + operation + "\"");
            // Uses a fresh HttpClient with no sign-in, on the port from MPPA_OCHP_PORT. Only the
            // success status is checked, not the SOAP answer.
            Assert.True(new HttpClient().PostAsync("http://127.0.0.1:" + HostFixture.Settings["MPPA_OCHP_PORT"] + "/ochp", request).Result.IsSuccessStatusCode);
        }

        private static void EvseIs(string evseId, string status)
        {
            // Major and minor status get the same value because StatusOf reads back MinorStatus
            // only.
            ClearingHouse("UpdateStatus", "<evse><evseId>" + evseId + "</evseId><majorStatus>" + status + "</majorStatus><minorStatus>" + status + "</minorStatus></evse>");
        }

        private string StatusOf(string evseId)
        {
            var body = ChargingTests.Post(_admin, "api/OCHP/GetEvseStatus", new { EvseId = new[] { evseId } });
            // Single fails the test unless the answer holds exactly one EVSE.
            return (string)body["Body"]["GetEvseStatusResponse"]["Evse"].Single()["MinorStatus"];
        }

        [Fact]
        public void AddEndpointRegistersThisProvidersDirectEndpoint()
        {
            // Reads the web application's config under the repository root so the test expects the
            // URL that is actually configured.
            var settings = XDocument.Load(Path.Combine(HostFixture.Root, "MPPAWebServices/src/MPPAWebServices/Web.config")).Descendants("add");
            // Single throws if the key is missing or appears more than once.
            var url = (string)settings.Single(a => (string)a.Attribute("key") == "OCHPDirectProviderUrl").Attribute("value");
            // A nested resultCode of 0 is what counts as success here.
            Assert.Equal(0, (int)Get("AddEndpoint")["result"]["resultCode"]["resultCode"]);
            Assert.Contains(Get("GetEndpoint")["providerEndpointArray"], e => (string)e["url"] == url);
        }

        [Fact]
        public void RoamingAuthorizationListShowsTheClearingHousesList()
        {
            // A random 9-character suffix gives each run its own contract id, so an entry left by
            // a past run can't satisfy the check.
            var contractId = "DE-T13-" + Guid.NewGuid().ToString("N").Substring(0, 9);
            ClearingHouse("UpdateRoamingAuthorisationList", "<roamingAuthorisationInfoArray><EmtId representation=\"plain\"><instance>04A1B2C3</instance><tokenType>rfid</tokenType></EmtId><contractId>"
                + contractId + "</contractId><expiryDate><DateTime>2030-01-01T00:00:00Z</DateTime></expiryDate></roamingAuthorisationInfoArray>");
            Assert.Contains(Get("GetRoamingAuthorization")["roamingAuthorisationInfoArray"], a => (string)a["contractId"] == contractId);
        }

        [Fact]
        public void EvseStatusAnswersTheOperatorsStates()
        {
            // A random suffix gives the EVSE a fresh id, so its status can only come from this
            // test's update.
            var evseId = "CH*T13*S" + Guid.NewGuid().ToString("N").Substring(0, 8);
            EvseIs(evseId, "available");
            Assert.Equal("available", StatusOf(evseId));
        }

        [Fact]
        public void SelectControlAndReleaseAnEvse()
        {
            var d = ChargingTests.NewDriver(_host);
            EvseIs(d.EvseId, "available");
            var client = _host.Client(d.Cookie);
            // The select is made as the driver, with the driver's own sign-in, not the admin's.
            var selected = ChargingTests.Post(client, "api/OCHP/SelectEvse", new { d.EvseId })["Body"]["SelectEvseResponse"];
            Assert.Equal("ok", (string)selected["Result"]["ResultCode"]["ResultCodeField"]);
            // A successful select moves the EVSE from available to reserved.
            Assert.Equal("reserved", StatusOf(d.EvseId));

            // The DirectId from the select ties the later control and release calls to this
            // session.
            var directId = (string)selected["DirectId"];
            ChargingTests.Post(client, "api/OCHP/ControlEvse", new { DirectId = directId, Operation = "start" });
            Assert.Equal("charging", StatusOf(d.EvseId));
            var released = ChargingTests.Post(client, "api/OCHP/ReleaseEvse", new { DirectId = directId })["Body"]["ReleaseEvseResponse"];
            Assert.Equal("ok", (string)released["Result"]["ResultCode"]["ResultCodeField"]);
            // Release returns the EVSE to available, closing the cycle available, reserved,
            // charging, available.
            Assert.Equal("available", StatusOf(d.EvseId));
        }

        [Fact]
        public void CdrsAreUploadedListedAndConfirmed()
        {
            var d = ChargingTests.NewDriver(_host);
            // A full start and stop leaves a CDR row for the driver's EVSE.
            ChargingTests.Stop(_host, d, ChargingTests.Start(_host, d));
            string cdrId;
            using (var db = new MPPAEntities())
                cdrId = db.OCHPCdrInfoes.Single(c => c.EvseId == d.EvseId).Guid.ToString();

            // AddCdr is posted twice with no body. The second answer must list no implausible
            // CDRs.
            Assert.True(_admin.PostAsync("api/OCHP/AddCdr", null).Result.IsSuccessStatusCode);
            Assert.Empty(JObject.Parse(_admin.PostAsync("api/OCHP/AddCdr", null).Result.Content.ReadAsStringAsync().Result)["implausibleCdrsArray"]);
            // The listed CDR must carry the driver's EvcoId as its contract id.
            Assert.Contains(Get("GetCdr")["cdrInfoArray"], c => (string)c["CdrId"] == cdrId && (string)c["contractId"] == d.EvcoId);
            Assert.True(_admin.PostAsync("api/OCHP/ConfirmCdr", null).Result.IsSuccessStatusCode);
            // Once confirmed, the CDR no longer appears in GetCdr.
            Assert.DoesNotContain(Get("GetCdr")["cdrInfoArray"], c => (string)c["CdrId"] == cdrId);
        }

        [Fact]
        public void OchpCallsNeedASignedInUser()
        {
            // A client with no sign-in gets 401 on both a GET and a POST route.
            Assert.Equal(HttpStatusCode.Unauthorized, _host.Client().GetAsync("api/OCHP/GetEndpoint").Result.StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, _host.Client().PostAsync("api/OCHP/SelectEvse", ChargingTests.Json(new { EvseId = "X" })).Result.StatusCode);
        }
    }
}
