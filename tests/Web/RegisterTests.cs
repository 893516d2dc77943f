/*
 * Tests self-registration through endpoints called without a cookie, and staff review of the
 * pending registrations, with the staff cookie that UserArea provides. Outcomes are checked
 * through the answers' Message codes, through mails matched by UserArea.Mail, and directly in the
 * database. Pending finds a single pending registration by user name in odata/RegisterCustomers
 * and gives null once that user is no longer pending. Each test takes its names from
 * UserArea.NewUserName.
 */
using System;
using System.Linq;
using com.selvenex.services.mppa.datamodel;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MPPA.Tests.Web
{
    [Collection("Web")]
    public class RegisterTests
    {
        private readonly HostFixture _host;
        private readonly string _staff;
        private readonly string _mandator;

        /// <summary>
        /// Each test's instance takes the staff cookie and the mandator's Guid, as a string, from
        /// UserArea.
        /// </summary>
        public RegisterTests(HostFixture host) { _host = host; _staff = UserArea.Staff(host); _mandator = UserArea.MandatorGuid(host); }

        /// <summary>
        /// Registration endpoints report their outcome as a code in "Message", such as
        /// REGISTRATION_SUCCESS or EMAIL_IN_USE.
        /// </summary>
        static string Registered(JToken answer) => (string)answer["Message"];

        /// <summary>
        /// SingleOrDefault gives null when the name has no pending registration and fails when it
        /// has more than one.
        /// </summary>
        JToken Pending(string name) =>
            UserArea.Get(_staff, "odata/RegisterCustomers?$filter=PendingRegistration eq true and UserName eq '" + name + "'").SingleOrDefault();

        [Fact]
        public void SelfRegistrationFormsMailTheCustomerAndTheMandator()
        {
            var byEmail = UserArea.NewUserName("byemail");
            // A null cookie sends the registration anonymously; an email alone is enough here.
            Assert.Equal("REGISTRATION_SUCCESS", Registered(UserArea.Post(null, "api/User/RegisterCustomerByEmail", new JObject { ["Email"] = byEmail, ["MobileApplicationId"] = UserArea.AppId })));
            // The result of UserArea.Mail is a match, and Success shows that a mail with this
            // subject reached the address.
            Assert.True(UserArea.Mail(byEmail, "Subject: In process").Success);

            var withPassword = UserArea.NewUserName("withpw");
            var form = new JObject { ["Email"] = withPassword, ["FirstName"] = "W", ["LastName"] = "P", ["Password"] = "Reg-Pass1", ["ConfirmPassword"] = "Reg-Pass1", ["MobileApplicationId"] = UserArea.AppId };
            Assert.Equal("REGISTRATION_SUCCESS", Registered(UserArea.Post(null, "api/User/RegisterCustomerWithPasswordByEmail", form)));
            // Registering the same email again is refused, and so is the same email in upper case,
            // so the check ignores case.
            Assert.Equal("EMAIL_IN_USE", Registered(UserArea.Post(null, "api/User/RegisterCustomerByEmail", new JObject { ["Email"] = withPassword, ["MobileApplicationId"] = UserArea.AppId })));
            Assert.Equal("EMAIL_IN_USE", Registered(UserArea.Post(null, "api/User/RegisterCustomerByEmail", new JObject { ["Email"] = withPassword.ToUpper(), ["MobileApplicationId"] = UserArea.AppId })));

            // a deactivated account is not taken over by a registration with its email
            var deactivated = UserArea.NewUserName("deactivated");
            UserArea.NewUser(_staff, deactivated);
            // The account is deactivated directly in the database, not through the portal.
            using (var db = new MPPAEntities()) { db.AspNetUsers.Single(u => u.UserName == deactivated).IsActive = false; db.SaveChanges(); }
            form["Email"] = deactivated;
            Assert.Equal("EMAIL_IN_USE", Registered(UserArea.Post(null, "api/User/RegisterCustomerWithPasswordByEmail", form)));
            // The refused registration leaves the account inactive.
            Assert.False((bool)UserArea.Get(_staff, "api/User/UserIsActive?username=" + deactivated));

            var customer = UserArea.NewUserName("customer");
            var register = new JObject { ["UserName"] = customer, ["Email"] = customer, ["Password"] = "Reg-Pass1", ["ConfirmPassword"] = "Reg-Pass1", ["MobileApplicationId"] = UserArea.AppId };
            Assert.Equal("REGISTRATION_SUCCESS", Registered(UserArea.Post(null, "api/User/RegisterCustomer", register)));
            Assert.True(UserArea.Mail(customer, "Subject: In process").Success);
            // RegisterCustomer also mails UserArea.Contact that a registration is in process.
            Assert.True(UserArea.Mail(UserArea.Contact, "Subject: Registration in process").Success);
            // All three registrations are pending on the mandator from UserArea.MandatorGuid,
            // compared as strings.
            Assert.All(new[] { byEmail, withPassword, customer }, n => Assert.Equal(_mandator, (string)Pending(n)["MandatorGuid"]));
        }

        [Fact]
        public void SelfRegistrationWithAKnownCardIsActiveWithTheCustomerRole()
        {
            var name = UserArea.NewUserName("card");
            var pan = "7100" + Guid.NewGuid().ToString("N").Substring(0, 12);
            using (var db = new MPPAEntities())
            {
                // The card is placed on the mandator whose ShortName is Admin, under a PAN of
                // "7100" plus 12 hex digits.
                db.Cards.Add(new Card { Guid = Guid.NewGuid(), IsActive = true, MandatorGuid = db.Mandators.Single(m => m.ShortName == "Admin").Guid, PAN = pan });
                db.SaveChanges();
            }
            // This form names a mandator short name and a PAN instead of a MobileApplicationId.
            var form = new JObject { ["Email"] = name, ["Password"] = "Reg-Pass1", ["ConfirmPassword"] = "Reg-Pass1", ["MandatorShortName"] = "Admin", ["PAN"] = pan };
            Assert.Equal("REGISTRATION_SUCCESS", Registered(UserArea.Post(null, "api/User/RegisterCustomerWithPasswordByEmail", form)));
            using (var db = new MPPAEntities())
                Assert.Equal("Customer", db.AspNetUsers.Where(u => u.UserName == pan).SelectMany(u => u.AspNetRoles).Single().Name);
        }

        [Fact]
        public void RegistrationWithoutMandatorIsActivatedFromTheMailedLink()
        {
            var name = UserArea.NewUserName("nomandator");
            var form = new JObject { ["Email"] = name, ["FirstName"] = "N", ["LastName"] = "M", ["Password"] = "Reg-Pass1", ["ConfirmPassword"] = "Reg-Pass1" };
            Assert.Equal("REGISTRATION_SUCCESS", Registered(UserArea.Post(null, "api/User/RegisterNoMandator", form)));
            // A registration without a mandator stays inactive until its mailed link is used.
            Assert.False((bool)UserArea.Get(_staff, "api/User/UserIsActive?username=" + name));

            // The regex captures the 36-character Guid from the activation link in the mail.
            var id = UserArea.Mail(name, @"ActivateUserNoMandator\?userGuid=([0-9a-f-]{36})").Groups[1].Value;
            Assert.Equal("SUCCESS", Registered(UserArea.Post(null, "api/User/ActivateUserNoMandator", new JObject { ["Id"] = id })));
            Assert.True((bool)UserArea.Get(_staff, "api/User/UserIsActive?username=" + name));
            // Activating the same user a second time answers EMAIL_IS_ACTIVE.
            Assert.Equal("EMAIL_IS_ACTIVE", Registered(UserArea.Post(null, "api/User/ActivateUserNoMandator", new JObject { ["Id"] = id })));
        }

        [Fact]
        public void StaffReviewsODataRegistrations()
        {
            var accepted = UserArea.NewUserName("accepted");
            var refused = UserArea.NewUserName("refused");
            JObject Form(string n) => new JObject { ["UserName"] = n, ["Email"] = n, ["Password"] = "Reg-Pass1", ["ConfirmPassword"] = "Reg-Pass1", ["MobileApplicationId"] = UserArea.AppId };
            Assert.Equal("REGISTRATION_SUCCESS", Registered(UserArea.Post(null, "odata/RegisterCustomers", Form(accepted))));
            Assert.Equal("REGISTRATION_SUCCESS", Registered(UserArea.Post(null, "odata/RegisterCustomersWithPassword", Form(refused))));
            Assert.True(UserArea.Mail(refused, "Subject: In process").Success);
            // A still-pending user who signs in to the website gets the message "Inactive".
            Assert.Equal("Inactive", (string)JObject.Parse(_host.LogInResponse(refused, "Reg-Pass1").Content.ReadAsStringAsync().Result)["message"]);

            var id = (string)Pending(accepted)["Id"];
            Assert.Equal(accepted, (string)UserArea.Get(_staff, "odata/RegisterCustomers('" + id + "')")["UserName"]);
            var accept = new JObject { ["Id"] = id, ["UserName"] = accepted, ["Email"] = accepted, ["LastName"] = "Accepted", ["MandatorGuid"] = _mandator,
                ["RoleGuid"] = UserArea.RoleId(_staff, "M-Commerce"), ["IsActive"] = true };
            // Accepting sets mandator, role and IsActive; afterwards the user is no longer pending
            // and is active.
            Assert.Equal("true", (string)UserArea.Post(_staff, "api/User/EditRegisterCustomerDetails", accept)["success"]);
            Assert.Null(Pending(accepted));
            Assert.True((bool)UserArea.Get(_staff, "api/User/UserIsActive?username=" + accepted));
            // UserArea.Send returns the response, so the status can be checked: DeleteUserR on an
            // accepted user is refused.
            Assert.Equal(System.Net.HttpStatusCode.Forbidden, UserArea.Send(_staff, "api/User/DeleteUserR", id).StatusCode);

            // DeleteUserR on a pending registration removes the user altogether, so UserExists
            // then answers false.
            UserArea.Post(_staff, "api/User/DeleteUserR", (string)Pending(refused)["Id"]);
            Assert.False((bool)UserArea.Get(_staff, "api/User/UserExists?username=" + refused));
        }
    }
}
