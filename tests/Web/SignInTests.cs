/*
 * Tests portal sign-in and session checks: the login answer and its cookie, refusal of a wrong
 * password or an altered cookie, session expiry, and an OData count. The session row is changed
 * directly in the database through MPPAEntities. This works because the cookie value is the Token
 * stored in Sessions.
 */
using System.Linq;
using System.Net;
using com.selvenex.services.mppa.datamodel;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MPPA.Tests.Web
{
    /// <summary>
    /// Belongs to the "Web" collection, so xUnit does not run it in parallel with the other web
    /// test classes.
    /// </summary>
    [Collection("Web")]
    public class SignInTests
    {
        private readonly HostFixture _host;

        public SignInTests(HostFixture host) { _host = host; }

        [Fact]
        public void LogInHandsOutTokenAndRefusesWrongPassword()
        {
            // The admin credentials come from the fixture's settings.
            var ok = _host.LogInResponse(HostFixture.Settings["MPPA_ADMIN_USER"], HostFixture.Settings["MPPA_ADMIN_PASSWORD"]);
            Assert.Equal("success", (string)JObject.Parse(ok.Content.ReadAsStringAsync().Result)["login"]);
            // The session token is handed out as the ASP_COOKIE cookie.
            Assert.Contains(ok.Headers.GetValues("Set-Cookie"), c => c.StartsWith("ASP_COOKIE="));

            var wrong = JObject.Parse(_host.LogInResponse(HostFixture.Settings["MPPA_ADMIN_USER"], "not-the-password").Content.ReadAsStringAsync().Result);
            Assert.Equal("failed", (string)wrong["login"]);
            // A wrong password still gets a JSON answer, with "failed" and the message key
            // WrongCredentials.
            Assert.Equal("WrongCredentials", (string)wrong["message"]);

            // A client that still sends an ended or altered token can sign in again.
            var again = _host.LogInResponse(HostFixture.Settings["MPPA_ADMIN_USER"], HostFixture.Settings["MPPA_ADMIN_PASSWORD"], cookie: "altered-token");
            Assert.Equal("success", (string)JObject.Parse(again.Content.ReadAsStringAsync().Result)["login"]);
        }

        [Fact]
        public void CookieAuthorizeAcceptsOnlyAValidUnexpiredSession()
        {
            var cookie = _host.LogIn();
            Assert.Equal(HttpStatusCode.OK, _host.Client(cookie).GetAsync("api/Currency/Get").Result.StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, _host.Client().GetAsync("api/Currency/Get").Result.StatusCode);
            // The same two-character change as in PaymentTests, so the altered cookie never equals
            // the real one.
            var altered = cookie.Substring(0, cookie.Length - 2) + (cookie.EndsWith("A") ? "BB" : "AA");
            Assert.Equal(HttpStatusCode.Unauthorized, _host.Client(altered).GetAsync("api/Currency/Get").Result.StatusCode);

            using (var db = new MPPAEntities())
            {
                // Moving ExpirationTime one minute into the past ends the session without deleting
                // the row; the same cookie is then refused.
                db.Sessions.Single(s => s.Token == cookie).ExpirationTime = System.DateTime.Now.AddMinutes(-1);
                db.SaveChanges();
            }
            Assert.Equal(HttpStatusCode.Unauthorized, _host.Client(cookie).GetAsync("api/Currency/Get").Result.StatusCode);
        }

        [Fact]
        public void ODataFilterAndCountOnGroupCodeMappings()
        {
            var admin = _host.Client(_host.LogIn());
            var method = "pm-" + System.Guid.NewGuid().ToString("N");
            var mapping = new JObject { ["PaymentMethod"] = method, ["GroupCode"] = "S1", ["ThirdParty"] = "tp", ["Description"] = "d", ["Status"] = true };
            // Posts the raw JObject as UTF-8 JSON and checks only for a success status.
            Assert.True(admin.PostAsync("api/GroupCodeMapping/AddGroupCodeMapping", new System.Net.Http.StringContent(mapping.ToString(), System.Text.Encoding.UTF8, "application/json")).Result.IsSuccessStatusCode);
            // $count=true adds @odata.count, which counts the filtered rows; the unique payment
            // method makes that count 1.
            var body = JObject.Parse(admin.GetStringAsync("odata/GroupCodeMapping?$filter=PaymentMethod eq '" + method + "'&$count=true").Result);
            Assert.Equal(1, (int)body["@odata.count"]);
            Assert.Equal("S1", (string)body["value"][0]["GroupCode"]);
        }
    }
}
