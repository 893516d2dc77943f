/*
 * Covers the admin-only settings through one client signed in with _host.LogIn(): the
 * point-of-purchase token, partner credentials, payment hosts, third parties and group-code
 * mappings. Records are named with a fresh Guid fragment so that repeated runs do not collide.
 * Each create, edit and delete step is followed by a read that checks its effect. The messages
 * asserted are the message keys the API returns.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MPPA.Tests.Web
{
    /// <summary>What only a global admin manages: integration settings, payment hosts, third parties, group codes.</summary>
    [Collection("Web")]
    public class SettingsTests
    {
        private readonly HostFixture _host;
        /// <summary>
        /// Built once per test instance from the admin login.
        /// </summary>
        private readonly HttpClient _admin;

        public SettingsTests(HostFixture host) { _host = host; _admin = host.Client(host.LogIn()); }

        /// <summary>
        /// Probes the point-of-purchase route with a random, unknown PopId, so the status shows
        /// only whether the token is accepted.
        /// </summary>
        private HttpStatusCode Pop(string token) => _host.Client(token).GetAsync("api/pop/none-" + Guid.NewGuid() + "/goods").Result.StatusCode;

        [Fact]
        public void SettingsHandOutTheRydTokenThatOpensOnlyThePointOfPurchase()
        {
            var token = (string)AdminApi.Get(_admin, "api/SettingsForAdmin/GetSettings")["Token"];
            Assert.False(string.IsNullOrEmpty(token));
            // A second read returns the same token, so GetSettings does not make a new one per
            // call.
            Assert.Equal(token, (string)AdminApi.Get(_admin, "api/SettingsForAdmin/GetSettings")["Token"]);
            Assert.Equal(HttpStatusCode.OK, Pop(token));
            // The same token is refused on an ordinary portal endpoint.
            Assert.Equal(HttpStatusCode.Unauthorized, _host.Client(token).GetAsync("api/Currency/Get").Result.StatusCode);
        }

        [Fact]
        public void RecreatedRydTokenReplacesTheOldOne()
        {
            var old = (string)AdminApi.Get(_admin, "api/SettingsForAdmin/GetSettings")["Token"];
            // RecreateRydToken is called with GET and answers with Status and the new Token.
            var created = AdminApi.Get(_admin, "api/SettingsForAdmin/RecreateRydToken");
            Assert.Equal("Success", (string)created["Status"]);
            Assert.NotEqual(old, (string)created["Token"]);
            // The old token stops working as soon as the new one exists.
            Assert.Equal(HttpStatusCode.Unauthorized, Pop(old));
            Assert.Equal(HttpStatusCode.OK, Pop((string)created["Token"]));
        }

        [Fact]
        public void PartnerCredentialsAreUpdated()
        {
            // Eight hex characters of a new Guid keep the stored values apart from earlier runs.
            var run = Guid.NewGuid().ToString("N").Substring(0, 8);
            AdminApi.Post(_admin, "api/SettingsForAdmin/UpdateCarEWallet", new { CarEWalletUsername = "cew-" + run, CarEWalletPassword = "cew-pw" });
            AdminApi.Post(_admin, "api/SettingsForAdmin/UpdateSmartlabDetails", new { SmartLabUserName = "sl-" + run, SmartLabPassword = "sl-pw", SmartlabLogo = "sl.png" });
            AdminApi.Post(_admin, "api/SettingsForAdmin/UpdateTwintDetails", new { TWINTUsername = "tw-" + run, TWINTPassword = "tw-pw" });
            // Only this update's response is checked; the other three are checked through
            // GetSettings below.
            Assert.True((bool)AdminApi.Post(_admin, "api/SettingsForAdmin/UpdateHujectDetails", new { HubjectLogo = "hb-" + run })["Success"]);

            var settings = AdminApi.Get(_admin, "api/SettingsForAdmin/GetSettings");
            // The keys are read in the same order as the expected values and compared pairwise.
            Assert.Equal(new[] { "cew-" + run, "sl-" + run, "sl.png", "tw-" + run, "hb-" + run },
                new[] { "CarEWalletUsername", "SmartLabUserName", "SmartlabLogo", "TWINTUsername", "HubjectLogo" }.Select(k => (string)settings[k]));
        }

        [Fact]
        public void PaymentHostsAreAddedEditedAndDeleted()
        {
            // A new mandator to link the host product's mandator code to.
            var mandator = (string)AdminApi.NewMandator(_admin)["Guid"];
            var host = new JObject
            {
                ["Name"] = "H8-" + Guid.NewGuid(), ["IP"] = "127.0.0.1", ["Port"] = 9100, ["TerminalID"] = "T1", ["MerchantID"] = "M1",
                ["ConnectionTimeOut"] = 5, ["RequestResponseTimeOut"] = 5,
                ["HostProducts"] = new JArray(new JObject { ["Description"] = "Diesel", ["HostCode"] = "01", ["MandatorsProduct"] = new JArray(new JObject { ["MandatorGuid"] = mandator, ["MandatorCode"] = "D1" }) })
            };
            // The new host's Guid comes back in the Message field of the create response.
            var guid = (string)AdminApi.Post(_admin, "odata/Hosts", host)["Message"];
            var read = AdminApi.Get(_admin, "odata/Hosts(" + guid + ")");
            Assert.Equal("D1", (string)read["HostProducts"].Single()["MandatorsProduct"].Single()["MandatorCode"]);

            // The same JObject is changed and sent whole with PUT: a new port, and the product
            // list emptied.
            host["Port"] = 9101;
            host["HostProducts"] = new JArray();
            Assert.Equal("hosts.EditedHostSuccessfully", (string)AdminApi.Call(_admin, HttpMethod.Put, "odata/Hosts(" + guid + ")", host)["Message"]);
            // The edit is checked through the host list rather than the single read.
            Assert.Equal(9101, (int)AdminApi.Get(_admin, "odata/Hosts").Single(h => (string)h["Guid"] == guid)["Port"]);

            Assert.Equal("hosts.DeletedHostSuccessfully", (string)AdminApi.Call(_admin, HttpMethod.Delete, "odata/Hosts(" + guid + ")")["Message"]);
            // After the delete, the Guid no longer appears in the host list.
            Assert.DoesNotContain(AdminApi.Get(_admin, "odata/Hosts"), h => (string)h["Guid"] == guid);
        }

        [Fact]
        public void ThirdPartiesAreAddedQueriedUpdatedAndDeleted()
        {
            // The app id is "tp8" plus eight hex characters, unique per run.
            var app = "tp8" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var body = new JObject { ["Username"] = "u", ["Password"] = "p", ["APIUrl"] = "http://127.0.0.1/", ["MobileApplicationId"] = app };
            Assert.Equal("thirdParty.SuccessAddMessage", (string)AdminApi.Post(_admin, "odata/ThirdParties", body)["Message"]);
            // Posting the same body a second time is refused as existing.
            Assert.Equal("thirdParty.ThirdPartyExists", (string)AdminApi.Post(_admin, "odata/ThirdParties", body)["Message"]);
            // The OData filter on the app id; this endpoint's response is used as an array
            // directly.
            var query = "odata/ThirdParties?$filter=MobileApplicationId eq '" + app + "'";
            var guid = (string)AdminApi.Get(_admin, query).Single()["Guid"];

            body["Username"] = "u2";
            Assert.Equal("thirdParty.SuccessEditMessage", (string)AdminApi.Call(_admin, HttpMethod.Put, "odata/ThirdParties(" + guid + ")", body)["Message"]);
            Assert.Equal("u2", (string)AdminApi.Get(_admin, query).Single()["Username"]);

            // A third party that a mandator has selected is deleted too.
            var selected = new { Functions = new[] { new { Name = "3rd." + app, MandatorGuid = "00000000-0000-0000-0000-000000000001", IsSelected = true } } };
            // Selects the third party for a fixed mandator Guid, as the function named "3rd." plus
            // the app id.
            Assert.True((bool)AdminApi.Post(_admin, "api/Function/ChangeStatusFunction", selected)["Success"]);
            Assert.Equal("thirdParty.SuccessDeleteMessage", (string)AdminApi.Call(_admin, HttpMethod.Delete, "odata/ThirdParties(" + guid + ")")["Message"]);
            Assert.Empty(AdminApi.Get(_admin, query));
            // GetAllThirdParties returns plain strings, and the deleted app id is no longer among
            // them.
            Assert.DoesNotContain(app, AdminApi.Get(_admin, "api/Function/GetAllThirdParties").Values<string>());
        }

        [Fact]
        public void GroupCodeMappingsAreAddedListedEditedAndDeleted()
        {
            var method = "pm8-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var body = new JObject { ["PaymentMethod"] = method, ["GroupCode"] = "G1", ["ThirdParty"] = "tp", ["Description"] = "d", ["Status"] = true };
            // success comes back as the string "true", not as a boolean.
            Assert.Equal("true", (string)AdminApi.Post(_admin, "api/GroupCodeMapping/AddGroupCodeMapping", body)["success"]);
            body["GroupCode"] = "g1";
            // Re-adding with only the case of the group code changed is refused, so "G1" and "g1"
            // count as the same code.
            Assert.Equal("groupCodeMapping.GroupCodeAlreadyExist", (string)AdminApi.Post(_admin, "api/GroupCodeMapping/AddGroupCodeMapping", body)["message"]);

            var query = "odata/GroupCodeMapping?$filter=PaymentMethod eq '" + method + "'";
            // The edit needs the record's Guid, which is read back through the filter and set on
            // the same body.
            body["Guid"] = AdminApi.Get(_admin, query)["value"].Single()["Guid"];
            body["GroupCode"] = "G2";
            Assert.Equal("true", (string)AdminApi.Post(_admin, "api/GroupCodeMapping/EditGroupCodeMapping", body)["success"]);
            Assert.Equal("G2", (string)AdminApi.Get(_admin, query)["value"].Single()["GroupCode"]);

            Assert.Equal("true", (string)AdminApi.Post(_admin, "api/GroupCodeMapping/DeleteGroupCodeMapping", new { Guid = body["Guid"] })["success"]);
            // After the delete, the filtered query's value array is empty.
            Assert.Empty(AdminApi.Get(_admin, query)["value"]);
        }
    }
}
