/*
 * Drives the portal's endpoints for cards, card layouts, card types and card imports over HTTP,
 * and checks the outcome through further calls and directly in the database through MPPAEntities.
 * xUnit builds a new instance for each test, so the constructor signs in as the admin every time.
 * Only the first instance creates the mandator, card type and layout, and the static Guids make
 * these shared by every test in the class. Call sends one request with a cookie, asserts the
 * status and parses the JSON answer. NewUser, NewCard and CardBody build each test's users and
 * cards on that mandator, and mail the program sends is read back from .eml files in the run
 * folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using com.selvenex.services.mppa.datamodel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MPPA.Tests.Web
{
    /// <summary>Cards, card layouts, card types and card imports (issue 10), on a mandator of their own whose
    /// SMTP host is the sink, made through the portal's endpoints by the seed's global admin.</summary>
    [Collection("Web")]
    public class CardTests
    {
        private readonly HostFixture _host;
        private readonly string _admin;
        /// <summary>
        /// Static, so what the first instance creates is reused by later instances; Guid.Empty
        /// means nothing has been created yet.
        /// </summary>
        private static Guid _mandator, _layout;

        public CardTests(HostFixture host)
        {
            _host = host;
            // With no arguments, LogIn signs in with the MPPA_ADMIN_USER and MPPA_ADMIN_PASSWORD
            // settings and returns the ASP_COOKIE value.
            _admin = host.LogIn();
            // A later instance stops here and keeps the mandator and layout made by the first one.
            if (_mandator != Guid.Empty) return;
            // "Cards " is six characters, so Substring(6, 8) takes the first eight hex digits of
            // the Guid: "Cards 1a2b3c4d-…" gives ShortName "c1a2b3c4d" and card type "T1a2b3c4d".
            var name = "Cards " + Guid.NewGuid();
            Call(_admin, "POST", "odata/Mandators", new
            {
                Name = name, ShortName = "c" + name.Substring(6, 8), IsActive = true, Street = "s", City = "c", ZipCode = "1000", Email = "m@127.0.0.1", NumberOfDecimals = 2,
                CountryGuid = Db(db => db.Countries.First().Guid), SmtpHost = "127.0.0.1", SmtpPort = int.Parse(HostFixture.Settings["MPPA_SMTP_PORT"]), SmtpSender = "cards@127.0.0.1",
                RegisterUserEmailSubject = "Your card", RegisterUserEmailBody = "Dear %n%, your user is %u%", ChangePasswordEmailSubject = "Password", ChangePasswordEmailBody = "%p%",
                RegistrationInProcessEmailSubject = "Registration", RegistrationInProcessEmailBody = "-"
            });
            // The POST's answer is not read. The new mandator's Guid is found by its unique name
            // instead.
            _mandator = Db(db => db.Mandators.Single(m => m.Name == name).Guid);
            _layout = NewLayout(NewCardType("T" + name.Substring(6, 8)), name);
        }

        /// <summary>
        /// Serializes body with Json.NET and sends it with the given cookie, blocking on .Result.
        /// It asserts the expected status (200 unless given), using the status and answer text as
        /// the failure message, and returns the parsed object or array.
        /// </summary>
        private JToken Call(string cookie, string method, string path, object body = null, HttpStatusCode expected = HttpStatusCode.OK)
        {
            var request = new HttpRequestMessage(new HttpMethod(method), path);
            // Without a body the request carries no content, which is how GETs are sent.
            if (body != null) request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            var response = _host.Client(cookie).SendAsync(request).Result;
            var text = response.Content.ReadAsStringAsync().Result;
            Assert.True(expected == response.StatusCode, response.StatusCode + ": " + text);
            // An empty answer gives null rather than a parse error.
            return text.Length == 0 ? null : JToken.Parse(text);
        }

        /// <summary>
        /// Opens a new context for each read and disposes it afterwards, so each read starts from
        /// an empty context and sees what the program has committed so far.
        /// </summary>
        private static T Db<T>(Func<MPPAEntities, T> read) { using (var db = new MPPAEntities()) return read(db); }

        private Guid NewCardType(string description)
        {
            // The answer's "success" is compared as text with "true". The new type's Guid is then
            // found in GetCardTypes by its description, which is why callers make descriptions
            // unique.
            Assert.Equal("true", (string)Call(_admin, "POST", "api/CardLayout/AddCardType", new { Description = description })["success"]);
            return (Guid)Call(_admin, "GET", "api/CardLayout/GetCardTypes").Single(t => (string)t["Description"] == description)["Guid"];
        }

        private Guid NewLayout(Guid cardType, string description)
        {
            // Posts two settings, Luhn (position 19, length 1) and CardNo (position 7, length 12).
            // GetCardLayout later lists them as CardNo then Luhn, the reverse of the order sent.
            // The layout's Guid is then read from the database by its description.
            Assert.Equal("true", (string)Call(_admin, "POST", "api/CardLayout/AddCardLayout", new
            { CardTypeGuid = cardType, CardLayoutDescription = description, Number = 1, CardSettingsList = new[] { new { Description = "Luhn", Position = 19, Length = 1 }, new { Description = "CardNo", Position = 7, Length = 12 } } })["success"]);
            return Db(db => db.CardLayouts.Single(l => l.Description == description).Guid);
        }

        /// <summary>A user of the mandator made by the portal (role, mobile access), with a password set by the admin.</summary>
        private string NewUser(string role = "M-Commerce", Guid? mandator = null)
        {
            // Format "N" gives 32 hex digits with no hyphens, and the first 12 make the user name
            // new for each call.
            var userName = "card" + Guid.NewGuid().ToString("N").Substring(0, 12) + "@127.0.0.1";
            // The user is added without a password. The role's Id is looked up by its name, and
            // the mandator defaults to the class's own.
            Call(_admin, "POST", "api/User/AddNewUserWithoutPassword", new
            { Email = userName, UserName = userName, FirstName = "Carla", LastName = "Cardholder", MandatorGuid = mandator ?? _mandator, IsActive = true, HasMobileAccess = true, RoleGuid = Db(db => db.AspNetRoles.Single(r => r.Name == role).Id) });
            var id = Db(db => db.AspNetUsers.Single(u => u.UserName == userName).Id);
            // The admin then sets the password Card-Pass-1, which the tests use to sign in as this
            // user.
            Assert.Equal("true", (string)Call(_admin, "POST", "api/User/AdminEditPassword", new { UserGuid = id, Password = "Card-Pass-1", ConfirmPassword = "Card-Pass-1" })["success"]);
            return userName;
        }

        private static string UserId(string userName) { return Db(db => db.AspNetUsers.Single(u => u.UserName == userName).Id); }

        /// <summary>
        /// Sends the same value as PAN and Number. With no userName, UsersList is empty; otherwise
        /// the one user is given by their AspNetUsers Id.
        /// </summary>
        private object CardBody(string number, string userName = null, Guid? systemType = null, Guid? mandator = null)
        {
            return new
            {
                PAN = number, Number = number, IsActive = true, RequestMileage = false, MandatorGuid = mandator ?? _mandator, CardSystemTypesID = systemType,
                CardLayout = new { CardLayoutGuid = _layout, CardLayoutDescription = "-" },
                UsersList = userName == null ? new object[0] : new object[] { new { UserId = UserId(userName), LastName = "Cardholder" } }
            };
        }

        private Guid NewCard(string userName = null, Guid? systemType = null)
        {
            // "70771" plus 12 hex digits makes a 17-character number that differs for each card.
            var number = "70771" + Guid.NewGuid().ToString("N").Substring(0, 12);
            // The card add answers "Success" as a boolean, unlike the layout endpoints' "success"
            // text.
            Assert.True((bool)Call(_admin, "POST", "odata/Cards", CardBody(number, userName, systemType))["Success"]);
            return Db(db => db.Cards.Single(c => c.Number == number).Guid);
        }

        [Fact]
        public void CardLayoutsAreAddedReadEditedAndDeleted()
        {
            // "Layout " is seven characters, so Substring(7, 8) takes the Guid's first eight hex
            // digits for the card type.
            var description = "Layout " + Guid.NewGuid();
            var layout = NewLayout(NewCardType("L" + description.Substring(7, 8)), description);
            Assert.Contains(Call(_admin, "GET", "api/CardLayout/GetCardLayouts"), l => (Guid)l["CardLayoutGuid"] == layout && (string)l["CardLayoutDescription"] == description);
            // GetCardLayout takes the bare layout Guid as its JSON body.
            var read = Call(_admin, "POST", "api/CardLayout/GetCardLayout", layout);
            Assert.Equal(new[] { "CardNo", "Luhn" }, read["CardSettingsList"].Select(s => (string)s["Description"]));
            // A second layout with an existing description is refused with the message key
            // cardLayouts.descriptionExist, even with an empty settings list.
            Assert.Equal("cardLayouts.descriptionExist", (string)Call(_admin, "POST", "api/CardLayout/AddCardLayout", new { CardTypeGuid = read["CardTypeGuid"], CardLayoutDescription = description, CardSettingsList = new object[0] })["message"]);

            // The layout read back is changed in place and posted whole to EditCardLayout.
            read["CardLayoutDescription"] = description + " v2";
            read["Number"] = 2;
            // Replaces both settings with one new CardIssuer setting under a fresh Guid. The
            // Single on the edited layout checks that only this setting remains.
            read["CardSettingsList"] = new JArray(new JObject { ["Guid"] = Guid.NewGuid(), ["CardLayoutsGuid"] = layout, ["Description"] = "CardIssuer", ["Position"] = 1, ["Length"] = 6 });
            Assert.Equal("true", (string)Call(_admin, "POST", "api/CardLayout/EditCardLayout", read)["success"]);
            var edited = Call(_admin, "POST", "api/CardLayout/GetCardLayout", layout);
            Assert.Equal(description + " v2", (string)edited["CardLayoutDescription"]);
            Assert.Equal(2, (int)edited["Number"]);
            Assert.Equal(6, (int)edited["CardSettingsList"].Single()["Length"]);

            // DeleteCardLayout, like GetCardLayout, takes the bare Guid as its body.
            Assert.Equal("true", (string)Call(_admin, "POST", "api/CardLayout/DeleteCardLayout", layout)["success"]);
            Assert.DoesNotContain(Call(_admin, "GET", "api/CardLayout/GetCardLayouts"), l => (Guid)l["CardLayoutGuid"] == layout);
        }

        [Fact]
        public void CardTypesAreAddedEditedAndDeleted()
        {
            var description = "T" + Guid.NewGuid().ToString("N").Substring(0, 12);
            var type = NewCardType(description);
            // EditCardType finds the type by its Guid and replaces its description.
            Assert.Equal("true", (string)Call(_admin, "POST", "api/CardLayout/EditCardType", new { Guid = type, Description = description + "e" })["success"]);
            Assert.Contains(Call(_admin, "GET", "api/CardLayout/GetCardTypes"), t => (Guid)t["Guid"] == type && (string)t["Description"] == description + "e");
            // DeleteCardType is called with the DELETE method and the Guid as its body.
            Assert.Equal("true", (string)Call(_admin, "DELETE", "api/CardLayout/DeleteCardType", type)["success"]);
            Assert.DoesNotContain(Call(_admin, "GET", "api/CardLayout/GetCardTypes"), t => (Guid)t["Guid"] == type);
        }

        [Fact]
        public void CardLayoutSettingsAreAddedEditedAndDeleted()
        {
            var description = "S" + Guid.NewGuid().ToString("N").Substring(0, 12);
            // The setting is added to the shared layout, so its description is made unique to tell
            // it from other tests' settings.
            Assert.Equal("true", (string)Call(_admin, "POST", "api/CardLayout/AddCardLayoutSettings", new { CardLayoutsGuid = _layout, Description = description, Position = 30, Length = 4 })["success"]);
            // GetCardLayoutSettings lists the settings of every layout, so the new one is picked
            // out by its description.
            var setting = Call(_admin, "GET", "api/CardLayout/GetCardLayoutSettings").Single(s => (string)s["Description"] == description);
            setting["Length"] = 5;
            // The setting read back is sent whole with only Length changed, from 4 to 5.
            Assert.Equal("true", (string)Call(_admin, "POST", "api/CardLayout/EditCardLayoutSettings", setting)["success"]);
            Assert.Contains(Call(_admin, "POST", "api/CardLayout/GetCardLayout", _layout)["CardSettingsList"], s => (string)s["Description"] == description && (int)s["Length"] == 5);
            Assert.Equal("true", (string)Call(_admin, "DELETE", "api/CardLayout/DeleteCardLayoutSettings", setting["Guid"])["success"]);
            Assert.DoesNotContain(Call(_admin, "GET", "api/CardLayout/GetCardLayoutSettings"), s => (string)s["Description"] == description);
            // After the delete, editing or deleting the same setting answers status 200 with
            // "success" "false", not an error status.
            Assert.Equal("false", (string)Call(_admin, "POST", "api/CardLayout/EditCardLayoutSettings", setting)["success"]);
            Assert.Equal("false", (string)Call(_admin, "DELETE", "api/CardLayout/DeleteCardLayoutSettings", setting["Guid"])["success"]);
        }

        [Fact]
        public void CardIsAddedWithRegistrationMailReadEditedAndDeactivated()
        {
            var user = NewUser();
            // Adding a card with a user mails that user through the mandator's SMTP settings.
            var card = NewCard(user);
            // Single fails if there is no mail, or more than one, with this subject for this user
            // in the run folder's mail subfolder.
            var mail = Directory.GetFiles(Path.Combine(HostFixture.RunDir, "mail"), "*.eml").Select(File.ReadAllText).Single(m => m.Contains("Subject: Your card") && m.Contains("<" + user + ">"));
            Assert.Contains("Dear Cardholder, your user is " + user, mail);

            var read = Call(_admin, "GET", "odata/Cards(" + card + ")");
            Assert.Equal(user, (string)read["UsersList"].Single()["Username"]);
            var type = Db(db => db.CardSystemTypes.Single(t => t.Description == "LoyaltyCard").Guid);
            // PUT replaces the card: the number gets a "9" appended, the user stays, and the
            // system type becomes LoyaltyCard.
            Assert.True((bool)Call(_admin, "PUT", "odata/Cards(" + card + ")", CardBody((string)read["Number"] + "9", user, type))["Success"]);
            Assert.Equal((string)read["Number"] + "9", (string)Call(_admin, "GET", "odata/Cards(" + card + ")")["Number"]);
            // Still exactly one registration mail for this user, so editing a card that keeps its
            // user sends no new mail.
            Assert.Single(Directory.GetFiles(Path.Combine(HostFixture.RunDir, "mail"), "*.eml").Select(File.ReadAllText).Where(m => m.Contains("Subject: Your card") && m.Contains("<" + user + ">")));

            // Deleting a card that has a user does not remove it: the answer carries the message
            // key cards.DeactiveCardWithUser, and the card stays with IsActive false.
            Assert.Equal("cards.DeactiveCardWithUser", (string)Call(_admin, "DELETE", "odata/Cards(" + card + ")")["Message"]);
            Assert.False((bool)Call(_admin, "GET", "odata/Cards(" + card + ")")["IsActive"]);
        }

        [Fact]
        public void CardsFilterAppliesODataOptions()
        {
            var card = NewCard();
            var number = Db(db => db.Cards.Find(card).Number);
            // Number is quoted as a string, and the Guid literal goes unquoted in the OData
            // $filter.
            var found = Call(_admin, "GET", "odata/CardsFilter?$filter=Number eq '" + number + "' and MandatorGuid eq " + _mandator);
            Assert.Equal(card, (Guid)found.Single()["Guid"]);
            Assert.Equal(_mandator, (Guid)found.Single()["MandatorGuid"]);
        }

        /// <summary>The card-import service writes the history of its imports (no stand-in imports files), so the rows are written here.</summary>
        private void ImportHistory()
        {
            using (var db = new MPPAEntities())
            {
                // The rows are written once per mandator. Because the mandator is static, every
                // later call reuses the same two rows, so the tests that read them pass in any
                // order.
                if (db.CardImportHistories.Any(h => h.MandatorGuid == _mandator)) return;
                // The old import is dated a day earlier than the new failed one. Counts are stored
                // as strings, as the assertions below read them.
                db.CardImportHistories.Add(new CardImportHistory { Guid = Guid.NewGuid(), MandatorGuid = _mandator, Date = DateTime.Now.AddDays(-1), FileName = "old.csv", Status = "Done", NumberOfCardsImported = "3" });
                db.CardImportHistories.Add(new CardImportHistory { Guid = Guid.NewGuid(), MandatorGuid = _mandator, Date = DateTime.Now, FileName = "new.csv", Status = "Failed", ErrorMessage = "Line 2: PAN missing", NumberOfExceptions = "1" });
                db.SaveChanges();
            }
        }

        [Fact]
        public void CardImportHistoriesApplyODataOptions()
        {
            ImportHistory();
            // $orderby=Date desc puts the newer new.csv before old.csv.
            var histories = Call(_admin, "GET", "odata/CardImportHistories?$filter=MandatorGuid eq " + _mandator + "&$orderby=Date desc");
            Assert.Equal(new[] { "new.csv", "old.csv" }, histories.Select(h => (string)h["FileName"]));
            Assert.Equal("3", (string)histories[1]["NumberOfCardsImported"]);
        }

        [Fact]
        public void CardImportDetailsGiveTheNewestImportsMessage()
        {
            ImportHistory();
            // ModelGuid carries the mandator's Guid. The answer is the newest import's, the failed
            // one with its error message.
            var details = Call(_admin, "POST", "odata/CardImportDetails", new { ModelGuid = _mandator });
            Assert.Equal("Line 2: PAN missing", (string)details["Message"]);
            Assert.Equal("1", (string)details["NumberOfExceptions"]);
        }

        [Fact]
        public void CardSystemTypesArePagedAndFoundByCard()
        {
            // The test expects exactly five card system types.
            Assert.Equal(5, Call(_admin, "GET", "odata/CardSystemTypes").Count());
            var type = Db(db => db.CardSystemTypes.Single(t => t.Description == "PetroPoint").Guid);
            // The key given to odata/CardSystemTypes is a card's Guid, and the answer is that
            // card's system type.
            Assert.Equal("PetroPoint", (string)Call(_admin, "GET", "odata/CardSystemTypes(" + NewCard(null, type) + ")")["Description"]);
        }

        [Fact]
        public void PortalLinksUnassignsAndDeletesCards()
        {
            var user = NewUser();
            Guid first = NewCard(), second = NewCard();
            // The same list of ModelGuid objects is used to link the cards and later to delete
            // them.
            var cards = new[] { new { ModelGuid = first }, new { ModelGuid = second } };
            Call(_admin, "POST", "api/Card/LinkUsersToCards", new { CardGuids = cards, UserGuids = new[] { new { ModelGuid = UserId(user) } } });
            // The user's NumberOfCards column counts both linked cards.
            Assert.Equal(2, Db(db => db.AspNetUsers.Single(u => u.UserName == user).NumberOfCards));
            Assert.Equal(user, (string)Call(_admin, "GET", "odata/Cards(" + second + ")")["UsersList"].Single()["Username"]);

            // UnassignCard removes one card–user pair, given by the card's Guid and the user's Id.
            Call(_admin, "POST", "api/Card/UnassignCard", new { CardGuid = first, UserGuid = UserId(user) });
            Assert.Empty(Call(_admin, "GET", "odata/Cards(" + first + ")")["UsersList"]);
            // UnassignUsers takes a list of cards and removes all their users. After both calls,
            // NumberOfCards is back to 0.
            Call(_admin, "POST", "api/Card/UnassignUsers", new[] { new { ModelGuid = second } });
            Assert.Empty(Call(_admin, "GET", "odata/Cards(" + second + ")")["UsersList"]);
            Assert.Equal(0, Db(db => db.AspNetUsers.Single(u => u.UserName == user).NumberOfCards));

            // Unlike DELETE of a single card with a user, DeleteCards removes the rows, so neither
            // Guid remains in the database.
            Assert.Equal("cards.SuccessDeleteCards", (string)Call(_admin, "POST", "api/Card/DeleteCards", cards)["Message"]);
            Assert.False(Db(db => db.Cards.Any(c => c.Guid == first || c.Guid == second)));
        }

        [Fact]
        public void MobileUserListsTheirCards()
        {
            var user = NewUser();
            var card = NewCard(user);
            // Passing false as the third argument signs in as from the mobile app rather than the
            // website. The answer's cards are under "fleetCards".
            var fleet = Call(_host.LogIn(user, "Card-Pass-1", false), "GET", "api/Card/GetCardsForUser")["fleetCards"];
            Assert.Equal(card, (Guid)fleet.Single()["Guid"]);
            Assert.Equal(user, (string)fleet.Single()["UserName"]);
        }

        [Fact]
        public void MobileUserSetsTheirDefaultCard()
        {
            var user = NewUser();
            Guid first = NewCard(user), second = NewCard(user);
            var phone = _host.LogIn(user, "Card-Pass-1", false);
            // SetCardDefault answers "Success" with the text "Ok".
            Assert.Equal("Ok", (string)Call(phone, "POST", "api/Card/SetCardDefault", new { ModelGuid = second })["Success"]);
            var fleet = Call(phone, "GET", "api/Card/GetCardsForUser")["fleetCards"];
            // Only the chosen card is marked default; the user's other card is not.
            Assert.True((bool)fleet.Single(c => (Guid)c["Guid"] == second)["IsDefault"]);
            Assert.False((bool)fleet.Single(c => (Guid)c["Guid"] == first)["IsDefault"]);
        }

        [Fact]
        public void SessionPermissionAndMandatorRulesAreEnforced()
        {
            // A plain M-Commerce user signed in to the website gets 403 from each of these card
            // endpoints.
            var noPermissions = _host.LogIn(NewUser(), "Card-Pass-1");
            Call(noPermissions, "GET", "odata/CardsFilter", null, HttpStatusCode.Forbidden);
            Call(noPermissions, "POST", "api/Card/DeleteCards", new object[0], HttpStatusCode.Forbidden);
            Call(noPermissions, "POST", "api/CardLayout/GetCardLayout", _layout, HttpStatusCode.Forbidden);
            Call(noPermissions, "POST", "api/CardLayout/AddCardLayoutSettings", new { CardLayoutsGuid = _layout, Description = "x", Position = 1, Length = 1 }, HttpStatusCode.Forbidden);

            // A role with Cards/View and Cards/Add, for a user of another mandator.
            var role = "Cards " + Guid.NewGuid();
            // The new role is placed relative to M-Commerce through HigherThanRoleId, then given
            // only the Cards module's View and Add permissions.
            Call(_admin, "POST", "api/User/AddRole", new { Name = role, HigherThanRoleId = Db(db => db.AspNetRoles.Single(r => r.Name == "M-Commerce").Id) });
            var roleId = Db(db => db.AspNetRoles.Single(r => r.Name == role).Id);
            foreach (var permission in new[] { "View", "Add" })
                Call(_admin, "POST", "api/User/AddRolePermission", new { RoleGuid = roleId, ModulePermissionGuid = Db(db => db.ModulePermissions.Single(mp => mp.Module.Name == "Cards" && mp.Permission.Name == permission).Guid) });
            // This user belongs to the Admin mandator, not to the class's own mandator.
            var other = _host.LogIn(NewUser(role, Db(db => db.Mandators.Single(m => m.Name == "Admin").Guid)), "Card-Pass-1");
            var card = NewCard();
            // Listing is allowed, but the $filter on a card of another mandator finds nothing.
            Call(other, "GET", "odata/CardsFilter?$top=1");
            Assert.Empty(Call(other, "GET", "odata/CardsFilter?$filter=Guid eq " + card));
            // Reading that card by its key is refused outright.
            Call(other, "GET", "odata/Cards(" + card + ")", null, HttpStatusCode.Forbidden);
            ImportHistory();
            // A View user of the Admin mandator sees none of this mandator's import histories.
            var viewer = AdminApi.MandatorUser(_host, _host.Client(_admin), Db(db => db.Mandators.Single(m => m.Name == "Admin").Guid).ToString(), "View");
            Assert.Empty(AdminApi.Get(viewer, "odata/CardImportHistories?$filter=MandatorGuid eq " + _mandator));
            // The Add permission does not allow adding a card for another mandator.
            Call(other, "POST", "odata/Cards", CardBody("70772" + Guid.NewGuid().ToString("N").Substring(0, 12)), HttpStatusCode.Forbidden);
        }
    }
}
