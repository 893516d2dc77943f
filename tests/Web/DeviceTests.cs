/*
 * Runs the same subscribe, duplicate, unsubscribe and list checks against both route prefixes. It
 * compares the answers with the Devices table, which it reads directly through MPPAEntities.
 */
using System;
using System.Linq;
using com.selvenex.services.mppa.datamodel;
using Xunit;

namespace MPPA.Tests.Web
{
    /// <summary>Registering the app's device for pushes and listing it, on the first routes (DeviceController) and the
    /// SDK's v2 routes (DeviceV2Controller).</summary>
    [Collection("Web")]
    public class DeviceTests
    {
        private readonly HostFixture _host;
        private readonly TransactionJobData _data;

        /// <summary>
        /// _data supplies the customer app client and the customer's user guid that these checks
        /// compare against.
        /// </summary>
        public DeviceTests(HostFixture host) { _host = host; _data = TransactionJobData.Get(host); }

        void RegisterAndUnregister(string prefix)
        {
            var app = _data.CustomerApp(_host);
            var device = new { DeviceToken = "token-" + Guid.NewGuid(), DeviceOS = "ios" };
            Assert.Equal("SUCCESS", (string)TransactionJobData.Json(app, "POST", prefix + "Subscribe", device)["Success"]);
            // Subscribing the same token a second time is answered DUPLICATE, and the stored row
            // keeps the OS that was sent.
            Assert.Equal("DUPLICATE", (string)TransactionJobData.Json(app, "POST", prefix + "Subscribe", device)["Success"]);
            using (var db = new MPPAEntities())
                Assert.Equal("ios", db.Devices.Single(d => d.Token == device.DeviceToken && d.UserGuid == _data.CustomerId).OS);

            // The app sends its JSON content type on every call, also on this GET.
            Assert.Equal("SUCCESS", (string)TransactionJobData.Json(app, "GET", prefix + "Unsubscribe", new { })["Success"]);
            // Unsubscribe carries no token. Afterwards the customer must have no device rows at
            // all, not merely lack the one just added.
            using (var db = new MPPAEntities())
                Assert.False(db.Devices.Any(d => d.UserGuid == _data.CustomerId));
        }

        void ListOwnDevices(string prefix)
        {
            var app = _data.CustomerApp(_host);
            var token = "token-" + Guid.NewGuid();
            TransactionJobData.Json(app, "POST", prefix + "Subscribe", new { DeviceToken = token, DeviceOS = "android" });
            var devices = TransactionJobData.Json(app, "GET", prefix + "GetUserDevices");
            Assert.Equal("android", (string)devices.Single(d => (string)d["Token"] == token)["OS"]);
            // Every listed device must belong to the signed-in customer.
            Assert.All(devices, d => Assert.Equal(_data.CustomerId, (string)d["UserGuid"]));
        }

        [Fact]
        public void AppRegistersAndUnregistersItsDevice() { RegisterAndUnregister("api/device/"); }

        [Fact]
        public void AppListsItsDevices() { ListOwnDevices("api/device/"); }

        [Fact]
        public void SdkRegistersAndUnregistersItsDevice() { RegisterAndUnregister("api/controllers/v2/device/"); }

        [Fact]
        public void SdkListsItsDevices() { ListOwnDevices("api/controllers/v2/device/"); }
    }
}
