/*
 * Checks the access rules of the transaction, report, notification and device endpoints against
 * the running host. A call with no session, a website session used where the app's session is
 * needed, or an expired session must get 401. A staff call from a user without the permission must
 * get 403. The app must list only its own user's receipts and devices. Each call is written as one
 * "METHOD path" string and sent through Status, while the users and rows come from the shared
 * TransactionJobData.
 */
using System;
using System.Linq;
using System.Net;
using com.selvenex.services.mppa.datamodel;
using Xunit;

namespace MPPA.Tests.Web
{
    /// <summary>The rules the transaction, report, notification and device jobs rest on.</summary>
    [Collection("Web")]
    public class TransactionRulesTests
    {
        private readonly HostFixture _host;
        private readonly TransactionJobData _data;

        /// <summary>
        /// TransactionJobData.Get builds the shared users, mandator and station on first use, so
        /// this class works on the same rows as the other classes that call it.
        /// </summary>
        public TransactionRulesTests(HostFixture host) { _host = host; _data = TransactionJobData.Get(host); }

        static readonly string[] StaffCalls = { "GET odata/TransactionView", "GET odata/TransactionViewForReports", "GET odata/MixedTransactionView",
            "POST api/Reports/GetPercentageOfUsers", "GET odata/Notifications", "POST api/Transaction/DeleteSelectedTransactions" };
        /// <summary>
        /// Calls only the mobile app's session may make; each one is refused with a website
        /// session.
        /// </summary>
        static readonly string[] AppCalls = { "GET odata/News", "GET odata/Receipts", "GET api/Transaction/GetTransactionData?transactionGUID=" + Guid.Empty };

        static HttpStatusCode Status(System.Net.Http.HttpClient client, string call)
        {
            // The call string is split at its space into method and path, so a path must hold no
            // space of its own. A POST sends an empty JSON array as body and a GET sends none.
            var parts = call.Split(' ');
            return TransactionJobData.Call(client, parts[0], parts[1], parts[0] == "POST" ? new object[0] : null).StatusCode;
        }

        [Fact]
        public void NoWrongOrExpiredSessionIsRefusedWith401()
        {
            // A client made without a cookie argument must be refused on every staff and app call,
            // and on the two device and station calls.
            foreach (var call in StaffCalls.Concat(AppCalls).Concat(new[] { "GET api/device/GetUserDevices", "POST api/controllers/v2/station/GetMixedStationsMobile" }))
                Assert.True(Status(_host.Client(), call) == HttpStatusCode.Unauthorized, call);
            // The app's calls need the mobile session, a website session is not enough.
            var website = _host.Client(_host.LogIn(_data.Customer, TransactionJobData.Password));
            foreach (var call in AppCalls)
                Assert.True(Status(website, call) == HttpStatusCode.Unauthorized, call);

            // A fresh staff session is aged by moving its expiry a minute into the past in the
            // database.
            var cookie = _host.LogIn(_data.Staff, TransactionJobData.Password);
            using (var db = new MPPAEntities())
            {
                db.Sessions.Single(s => s.Token == cookie).ExpirationTime = DateTime.Now.AddMinutes(-1);
                db.SaveChanges();
            }
            // The same call must now fail with 401 rather than 403, so an expired session counts
            // as no session at all.
            Assert.Equal(HttpStatusCode.Unauthorized, Status(_host.Client(cookie), StaffCalls[0]));
        }

        [Fact]
        public void StaffCallsWithoutPermissionOrFunctionAreRefusedWith403()
        {
            // The customer's role has no permission, its new mandator no function, and it is no global admin.
            var website = _host.Client(_host.LogIn(_data.Customer, TransactionJobData.Password));
            foreach (var call in StaffCalls.Concat(new[] { "POST odata/Notifications", "POST api/Transaction/DeleteTransaction" }))
                Assert.True(Status(website, call) == HttpStatusCode.Forbidden, call);
        }

        [Fact]
        public void AppSeesOnlyItsOwnReceiptsAndDevices()
        {
            string staffId;
            using (var db = new MPPAEntities())
                staffId = db.AspNetUsers.Single(u => u.UserName == _data.Staff).Id;
            // A receipt owned by the staff user rather than the customer, which the customer's app
            // must not see.
            var other = _data.AddTransaction("SUCCEEDED", DateTime.UtcNow, "other", staffId);
            var app = _data.CustomerApp(_host);
            Assert.DoesNotContain(TransactionJobData.Json(app, "GET", "odata/Receipts"), r => (Guid)r["Guid"] == other);

            var staffApp = _data.StaffPortal(_host);
            // The staff user's device is subscribed with a token unique to this run, so finding it
            // in the customer's list could only mean another user's device is shown.
            TransactionJobData.Json(staffApp, "POST", "api/device/Subscribe", new { DeviceToken = "staff-" + _data.Id, DeviceOS = "ios" });
            Assert.DoesNotContain(TransactionJobData.Json(app, "GET", "api/device/GetUserDevices"), d => (string)d["Token"] == "staff-" + _data.Id);
        }
    }
}
