/*
 * Staff create messages through odata/Notifications, and the tests then check them through the
 * OData routes, the Notifications table and the push log in the run folder. Add posts a message
 * that runs from a day ago to a day ahead. It then finds the message's guid by its header, and
 * each test makes that header unique with a new guid.
 */
using System;
using System.IO;
using System.Linq;
using com.selvenex.services.mppa.datamodel;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MPPA.Tests.Web
{
    /// <summary>Messages to the apps (ODataNotificationController): staff list, edit and create them, Operations
    /// messages are pushed to the mandator's devices, the app reads the current news.</summary>
    [Collection("Web")]
    public class NotificationTests
    {
        private readonly HostFixture _host;
        private readonly TransactionJobData _data;

        /// <summary>
        /// _data holds the shared mandator, staff user and customer app that all these tests use.
        /// </summary>
        public NotificationTests(HostFixture host) { _host = host; _data = TransactionJobData.Get(host); }

        object Message(string type, string header)
        {
            // The dates span the current UTC time, so a new message counts as current.
            return new { HeaderText = header, MessageText = "Text " + header, MessageType = type, MandatorGuid = _data.Mandator.ToString(), StartDate = DateTime.UtcNow.AddDays(-1), EndDate = DateTime.UtcNow.AddDays(1) };
        }

        Guid Add(string type, string header)
        {
            Assert.True((bool)TransactionJobData.Json(_data.StaffPortal(_host), "POST", "odata/Notifications", Message(type, header))["Success"]);
            // Each header contains a new guid, so Single finds exactly the row just added.
            using (var db = new MPPAEntities())
                return db.Notifications.Single(n => n.HeaderText == header).Guid;
        }

        [Fact]
        public void StaffListMessagesWithODataQuery()
        {
            var header = "List " + Guid.NewGuid();
            var guid = Add("News", header);
            var row = TransactionJobData.Json(_data.StaffPortal(_host), "GET", "odata/Notifications?$filter=HeaderText eq '" + header + "'").Single();
            Assert.Equal(guid, (Guid)row["Guid"]);
            // The listed row names the staff user who created the message.
            Assert.Equal(_data.Staff, (string)row["UserName"]);
            Assert.True((bool)row["IsActive"]);
        }

        [Fact]
        public void StaffReadEditAndDeleteOneMessage()
        {
            var guid = Add("News", "Edit " + Guid.NewGuid());
            var portal = _data.StaffPortal(_host);
            var path = "odata/Notifications(" + guid + ")";
            Assert.Equal("News", (string)TransactionJobData.Json(portal, "GET", path)["MessageType"]);

            var edited = "Edited " + Guid.NewGuid();
            // The PUT sends a new header, and the following GET must return it.
            Assert.True((bool)TransactionJobData.Json(portal, "PUT", path, Message("News", edited))["Success"]);
            Assert.Equal(edited, (string)TransactionJobData.Json(portal, "GET", path)["HeaderText"]);

            Assert.True((bool)TransactionJobData.Json(portal, "DELETE", path)["Success"]);
            using (var db = new MPPAEntities())
                Assert.False(db.Notifications.Any(n => n.Guid == guid));
        }

        [Fact]
        public void OperationsMessageIsPushedToTheMandatorsDevices()
        {
            var token = "push-" + Guid.NewGuid();
            TransactionJobData.Json(_data.CustomerApp(_host), "POST", "api/device/Subscribe", new { DeviceToken = token, DeviceOS = "android" });
            var header = "Closed " + Guid.NewGuid();
            Add("Operations", header);

            // Reads every logged push and picks the one for this token; Single fails if no push or
            // more than one reached that token.
            var push = File.ReadAllLines(Path.Combine(HostFixture.RunDir, "push", "pushes.jsonl")).Select(JObject.Parse).Single(p => (string)p["token"] == token);
            Assert.Equal(header, (string)push["title"]);
            Assert.Equal("Text " + header, (string)push["text"]);
        }

        [Fact]
        public void AppNewsFeedShowsCurrentMessagesOnly()
        {
            var current = "Now " + Guid.NewGuid();
            Add("News", current);
            var past = Add("News", "Past " + Guid.NewGuid());
            var portal = _data.StaffPortal(_host);
            // Moving one message's dates wholly into the past must drop it from the app's feed,
            // while the message added as current must stay in it.
            TransactionJobData.Json(portal, "PUT", "odata/Notifications(" + past + ")", new { HeaderText = "Past", MessageType = "News", StartDate = DateTime.UtcNow.AddDays(-3), EndDate = DateTime.UtcNow.AddDays(-2) });

            var news = TransactionJobData.Json(_data.CustomerApp(_host), "GET", "odata/News");
            Assert.Contains(news, n => (string)n["HeaderText"] == current);
            Assert.DoesNotContain(news, n => (Guid)n["Guid"] == past);
        }
    }
}
