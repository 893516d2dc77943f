/*
 * Tests the mandator admin routes against the running host: adding and editing mandators, listing
 * them per role, switching a mandator's functions, and the permission and ownership refusals.
 * AdminApi provides the shared pieces: JSON calls that assert success, a complete mandator body,
 * direct database reads, a signed-in user whose role holds only chosen Mandators permissions, and
 * a count of lines in the card-import call log. Changes that must reach card import are checked by
 * reading that count first and then polling until it rises.
 */
using System;
using System.IO;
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
    /// <summary>JSON calls and shared data of the mandator, settings and images tests.</summary>
    internal static class AdminApi
    {
        /// <summary>
        /// Sends body as JSON when one is given and returns the response whatever its status, which
        /// the 403 checks rely on.
        /// </summary>
        public static HttpResponseMessage Send(HttpClient client, HttpMethod method, string path, object body = null)
        {
            var request = new HttpRequestMessage(method, path);
            if (body != null) request.Content = new StringContent(JToken.FromObject(body).ToString(), Encoding.UTF8, "application/json");
            return client.SendAsync(request).Result;
        }

        /// <summary>
        /// Fails the test on any non-success status, putting the path, status and body in the
        /// message; an empty body returns null instead of being parsed.
        /// </summary>
        public static JToken Call(HttpClient client, HttpMethod method, string path, object body = null)
        {
            var response = Send(client, method, path, body);
            var text = response.Content.ReadAsStringAsync().Result;
            Assert.True(response.IsSuccessStatusCode, path + ": " + response.StatusCode + " " + text);
            return text.Length == 0 ? null : JToken.Parse(text);
        }

        public static JToken Get(HttpClient client, string path) => Call(client, HttpMethod.Get, path);
        public static JToken Post(HttpClient client, string path, object body) => Call(client, HttpMethod.Post, path, body);

        /// <summary>
        /// Holds every field the add form needs; the SMTP port comes from the settings, and the
        /// country guid is read from the database, so a Switzerland row must exist.
        /// </summary>
        public static JObject MandatorBody(string name) => new JObject
        {
            ["Name"] = name, ["ShortName"] = "S" + name, ["Street"] = "Main 1", ["City"] = "Bern", ["ZipCode"] = "3000",
            ["Email"] = "m@example.com", ["NumberOfDecimals"] = "2", ["IsActive"] = true, ["SmtpSender"] = "noreply@example.com",
            ["SmtpHost"] = "127.0.0.1", ["SmtpPort"] = int.Parse(HostFixture.Settings["MPPA_SMTP_PORT"]),
            ["CountryGuid"] = Db(db => db.Countries.Single(c => c.Name == "Switzerland").Guid),
            ["ChangePasswordEmailSubject"] = "s", ["ChangePasswordEmailBody"] = "b", ["RegisterUserEmailSubject"] = "s",
            ["RegisterUserEmailBody"] = "b", ["RegistrationInProcessEmailSubject"] = "s", ["RegistrationInProcessEmailBody"] = "b"
        };

        /// <summary>Adds a mandator through odata/Mandators; returns it as listed.</summary>
        public static JToken NewMandator(HttpClient admin)
        {
            // A random 12-hex-digit suffix keeps names unique, since adding a name that already
            // exists is answered MandatorExists.
            var name = "M8-" + Guid.NewGuid().ToString("N").Substring(0, 12);
            Assert.Equal("mandators.SuccessAddMessage", (string)Post(admin, "odata/Mandators", MandatorBody(name))["Message"]);
            // The generated name holds no quote, so it can be placed in the filter as is; Single
            // fails unless exactly one mandator matches.
            return Get(admin, "odata/Mandators?$filter=Name eq '" + name + "'").Single();
        }

        /// <summary>
        /// Opens a context for one read and disposes it on return, so read must produce a finished
        /// value rather than a deferred query.
        /// </summary>
        public static T Db<T>(Func<MPPAEntities, T> read) { using (var db = new MPPAEntities()) return read(db); }

        /// <summary>Signs in a new user of the mandator whose role has only the given Mandators permissions.</summary>
        public static HttpClient MandatorUser(HostFixture host, HttpClient admin, string mandator, params string[] permissions)
        {
            // The same random name is used for the role and, with a domain appended, as the user
            // name.
            var name = "mand8-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // The role is placed above M-Commerce by that role's id; the new role's id is then
            // read back by name from the database.
            Post(admin, "api/User/AddRole", new { Name = name, HigherThanRoleId = Db(db => db.AspNetRoles.Single(r => r.Name == "M-Commerce").Id) });
            var roleId = Db(db => db.AspNetRoles.Single(r => r.Name == name).Id);
            foreach (var permission in permissions)
                Post(admin, "api/User/AddRolePermission", new { RoleGuid = roleId, ModulePermissionGuid = Db(db => db.ModulePermissions.Single(mp => mp.Module.Name == "Mandators" && mp.Permission.Name == permission).Guid) });
            name += "@example.com";
            // The user is created without a password, is given one through AdminEditPassword and
            // is then signed in for a session cookie.
            Post(admin, "api/User/AddNewUserWithoutPassword", new { Email = name, UserName = name, LastName = "Tester", MandatorGuid = mandator, IsActive = true, RoleGuid = roleId });
            Post(admin, "api/User/AdminEditPassword", new { UserGuid = Db(db => db.AspNetUsers.Single(u => u.UserName == name).Id), Password = "Mand8-Pass1", ConfirmPassword = "Mand8-Pass1" });
            return host.Client(host.LogIn(name, "Mand8-Pass1"));
        }

        /// <summary>How many times the card-import stand-in was told operation.</summary>
        public static int CardImportCalls(string operation)
        {
            var log = Path.Combine(HostFixture.RunDir, "cardimport", "calls.log");
            // Counts lines ending in a tab followed by the operation name; a missing log counts as
            // zero.
            return File.Exists(log) ? File.ReadAllLines(log).Count(l => l.EndsWith("\t" + operation)) : 0;
        }

        /// <summary>Waits up to 10 s until the card-import stand-in was told operation more than before times.</summary>
        public static void AssertCardImportTold(string operation, int before)
        {
            // Polls up to 40 times, 250 ms apart, for at most 10 s; the final assert reads the
            // count again, so a call logged during the last sleep still passes.
            for (var i = 0; i < 40 && CardImportCalls(operation) <= before; i++) Thread.Sleep(250);
            Assert.True(CardImportCalls(operation) > before, operation + " not told");
        }
    }

    [Collection("Web")]
    public class MandatorTests
    {
        private readonly HostFixture _host;
        private readonly HttpClient _admin;

        /// <summary>
        /// _admin is signed in as the admin user from the settings.
        /// </summary>
        public MandatorTests(HostFixture host) { _host = host; _admin = host.Client(host.LogIn()); }

        [Fact]
        public void AddMandatorStoresItAndUpdatesTheFileWatchers()
        {
            // The count is taken before the add, so calls logged earlier by other tests do not
            // satisfy the wait.
            var before = AdminApi.CardImportCalls("UpdateCardImportFileWatchers");
            var mandator = AdminApi.NewMandator(_admin);
            Assert.Equal("Switzerland", (string)mandator["CountryName"]);
            AdminApi.AssertCardImportTold("UpdateCardImportFileWatchers", before);

            var twice = AdminApi.MandatorBody((string)mandator["Name"]);
            // A second add under the same name comes back as a success status whose Message is
            // MandatorExists.
            Assert.Equal("mandators.MandatorExists", (string)AdminApi.Post(_admin, "odata/Mandators", twice)["Message"]);
        }

        [Fact]
        public void EditMandatorChangesItAndUpdatesTheFileWatchers()
        {
            var mandator = AdminApi.NewMandator(_admin);
            var body = AdminApi.MandatorBody((string)mandator["Name"]);
            // The PUT carries the guid in the body rather than the URL; only City differs from the
            // stored values.
            body["Guid"] = mandator["Guid"];
            body["City"] = "Basel";
            var before = AdminApi.CardImportCalls("UpdateCardImportFileWatchers");
            Assert.Equal("mandators.SuccessEditMessage", (string)AdminApi.Call(_admin, HttpMethod.Put, "odata/Mandators", body)["Message"]);
            Assert.Equal("Basel", (string)AdminApi.Get(_admin, "odata/Mandators(" + mandator["Guid"] + ")")["City"]);
            AdminApi.AssertCardImportTold("UpdateCardImportFileWatchers", before);
        }

        [Fact]
        public void GlobalAdminQueriesAllMandatorsOthersSeeTheirOwn()
        {
            var mandator = AdminApi.NewMandator(_admin);
            // The admin sees both the Admin mandator and the new one; in descending name order the
            // new name, which starts with M, comes first.
            var all = AdminApi.Get(_admin, "odata/Mandators?$filter=Name eq 'Admin' or Name eq '" + mandator["Name"] + "'&$orderby=Name desc");
            Assert.Equal(new[] { (string)mandator["Name"], "Admin" }, all.Select(m => (string)m["Name"]));

            var viewer = AdminApi.MandatorUser(_host, _admin, (string)mandator["Guid"], "View");
            // Even with a filter for Admin, a user of the new mandator gets back only its own
            // mandator.
            var own = AdminApi.Get(viewer, "odata/Mandators?$filter=Name eq 'Admin'");
            Assert.Equal((string)mandator["Guid"], (string)own.Single()["Guid"]);
        }

        [Fact]
        public void FunctionsOfAMandatorAreSwitchedAndTheAssignTimersUpdated()
        {
            var mandator = (string)AdminApi.NewMandator(_admin)["Guid"];
            // CarEWallet must be among the functions that can be granted.
            Assert.Contains(AdminApi.Get(_admin, "api/Function/GetAllFunctionsPermissions"), f => (string)f["Name"] == "CarEWallet");
            var before = AdminApi.CardImportCalls("UpdateAssignUserTimers");
            // Switching functions on must make the card-import service update its assign-user
            // timers.
            var change = new { Functions = new[] { new { Name = "CarEWallet", MandatorGuid = mandator, IsSelected = true }, new { Name = "News", MandatorGuid = mandator, IsSelected = true } } };
            Assert.Equal("FUNCTIONS_CHANGED", (string)AdminApi.Post(_admin, "api/Function/ChangeStatusFunction", change)["Message"]);
            AdminApi.AssertCardImportTold("UpdateAssignUserTimers", before);

            var selected = AdminApi.Post(_admin, "api/Function/GetAllFunctions", new { ModelGuid = mandator }).Where(f => (bool)f["IsSelected"]);
            // Only the two functions switched on are selected for the new mandator; the names are
            // sorted so the listing order does not matter.
            Assert.Equal(new[] { "CarEWallet", "News" }, selected.Select(f => (string)f["Name"]).OrderBy(n => n));
        }

        [Fact]
        public void TransactionPermissionsFollowTheMandatorsFunctions()
        {
            var mandator = (string)AdminApi.NewMandator(_admin)["Guid"];
            var app = "tp8" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // Registers a third party whose application id then serves as a function named "3rd."
            // followed by that id.
            AdminApi.Post(_admin, "odata/ThirdParties", new { Username = "u", Password = "p", APIUrl = "http://127.0.0.1/", MobileApplicationId = app });
            Assert.Contains(app, AdminApi.Get(_admin, "api/Function/GetAllThirdParties").Values<string>());

            // A new mandator starts without the CarEWallet permission.
            Assert.False((bool)AdminApi.Post(_admin, "api/Function/TransactionsPermissions", new { ModelGuid = mandator })["CarEWalletPermission"]);
            var change = new { Functions = new[] { new { Name = "CarEWallet", MandatorGuid = mandator, IsSelected = true }, new { Name = "3rd." + app, MandatorGuid = mandator, IsSelected = true } } };
            AdminApi.Post(_admin, "api/Function/ChangeStatusFunction", change);
            var permissions = AdminApi.Post(_admin, "api/Function/TransactionsPermissions", new { ModelGuid = mandator });
            Assert.True((bool)permissions["CarEWalletPermission"]);
            // ThirdPartyList must hold exactly the one third party switched on for this mandator.
            Assert.Equal(new[] { app }, permissions["ThirdPartyList"].Values<string>());
        }

        [Fact]
        public void CountriesAndCurrenciesForTheMandatorFormsAreSorted()
        {
            var add = AdminApi.Get(_admin, "api/Country/GetCountriesForAddMandator").Select(c => (string)c["Name"]).ToList();
            // The list must already be in name order and contain these three countries in that
            // order.
            Assert.Equal(add.OrderBy(n => n), add);
            Assert.Equal(new[] { "Austria", "Germany", "Switzerland" }, add.Where(n => n == "Austria" || n == "Germany" || n == "Switzerland"));
            // The edit form must get the same country list as the add form.
            Assert.Equal(add, AdminApi.Get(_admin, "api/Country/GetCountriesForEditMandator").Select(c => (string)c["Name"]));

            // Reads the currencies with a fresh admin session and checks only that EUR comes
            // before CHF, not the whole order.
            var currencies = AdminApi.Get(_host.Client(_host.LogIn()), "api/Currency/Get").Select(c => (string)c["Code"]).ToList();
            Assert.True(currencies.IndexOf("EUR") < currencies.IndexOf("CHF"), "sorted by Value: Euro before Swiss franc");
        }

        [Fact]
        public void SessionPermissionAndMandatorRules()
        {
            // missing permission → 403
            var own = (string)AdminApi.NewMandator(_admin)["Guid"];
            // A user whose role holds no Mandators permission is refused on listing, on the
            // edit-form countries and on logo upload.
            var none = AdminApi.MandatorUser(_host, _admin, own);
            Assert.Equal(HttpStatusCode.Forbidden, none.GetAsync("odata/Mandators").Result.StatusCode);
            Assert.Equal(HttpStatusCode.Forbidden, none.GetAsync("api/Country/GetCountriesForEditMandator").Result.StatusCode);
            Assert.Equal(HttpStatusCode.Forbidden, none.PostAsync("api/Images/UploadLogo", new MultipartFormDataContent()).Result.StatusCode);
            // View and Update together still do not open the add-form countries, the function
            // permission list or creating a mandator.
            var viewer = AdminApi.MandatorUser(_host, _admin, own, "View", "Update");
            Assert.Equal(HttpStatusCode.Forbidden, viewer.GetAsync("api/Country/GetCountriesForAddMandator").Result.StatusCode);
            Assert.Equal(HttpStatusCode.Forbidden, viewer.GetAsync("api/Function/GetAllFunctionsPermissions").Result.StatusCode);
            Assert.Equal(HttpStatusCode.Forbidden, AdminApi.Send(viewer, HttpMethod.Post, "odata/Mandators", AdminApi.MandatorBody("M8-" + Guid.NewGuid().ToString("N").Substring(0, 12))).StatusCode);

            // not a global admin → 403
            Assert.Equal(HttpStatusCode.Forbidden, AdminApi.Send(viewer, HttpMethod.Post, "api/Function/ChangeStatusFunction", new { Functions = new[] { new { Name = "News", MandatorGuid = own, IsSelected = true } } }).StatusCode);
            // Each of these admin-only settings and OData routes refuses the viewer with 403.
            foreach (var path in new[] { "api/SettingsForAdmin/GetSettings", "api/SettingsForAdmin/RecreateRydToken", "odata/Hosts", "odata/ThirdParties", "odata/GroupCodeMapping" })
                Assert.Equal(HttpStatusCode.Forbidden, viewer.GetAsync(path).Result.StatusCode);
            // The guid is random; only the 403 status is checked.
            Assert.Equal(HttpStatusCode.Forbidden, AdminApi.Send(viewer, HttpMethod.Post, "api/GroupCodeMapping/DeleteGroupCodeMapping", new { Guid = Guid.NewGuid() }).StatusCode);

            // another mandator's data → 403
            var admin = AdminApi.Db(db => db.Mandators.Single(m => m.Name == "Admin").Guid);
            // The viewer may read its own mandator but not the Admin mandator.
            Assert.Equal(HttpStatusCode.OK, viewer.GetAsync("odata/Mandators(" + own + ")").Result.StatusCode);
            Assert.Equal(HttpStatusCode.Forbidden, viewer.GetAsync("odata/Mandators(" + admin + ")").Result.StatusCode);
            var edit = AdminApi.MandatorBody("Admin");
            edit["Guid"] = admin;
            Assert.Equal(HttpStatusCode.Forbidden, AdminApi.Send(viewer, HttpMethod.Put, "odata/Mandators", edit).StatusCode);
            // Reading the name back from the database confirms that the refused PUT changed
            // nothing.
            Assert.Equal("Admin", AdminApi.Db(db => db.Mandators.Single(m => m.Guid == admin).Name));
        }
    }
}
