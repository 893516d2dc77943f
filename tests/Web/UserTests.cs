/*
 * Shared setup and helpers for the account and user tests, plus the UserTests class that uses
 * them. UserArea keeps static state for the whole process: on first use Setup creates one mandator
 * named after Run and a global admin user, and later calls only return the cached mandator guid
 * and staff login. UserArea's HTTP helpers go through Send, which GETs when no body is given and
 * otherwise POSTs compact JSON, and Read, which fails the test on a non-success status. Mail reads
 * the .eml files the SMTP sink writes under the run directory, so mail checks rely on the
 * mandator's SMTP settings pointing at that sink.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using com.selvenex.services.mppa.datamodel;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MPPA.Tests.Web
{
    /// <summary>
    /// What the account, user and registration tests share: a mandator of their own (mails to the SMTP sink of the
    /// settings, a mobile application id) made through odata/Mandators, a global admin of it ("staff"), users made
    /// through User/AddNewUserWithoutPassword + AdminEditPassword, and the mails the sink keeps.
    /// </summary>
    public static class UserArea
    {
        /// <summary>
        /// Every user made by NewUser gets this password; tests log in with it and read it back
        /// from the password mail.
        /// </summary>
        public const string Password = "Secret-Pass1";
        /// <summary>
        /// Eight hex characters drawn once per process; the mandator name, application id, contact
        /// address and global admin name all carry it, so they differ between runs.
        /// </summary>
        public static readonly string Run = Guid.NewGuid().ToString("N").Substring(0, 8);
        public static readonly string AppId = "app-" + Run;
        public static readonly string Contact = "contact-" + Run + "@example.com";
        /// <summary>
        /// Static, so the mandator and staff are made once and shared by every test class that uses
        /// UserArea; _staff stays null until setup has fully succeeded, which is what Setup loops
        /// on.
        /// </summary>
        static HostFixture _host;
        static string _mandatorGuid, _staff;

        /// <summary>
        /// Both accessors run Setup first, so either can be the first call.
        /// </summary>
        public static string MandatorGuid(HostFixture host) { Setup(host); return _mandatorGuid; }
        public static string Staff(HostFixture host) { Setup(host); return _staff; }

        /// <summary>Made with the seed's admin, whose website session other callers may replace meanwhile: retried.</summary>
        static void Setup(HostFixture host)
        {
            _host = host;
            // The loop ends as soon as _staff is set, so after the first success later calls do
            // nothing. Failures of attempts 1 to 7 are retried after 3 s; the filter lets the
            // exception of the eighth attempt escape and fail the test.
            for (var attempt = 1; _staff == null; attempt++)
            {
                try { MakeMandatorAndStaff(); }
                catch (Exception) when (attempt < 8) { Thread.Sleep(3000); }
            }
        }

        static void MakeMandatorAndStaff()
        {
            var name = "m" + Run;
            // Logs in as the seed's admin; the mandator is posted with the local sink's SMTP host
            // and port, password, registration and in-process mail templates, the first country
            // listed, the contact address and application id later tests check, and an empty
            // Functions list.
            var admin = _host.LogIn();
            Post(admin, "odata/Mandators", new JObject
            {
                ["Name"] = name, ["ShortName"] = name, ["Street"] = "Main 1", ["City"] = "Bern", ["ZipCode"] = "3000",
                ["Email"] = "m-" + Run + "@example.com", ["NumberOfDecimals"] = "2", ["CountryGuid"] = Get(admin, "odata/Countries")["value"][0]["Guid"], ["IsActive"] = true,
                ["ChangePasswordEmailSubject"] = "Password", ["ChangePasswordEmailBody"] = "Hello %n%: %p%%l%%d%",
                ["RegisterUserEmailSubject"] = "Welcome", ["RegisterUserEmailBody"] = "Welcome %n%",
                ["RegistrationInProcessEmailSubject"] = "In process", ["RegistrationInProcessEmailBody"] = "In process %n%",
                ["SmtpSender"] = "noreply@example.com", ["SmtpHost"] = "127.0.0.1", ["SmtpPort"] = int.Parse(HostFixture.Settings["MPPA_SMTP_PORT"]),
                ["ContactEmail"] = Contact, ["MobileApplicationId"] = AppId, ["ApplicationName"] = "App " + Run, ["Functions"] = new JArray()
            });
            // The guid is looked up by the unique name among all mandators, because the answer of
            // the OData post is not used.
            _mandatorGuid = (string)Get(admin, "api/User/GetMandators").First(m => (string)m["Name"] == name)["Guid"];
            var ga = "ga-" + Run + "@example.com";
            // _mandatorGuid is set before NewUser, which puts the global admin into this mandator;
            // _staff is that user's web login.
            NewUser(admin, ga, "Global Admin");
            _staff = _host.LogIn(ga, Password);
        }

        /// <summary>
        /// Looks up a role id by name among the roles the cookie's user sees, with
        /// AddOrRegisterUser false; First throws when no role has that name.
        /// </summary>
        public static string RoleId(string cookie, string roleName) =>
            (string)Post(cookie, "api/User/GetRoles", new JObject { ["AddOrRegisterUser"] = false }).First(r => (string)r["Name"] == roleName)["Id"];

        /// <summary>Makes a user of the area's mandator with the password Password; returns its id.</summary>
        public static string NewUser(string cookie, string userName, string role = "M-Commerce", string firstName = null)
        {
            // Creates the user without a password under the area's mandator, so _mandatorGuid must
            // already be set; the role defaults to M-Commerce.
            Post(cookie, "api/User/AddNewUserWithoutPassword", new JObject
            {
                ["Email"] = userName, ["UserName"] = userName, ["FirstName"] = firstName, ["LastName"] = "Tester", ["MandatorGuid"] = _mandatorGuid,
                ["IsActive"] = true, ["RoleGuid"] = RoleId(cookie, role), ["HasMobileAccess"] = true
            });
            // The user name alone is sent as the JSON body, a bare string, to get the new user's
            // id.
            var id = (string)Post(cookie, "api/User/GetUserInfoByUsername", userName)["Id"];
            // The admin then sets Password; success comes back as the string "true", and a
            // password mail to the user follows, which ChangesPasswordsFirstOwnAndWithoutMail
            // reads.
            Assert.Equal("true", (string)Post(cookie, "api/User/AdminEditPassword", new JObject { ["UserGuid"] = id, ["Password"] = Password, ["ConfirmPassword"] = Password })["success"]);
            return id;
        }

        public static string NewUserName(string prefix) => prefix + "-" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";

        /// <summary>
        /// A null body means GET; any other body is POSTed as compact JSON. cookie is handed to the
        /// host's client factory and is null for anonymous calls.
        /// </summary>
        public static HttpResponseMessage Send(string cookie, string path, JToken body = null) =>
            body == null ? _host.Client(cookie).GetAsync(path).Result
                : _host.Client(cookie).PostAsync(path, new StringContent(body.ToString(Newtonsoft.Json.Formatting.None), Encoding.UTF8, "application/json")).Result;

        public static JToken Post(string cookie, string path, JToken body) => Read(Send(cookie, path, body));
        public static JToken Get(string cookie, string path) => Read(Send(cookie, path));

        static JToken Read(HttpResponseMessage response)
        {
            var text = response.Content.ReadAsStringAsync().Result;
            // Fails the test on a non-success status, with status and body text as the message; an
            // empty body returns null rather than reaching JToken.Parse.
            Assert.True(response.IsSuccessStatusCode, response.StatusCode + " " + text);
            return text.Length == 0 ? null : JToken.Parse(text);
        }

        /// <summary>Mobile sign-in of a user on a device; returns the answer.</summary>
        public static JObject MobileLogIn(string user, string password, string imei)
        {
            // Sent without a cookie; tests read access_token and login from the answer.
            var body = new JObject { ["Username"] = user, ["Password"] = password, ["ComesFromWebsite"] = false, ["DeviceIMEI"] = imei };
            return (JObject)Post(null, "api/controllers/v2/account/LogIn", body);
        }

        /// <summary>The match of pattern in the newest mail the SMTP sink kept for this address (waiting up to 10 s).</summary>
        public static Match Mail(string to, string pattern)
        {
            var folder = Path.Combine(HostFixture.RunDir, "mail");
            // Matches a "To: " header at any line start that contains the address; the address is
            // escaped so dots in it match only dots.
            var header = new Regex("^To: .*" + Regex.Escape(to), RegexOptions.Multiline);
            for (var i = 0; i < 40; i++)
            {
                // Each try reads at most 300 files, those whose names sort last, keeps mails
                // addressed to to and returns the first match of pattern; 40 tries with 250 ms
                // pauses give the 10 s limit.
                var match = Directory.GetFiles(folder, "*.eml").OrderByDescending(f => f).Take(300).Select(File.ReadAllText)
                    .Where(m => header.IsMatch(m)).Select(m => Regex.Match(m, pattern)).FirstOrDefault(m => m.Success);
                if (match != null) return match;
                Thread.Sleep(250);
            }
            // Thrown as an xUnit failure so the report names the address and pattern.
            throw new Xunit.Sdk.XunitException("no mail to " + to + " matching " + pattern);
        }
    }

    [Collection("Web")]
    public class UserTests
    {
        private readonly HostFixture _host;
        private readonly string _staff;
        private readonly string _mandator;

        /// <summary>
        /// Every UserTests instance shares the one mandator and staff login made by UserArea.
        /// </summary>
        public UserTests(HostFixture host) { _host = host; _staff = UserArea.Staff(host); _mandator = UserArea.MandatorGuid(host); }

        static JToken Post(string cookie, string path, JToken body) => UserArea.Post(cookie, path, body);
        static JToken Get(string cookie, string path) => UserArea.Get(cookie, path);

        [Fact]
        public void LooksUpUsersOfAMandator()
        {
            var name = UserArea.NewUserName("look");
            // The new user is found by id, in its mandator's list and in the full list with role
            // M-Commerce, NewUser's default.
            var id = UserArea.NewUser(_staff, name);
            Assert.Equal(name, (string)Post(_staff, "api/User/GetUserInfo", id)["UserName"]);
            Assert.Contains(Post(_staff, "api/User/GetUsersByMandatorGuid", new JObject { ["MandatorGuid"] = _mandator }), u => (string)u["Id"] == id);
            Assert.Contains(Get(_staff, "api/User/GetAllUsers"), u => (string)u["Id"] == id && (string)u["RoleName"] == "M-Commerce");
        }

        [Fact]
        public void UsersWithoutCardLeaveTheListWhenACardIsAssigned()
        {
            var name = UserArea.NewUserName("card");
            var id = UserArea.NewUser(_staff, name);
            var byMandator = new JObject { ["MandatorGuid"] = _mandator };
            // A fresh user has no card, so it appears in both without-card lists.
            Assert.Contains(Post(_staff, "api/User/GetUsersByMandatorGuidWithoutCard", byMandator), u => (string)u["Id"] == id);
            Assert.Contains(Get(_staff, "api/User/GetAllUsersWithoutCard"), u => (string)u["Id"] == id);

            // Mobile access is granted and a new card assigned; the user then leaves the
            // mandator's without-card list.
            Post(_staff, "api/User/ManageMobileAccess", new JArray(new JObject { ["ModelId"] = id, ["HasMobileAccess"] = true }));
            var card = NewCard();
            Assert.True((bool)Post(_staff, "api/User/AssignCardsToUser", new JObject { ["UserGuid"] = id, ["SelectedCards"] = new JArray(card) })["Success"]);
            Assert.DoesNotContain(Post(_staff, "api/User/GetUsersByMandatorGuidWithoutCard", byMandator), u => (string)u["Id"] == id);

            // A mobile login with an IMEI derived from the user id gives a token whose
            // GetUserCards lists exactly the assigned card.
            var mobile = (string)UserArea.MobileLogIn(name, UserArea.Password, "imei-" + id)["access_token"];
            Assert.Equal(card, (string)Get(mobile, "api/User/GetUserCards").Single()["Guid"]);
        }

        /// <summary>A card of the area's mandator, on a new card type and layout.</summary>
        string NewCard()
        {
            // Ticks modulo 10^13 keep up to 13 digits after a leading 7; ticks 638000000012345678
            // give "712345678". This one value serves as type description, layout description, PAN
            // and number, and each new row is found by it below.
            var type = "7" + DateTime.UtcNow.Ticks % 10000000000000;
            Post(_staff, "api/CardLayout/AddCardType", new JObject { ["Description"] = type });
            using (var db = new MPPAEntities())
            {
                // The admin calls' answers are not used; the new rows are read back from the
                // database by description or PAN.
                var typeGuid = db.CardTypes.Single(t => t.Description == type).Guid;
                Post(_staff, "api/CardLayout/AddCardLayout", new JObject { ["CardTypeGuid"] = typeGuid, ["CardLayoutDescription"] = type, ["Number"] = 1, ["CardSettingsList"] = new JArray() });
                var layout = db.CardLayouts.Single(l => l.Description == type).Guid;
                Post(_staff, "odata/Cards", new JObject { ["PAN"] = type, ["Number"] = type, ["IsActive"] = true, ["RequestMileage"] = false, ["MandatorGuid"] = _mandator,
                    ["CardLayout"] = new JObject { ["CardLayoutGuid"] = layout, ["CardLayoutDescription"] = type } });
                return db.Cards.Single(c => c.PAN == type).Guid.ToString();
            }
        }

        [Fact]
        public void PermissionAndFunctionLookups()
        {
            // The global admin made in setup holds the User permissions/Delete permission; the
            // Admin mandator's web functions include News, while the area mandator, created with
            // an empty Functions list, has none.
            var id = (string)Post(_staff, "api/User/GetUserInfoByUsername", "ga-" + UserArea.Run + "@example.com")["Id"];
            Assert.Contains("User permissions/Delete", Post(_staff, "api/User/GetUserPermissions", id).Values<string>());
            var admin = (string)Get(_staff, "api/User/GetMandators").First(m => (string)m["Name"] == "Admin")["Guid"];
            Assert.Contains("News", Post(_staff, "api/User/GetUserFunctions?isMobile=false", admin).Values<string>());
            Assert.Empty(Post(_staff, "api/User/GetUserFunctions?isMobile=false", _mandator));
        }

        [Fact]
        public void LogInPreChecks()
        {
            var name = UserArea.NewUserName("pre");
            UserArea.NewUser(_staff, name);
            // Each check answers true for the new user and false for an unknown name built from
            // it.
            foreach (var check in new[] { "HasMobileAccess", "UserIsActive", "UserExists" })
            {
                Assert.True((bool)Get(_staff, "api/User/" + check + "?username=" + name));
                Assert.False((bool)Get(_staff, "api/User/" + check + "?username=nobody-" + name));
            }
            // IsValidMobileApplication accepts the area's application id for its mandator and
            // rejects another id.
            Assert.True((bool)Get(_staff, "api/User/IsValidMobileApplication?mobileApplicationId=" + UserArea.AppId + "&mandatorGuid=" + _mandator));
            Assert.False((bool)Get(_staff, "api/User/IsValidMobileApplication?mobileApplicationId=other&mandatorGuid=" + _mandator));
        }

        [Fact]
        public void EditsAndDeletesAUser()
        {
            var name = UserArea.NewUserName("edit");
            var id = UserArea.NewUser(_staff, name);
            // Edit body with the last name changed and mobile access switched off; it is reused
            // below for a second user.
            var edit = new JObject { ["Id"] = id, ["UserName"] = name, ["Email"] = name, ["LastName"] = "Edited", ["MandatorGuid"] = _mandator,
                ["RoleGuid"] = UserArea.RoleId(_staff, "M-Commerce"), ["IsActive"] = true, ["HasMobileAccess"] = false };
            Assert.Equal("true", (string)Post(_staff, "api/User/EditUserDetails", edit)["success"]);
            var user = Post(_staff, "api/User/GetUserInfo", id);
            Assert.Equal("Edited", (string)user["LastName"]);
            Assert.False((bool)user["HasMobileAccess"]);
            // Copying the body onto another user's id while keeping the first user's name is
            // refused with users.UniqueNameViolation.
            var other = new JObject(edit) { ["Id"] = UserArea.NewUser(_staff, UserArea.NewUserName("other")) };
            Assert.Equal("users.UniqueNameViolation", (string)Post(_staff, "api/User/EditUserDetails", other)["message"]);

            // After deletion UserExists no longer finds the name.
            Assert.Equal("users.SuccessDeleteUserMessage", (string)Post(_staff, "api/User/DeleteUser", id)["message"]);
            Assert.False((bool)Get(_staff, "api/User/UserExists?username=" + name));
        }

        [Fact]
        public void ChangesPasswordsFirstOwnAndWithoutMail()
        {
            var name = UserArea.NewUserName("pw");
            var id = UserArea.NewUser(_staff, name);
            // NewUser's password mail reads "Hello Tester: " followed by the password; Trim drops
            // the whitespace around it.
            Assert.Equal(UserArea.Password, UserArea.Mail(name, "Hello Tester: (.*)").Groups[1].Value.Trim());
            var web = _host.LogIn(name, UserArea.Password);
            // Builds one change body; the same new password goes into NewPassword and
            // ConfirmPassword.
            JObject Change(string old, string next) => new JObject { ["UserGuid"] = id, ["OldPassword"] = old, ["NewPassword"] = next, ["ConfirmPassword"] = next };

            // A wrong old password gives "wrong.oldpassword"; with the right one FirstEditPassword
            // succeeds, and EditPasswordWithoutEmailForWeb then changes it again.
            Assert.Equal("wrong.oldpassword", (string)Post(web, "api/User/FirstEditPassword", Change("Wrong-Pass1", "First-Pass2"))["message"]);
            Assert.Equal("true", (string)Post(web, "api/User/FirstEditPassword", Change(UserArea.Password, "First-Pass2"))["success"]);
            Assert.Equal("PASSWORD_CHANGED", (string)Post(web, "api/User/EditPasswordWithoutEmailForWeb", Change("First-Pass2", "Web-Pass3"))["Message"]);

            // A fresh web login proves the third password; EditPassword then mails the new one.
            web = _host.LogIn(name, "Web-Pass3");
            Assert.Equal("true", (string)Post(web, "api/User/EditPassword", Change("Web-Pass3", "Mail-Pass4"))["success"]);
            // The pattern requires "Mail" after the greeting, so the earlier mail carrying the
            // first password does not match.
            Assert.Equal("Mail-Pass4", UserArea.Mail(name, "Hello Tester: (Mail.*)").Groups[1].Value.Trim());

            // The last change runs through a mobile token; a mobile login with the fifth password
            // then succeeds.
            var mobile = (string)UserArea.MobileLogIn(name, "Mail-Pass4", "imei-" + id)["access_token"];
            Assert.Equal("PASSWORD_CHANGED", (string)Post(mobile, "api/User/EditPasswordWithoutEmail", Change("Mail-Pass4", "Mobile-Pass5"))["Message"]);
            Assert.Equal("success", (string)UserArea.MobileLogIn(name, "Mobile-Pass5", "imei-" + id)["login"]);
        }

        [Fact]
        public void RolesAndTheirPermissions()
        {
            // Roles get a random suffix and are placed above M-Commerce; adding the same name
            // twice gives profile.ExistingRole.
            var role = "role-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var below = UserArea.RoleId(_staff, "M-Commerce");
            Assert.Equal("true", (string)Post(_staff, "api/User/AddRole", new JObject { ["Name"] = role, ["HigherThanRoleId"] = below })["success"]);
            Assert.Equal("profile.ExistingRole", (string)Post(_staff, "api/User/AddRole", new JObject { ["Name"] = role, ["HigherThanRoleId"] = below })["message"]);
            var id = UserArea.RoleId(_staff, role);
            // The permission grid groups ModulePermissionGuid values by module; Pair picks one by
            // module and permission name and throws if it is absent.
            var grid = Post(_staff, "api/User/GetRolePermissionsByRoleId", id)["PermissionsModelList"];
            Guid Pair(string module, string permission) => (Guid)grid.First(m => (string)m["ModuleName"] == module)["PermissionGrouped"].First(p => (string)p["PermissionName"] == permission)["ModulePermissionGuid"];

            // EditRole with an unknown permission guid answers the string "false".
            Assert.Equal("false", (string)Post(_staff, "api/User/EditRole", new JObject { ["RoleGuid"] = id, ["RolePermissions"] = new JArray(new JObject { ["ModulePermissionGuid"] = Guid.NewGuid() }) })["success"]);
            // EditRole sets Users/View and AddRolePermission adds Cards/View; a user of the role
            // then has exactly these two, compared after sorting.
            Post(_staff, "api/User/EditRole", new JObject { ["RoleGuid"] = id, ["RolePermissions"] = new JArray(new JObject { ["ModulePermissionGuid"] = Pair("Users", "View") }) });
            Post(_staff, "api/User/AddRolePermission", new JObject { ["RoleGuid"] = id, ["ModulePermissionGuid"] = Pair("Cards", "View") });
            var user = UserArea.NewUser(_staff, UserArea.NewUserName("role"), role);
            Assert.Equal(new[] { "Cards/View", "Users/View" }, Post(_staff, "api/User/GetUserPermissions", user).Values<string>().OrderBy(p => p));

            // Deleting the role's permissions leaves its user with none.
            Post(_staff, "api/User/DeleteRolePermissionByRoleId", id);
            Assert.Empty(Post(_staff, "api/User/GetUserPermissions", user));

            // UpdateRole is a PUT, sent outside UserArea's helpers; the rename keeps the role id.
            var renamed = new JObject { ["Id"] = id, ["Name"] = role + "-x", ["HigherThanRoleId"] = below };
            var put = _host.Client(_staff).PutAsync("api/User/UpdateRole", new StringContent(renamed.ToString(), Encoding.UTF8, "application/json")).Result;
            Assert.Equal(HttpStatusCode.OK, put.StatusCode);
            Assert.Equal(id, UserArea.RoleId(_staff, role + "-x"));

            // A second role is added only to be deleted and then be missing from GetRoles.
            Post(_staff, "api/User/AddRole", new JObject { ["Name"] = role + "-d", ["HigherThanRoleId"] = below });
            Assert.Equal("true", (string)Post(_staff, "api/User/DeleteRole", UserArea.RoleId(_staff, role + "-d"))["success"]);
            Assert.DoesNotContain(Post(_staff, "api/User/GetRoles", new JObject { ["AddOrRegisterUser"] = false }), r => (string)r["Name"] == role + "-d");
        }

        [Fact]
        public void MandatorLookupsForForms()
        {
            // The test expects the mandator's customer name list to hold one entry, "Named
            // Tester", the first and last name of this user.
            UserArea.NewUser(_staff, UserArea.NewUserName("named"), firstName: "Named");
            Assert.Contains(Get(_staff, "api/User/GetMandators"), m => (string)m["Guid"] == _mandator);
            Assert.Equal(_mandator, (string)Post(_staff, "api/User/GetMandatorDetails", new JObject { ["ModelGuid"] = _mandator })["Guid"]);
            Assert.Equal("Named Tester", (string)Post(_staff, "api/User/GetCustomerNameByMandatorGuid", new JObject { ["ModelGuid"] = _mandator }).Single()["Customer"]);
            // GetApplicationName is called anonymously with the mandator name and returns the
            // application name set in setup.
            Assert.Equal("App " + UserArea.Run, (string)Post(null, "api/User/GetApplicationName", new JObject { ["Name"] = "m" + UserArea.Run }));
        }

        [Fact]
        public void ContactFormMailsTheMandatorContact()
        {
            var message = "Question " + Guid.NewGuid();
            // Sent anonymously with the area's application id; the mail reaches the mandator's
            // contact address with subject "Contact: Ann Lee" and the message later in its text.
            var sent = Post(null, "api/User/SendContactEmail", new JObject { ["FirstName"] = "Ann", ["LastName"] = "Lee", ["Email"] = "ann@example.com", ["Message"] = message, ["MobileApplicationId"] = UserArea.AppId });
            Assert.Equal("EMAIL_SENT", (string)sent["Message"]);
            Assert.True(UserArea.Mail(UserArea.Contact, "Subject: Contact: Ann Lee[\\s\\S]*" + message).Success);
        }

        [Fact]
        public void ODataListsUsersAndCustomersWithoutCard()
        {
            var name = UserArea.NewUserName("odata");
            var id = UserArea.NewUser(_staff, name);
            // OData filter on mandator and a UserName prefix, ordered by name; every returned user
            // must carry that prefix.
            var active = Get(_staff, "odata/ActiveUsers?$filter=MandatorGuid eq " + _mandator + " and startswith(UserName,'odata-')&$orderby=UserName");
            Assert.Contains(active, u => (string)u["Id"] == id);
            Assert.All(active, u => Assert.StartsWith("odata-", (string)u["UserName"]));
            var without = Get(_staff, "odata/CustomersWithoutCard?$filter=UserName eq '" + name + "'");
            Assert.Equal(id, (string)without.Single()["Id"]);
            // Even with $select=UserName the test expects the Id field in the result.
            Assert.Equal(id, (string)Get(_staff, "odata/ActiveUsers?$filter=UserName eq '" + name + "'&$select=UserName").Single()["Id"]);
        }

        [Fact]
        public void PermissionMandatorAndMobileSessionRules()
        {
            // A role holding only Users/View, given to a new user who then logs in on the web.
            var role = "viewer-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Post(_staff, "api/User/AddRole", new JObject { ["Name"] = role, ["HigherThanRoleId"] = UserArea.RoleId(_staff, "M-Commerce") });
            var id = UserArea.RoleId(_staff, role);
            var grid = Post(_staff, "api/User/GetRolePermissionsByRoleId", id)["PermissionsModelList"];
            var usersView = grid.First(m => (string)m["ModuleName"] == "Users")["PermissionGrouped"].First(p => (string)p["PermissionName"] == "View")["ModulePermissionGuid"];
            Post(_staff, "api/User/AddRolePermission", new JObject { ["RoleGuid"] = id, ["ModulePermissionGuid"] = usersView });
            var name = UserArea.NewUserName("viewer");
            UserArea.NewUser(_staff, name, role);
            var viewer = _host.LogIn(name, UserArea.Password);

            // missing permission → 403
            Assert.Equal(HttpStatusCode.Forbidden, UserArea.Send(viewer, "api/User/GetRolePermissionsByRoleId", id).StatusCode);
            // UserArea.Send is used here because Post would fail the test on these 403 answers.
            Assert.Equal(HttpStatusCode.Forbidden, UserArea.Send(viewer, "odata/CustomersWithoutCard").StatusCode);
            Assert.Equal(HttpStatusCode.Forbidden, UserArea.Send(viewer, "api/User/AddRolePermission", new JObject { ["RoleGuid"] = id, ["ModulePermissionGuid"] = usersView }).StatusCode);
            // The viewer's id is read with the staff login.
            var viewerId = (string)Post(_staff, "api/User/GetUserInfoByUsername", name)["Id"];
            Assert.Equal(HttpStatusCode.Forbidden, UserArea.Send(viewer, "api/User/ManageMobileAccess", new JArray(new JObject { ["ModelId"] = viewerId, ["HasMobileAccess"] = false })).StatusCode);
            Assert.Equal(HttpStatusCode.Forbidden, UserArea.Send(viewer, "api/User/AssignCardsToUser", new JObject { ["UserGuid"] = viewerId, ["SelectedCards"] = new JArray() }).StatusCode);
            // another mandator's users → 403, its own → 200
            var admin = (string)Get(_staff, "api/User/GetMandators").First(m => (string)m["Name"] == "Admin")["Guid"];
            Assert.Equal(HttpStatusCode.Forbidden, UserArea.Send(viewer, "api/User/GetUsersByMandatorGuid", new JObject { ["MandatorGuid"] = admin }).StatusCode);
            Assert.Equal(HttpStatusCode.OK, UserArea.Send(viewer, "api/User/GetUsersByMandatorGuid", new JObject { ["MandatorGuid"] = _mandator }).StatusCode);
        }
    }
}
