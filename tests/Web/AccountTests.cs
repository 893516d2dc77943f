/*
 * Drives the account routes over HTTP against the running host: mobile sign-in with one device and
 * lockout, guest sign-in, sign-out and the forgotten-password code flow. Each test creates its own
 * user under a fresh name through the staff session taken in the constructor, so no two tests
 * share an account. Every class in the Web collection shares the same HostFixture.
 */
using System;
using System.Net;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MPPA.Tests.Web
{
    [Collection("Web")]
    public class AccountTests
    {
        private readonly HostFixture _host;
        private readonly string _staff;

        /// <summary>
        /// _staff is the staff session used to create users and to ask whether a user exists.
        /// </summary>
        public AccountTests(HostFixture host) { _host = host; _staff = UserArea.Staff(host); }

        [Fact]
        public void MobileLogInKeepsOneDeviceAndLocksOutAfterThreeFailures()
        {
            var name = UserArea.NewUserName("mobile");
            UserArea.NewUser(_staff, name);
            var first = UserArea.MobileLogIn(name, UserArea.Password, "device-a");
            Assert.Equal("success", (string)first["login"]);
            Assert.Equal("M-Commerce", (string)UserArea.Post((string)first["access_token"], "api/User/GetUserInfoByUsername", name)["RoleName"]);
            // Signing in on a second device while the first session is open is answered
            // OpenSession rather than success.
            Assert.Equal("OpenSession", (string)UserArea.MobileLogIn(name, UserArea.Password, "device-b")["login"]);

            // The first two wrong passwords only give WrongCredentials; the third in a row locks
            // the account, and remainingTime must report a positive wait.
            Assert.Equal("WrongCredentials", (string)UserArea.MobileLogIn(name, "Wrong-Pass1", "device-a")["message"]);
            Assert.Equal("WrongCredentials", (string)UserArea.MobileLogIn(name, "Wrong-Pass1", "device-a")["message"]);
            var locked = UserArea.MobileLogIn(name, "Wrong-Pass1", "device-a");
            Assert.Equal("LockedOut", (string)locked["login"]);
            Assert.True((double)locked["remainingTime"] > 0);
            // Once locked, even the right password is refused.
            Assert.Equal("LockedOut", (string)UserArea.MobileLogIn(name, UserArea.Password, "device-a")["login"]);
        }

        [Fact]
        public void GuestLogInMakesAGuestUser()
        {
            var guest = "guest-" + Guid.NewGuid().ToString("N");
            var body = new JObject { ["Username"] = guest, ["ComesFromWebsite"] = false, ["DeviceIMEI"] = "guest-device" };
            // No token is sent. The guest sign-in creates the user, which the staff check then
            // finds, and repeating it with the same body still succeeds.
            var answer = UserArea.Post(null, "api/controllers/v2/account/LogInGuest", body);
            Assert.Equal("success", (string)answer["login"]);
            Assert.True((bool)answer["IsPSP"]);
            Assert.True((bool)UserArea.Get(_staff, "api/User/UserExists?username=" + guest));
            Assert.Equal("success", (string)UserArea.Post(null, "api/controllers/v2/account/LogInGuest", body)["login"]);
        }

        [Fact]
        public void LogOutEndsTheSession()
        {
            var name = UserArea.NewUserName("logout");
            UserArea.NewUser(_staff, name);
            var cookie = _host.LogIn(name, UserArea.Password);
            Assert.Equal(HttpStatusCode.OK, UserArea.Send(cookie, "api/User/GetUserInfoByUsername", name).StatusCode);
            // After DeleteSession the same cookie is answered 401, which shows that the server
            // ended the session.
            UserArea.Post(cookie, "api/controllers/v2/account/DeleteSession", new JObject { ["ComesFromWebsite"] = true });
            Assert.Equal(HttpStatusCode.Unauthorized, UserArea.Send(cookie, "api/User/GetUserInfoByUsername", name).StatusCode);
        }

        [Fact]
        public void ForgottenPasswordIsChangedWithTheMailedCode()
        {
            var name = UserArea.NewUserName("forgot");
            UserArea.NewUser(_staff, name);
            var sent = UserArea.Post(null, "api/controllers/v2/account/SendForgotPasswordEmailWithCode", new JObject { ["UserName"] = name, ["IsMobile"] = true });
            Assert.Equal("EMAIL_SENT", (string)sent["Message"]);
            // Takes the six-digit code from the mail sent to the user.
            var code = UserArea.Mail(name, @"Hello Tester: (\d{6})\r?\n").Groups[1].Value;

            JObject Code(string c) => new JObject { ["UserName"] = name, ["Code"] = c };
            // Picks a six-digit code that surely differs from the mailed one, so INVALID_CODE is
            // checked before the real code gives VALID_CODE.
            Assert.Equal("INVALID_CODE", (string)UserArea.Post(null, "api/controllers/v2/account/CheckCode", Code(code == "000000" ? "111111" : "000000"))["Message"]);
            Assert.Equal("VALID_CODE", (string)UserArea.Post(null, "api/controllers/v2/account/CheckCode", Code(code))["Message"]);
            var change = new JObject { ["UserName"] = name, ["Password"] = "Forgot-Pass2", ["ConfirmPassword"] = "Forgot-Pass2" };
            Assert.Equal("PASSWORD_CHANGED", (string)UserArea.Post(null, "api/controllers/v2/account/ChangeForgotPassword", change)["Message"]);
            // Signing in with the new password shows that the change took effect.
            Assert.Equal("success", (string)JObject.Parse(_host.LogInResponse(name, "Forgot-Pass2").Content.ReadAsStringAsync().Result)["login"]);
        }
    }
}
