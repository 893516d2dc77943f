/*
 * Drives the charging API end to end against a running host. Each test makes a fresh driver
 * through registration and phone sign-in, then writes card, station and charging point straight
 * into the database so the server finds them. Start and Stop post to AuthorizeRemoteStart and
 * AuthorizeRemoteStop with the driver's session cookie and assert a success status. The tests then
 * check the effects through MPPAEntities: the active-status row, the completed transaction, the
 * charge detail record and the receipt. Every driver gets new random names, so tests share one
 * database without clashing.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using com.selvenex.services.mppa.datamodel;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MPPA.Tests.Web
{
    /// <summary>
    /// The HostFixture arrives through the constructor, and xUnit does not run the classes of one
    /// collection in parallel with each other.
    /// </summary>
    [Collection("Web")]
    public class ChargingTests
    {
        private readonly HostFixture _host;

        public ChargingTests(HostFixture host) { _host = host; }

        /// <summary>An EV driver: registered as a PSP user, signed in on the phone, with a card whose EvcoId/ContractId
        /// is given, at a new station with one charging point (station, charging point and card are the charging
        /// server's and card import's data, so they are written to the database).</summary>
        internal class Driver
        {
            /// <summary>
            /// All values are strings, even StationGuid, because they go straight into anonymous
            /// JSON bodies.
            /// </summary>
            public string UserName, UserId, Cookie, EvseId, StationGuid, EvcoId;
        }

        internal static Driver NewDriver(HostFixture host)
        {
            // Both names carry new Guid hex, so repeated runs never meet an existing user or EVSE.
            // The EvseId is the prefix CH*T13*E followed by eight hex characters.
            var d = new Driver { UserName = "ev" + Guid.NewGuid().ToString("N") + "@test.local", EvseId = "CH*T13*E" + Guid.NewGuid().ToString("N").Substring(0, 8) };
            // Substring(9) drops the eight-character prefix and the first hex character, so EvseId
            // CH*T13*Eab12cd34 gives EvcoId CH-T13-b12cd34. The same value becomes the card's PAN,
            // EvcoId and ContractId, and the stop test expects it back as the charge record's
            // ContractId.
            d.EvcoId = "CH-T13-" + d.EvseId.Substring(9);
            // Registration must succeed before sign-in, and the user is created as a PSP customer
            // of mandator Admin.
            Assert.Equal("REGISTRATION_SUCCESS", (string)Post(host.Client(), "api/User/RegisterCustomerWithPasswordByEmail",
                new { Email = d.UserName, Password = "Ev-Pass-123", ConfirmPassword = "Ev-Pass-123", MandatorShortName = "Admin", IsPSP = true })["Message"]);
            var login = host.Client().PostAsync("api/controllers/v2/account/LogIn", Json(new { Username = d.UserName, Password = "Ev-Pass-123", ComesFromWebsite = false, IsPSP = true })).Result;
            // The session token is cut from Set-Cookie: Substring(11) skips the eleven characters
            // of ASP_COOKIE= and the split drops the attributes. For example, ASP_COOKIE=abc;
            // path=/ gives abc. First throws if that cookie is missing.
            d.Cookie = login.Headers.GetValues("Set-Cookie").First(c => c.StartsWith("ASP_COOKIE=")).Substring(11).Split(';')[0];
            using (var db = new MPPAEntities())
            {
                // Single requires exactly one user of that name, and its mandator is reused for
                // card and station.
                var user = db.AspNetUsers.Single(u => u.UserName == d.UserName);
                d.UserId = user.Id;
                var card = new Card { Guid = Guid.NewGuid(), IsActive = true, MandatorGuid = user.MandatorGuid, PAN = d.EvcoId, EvcoId = d.EvcoId, ContractId = d.EvcoId };
                db.Cards.Add(card);
                // Links the new card to the user and marks it as the default.
                db.AspNetUsers_Cards.Add(new AspNetUsers_Cards { Guid = Guid.NewGuid(), UserId = user.Id, CardGuid = card.Guid, IsDefault = true });
                var station = new Station { Guid = Guid.NewGuid(), IsActive = true, MandatorGuid = user.MandatorGuid, Name = "EV " + d.EvseId, Street1 = "Ladeweg 1", PostCode = "8000", Town = "Zuerich" };
                db.Stations.Add(station);
                db.ChargingPoints.Add(new ChargingPoint { Guid = Guid.NewGuid(), StationGuid = station.Guid, EvseId = d.EvseId, maximumPower = 22 });
                // One SaveChanges writes card, link, station and charging point together before
                // the driver's first charging call.
                db.SaveChanges();
                d.StationGuid = station.Guid.ToString();
            }
            return d;
        }

        /// <summary>
        /// Serializes any object, anonymous ones included, into a UTF-8 JSON body.
        /// </summary>
        internal static StringContent Json(object body) { return new StringContent(JToken.FromObject(body).ToString(), Encoding.UTF8, "application/json"); }

        internal static JToken Post(HttpClient client, string path, object body)
        {
            // Blocks with .Result and parses the response body as JSON without looking at the
            // status code.
            return JToken.Parse(client.PostAsync(path, Json(body)).Result.Content.ReadAsStringAsync().Result);
        }

        internal static Guid Start(HostFixture host, Driver d)
        {
            // Sent with the driver's cookie; the body names the station by Guid and the point by
            // EvseId.
            var started = Post(host.Client(d.Cookie), "api/Charging/AuthorizeRemoteStart", new { d.StationGuid, d.EvseId });
            Assert.Equal("success", (string)started["Status"]);
            // This TransactionGuid is the key the tests look up in the database and pass to Stop
            // and the receipt calls.
            return (Guid)started["TransactionGuid"];
        }

        internal static void Stop(HostFixture host, Driver d, Guid transaction)
        {
            // TransactionId must be the Guid that Start returned.
            Assert.Equal("success", (string)Post(host.Client(d.Cookie), "api/Charging/AuthorizeRemoteStop", new { d.StationGuid, d.EvseId, TransactionId = transaction })["Status"]);
        }

        [Fact]
        public void StartChargingWritesTheActiveTransaction()
        {
            var d = NewDriver(_host);
            var transaction = Start(_host, d);
            // Single requires exactly one active-status row for the transaction, and it must carry
            // the starting user's id.
            using (var db = new MPPAEntities())
                Assert.Equal(d.UserId, db.TransactionActiveStatus.Single(t => t.TransactionGuid == transaction).UserId);
        }

        [Fact]
        public void TransactionDetailsFindTheRunningCharging()
        {
            var d = NewDriver(_host);
            // Before any start the lookup answers Guid.Empty; after Start it must give the Guid
            // that AuthorizeRemoteStart returned.
            Assert.Equal(Guid.Empty, TransactionOf(d));
            Assert.Equal(Start(_host, d), TransactionOf(d));
        }

        // [HttpGet] with [FromBody]: HttpWebRequest sends no body with GET, so the request is written by hand.
        private Guid TransactionOf(Driver d)
        {
            // The body is the user name as JSON; its UTF-8 byte length, not its character count,
            // goes into Content-Length.
            var body = Encoding.UTF8.GetBytes(new JObject { ["userName"] = d.UserName }.ToString());
            var uri = new Uri(_host.BaseUrl);
            using (var tcp = new TcpClient(uri.Host, uri.Port))
            {
                var stream = tcp.GetStream();
                // Connection: close makes the server end the connection after answering, which is
                // what lets ReadToEnd below return.
                var head = Encoding.ASCII.GetBytes("GET /api/Charging/GetTransactionDetails HTTP/1.1\r\nHost: " + uri.Authority + "\r\nCookie: ASP_COOKIE=" + d.Cookie + "\r\nContent-Type: application/json\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
                stream.Write(head, 0, head.Length);
                stream.Write(body, 0, body.Length);
                var answer = new System.IO.StreamReader(stream).ReadToEnd();
                // The JSON begins after the blank line that closes the headers, hence the index of
                // CRLF CRLF plus 4.
                return (Guid)JObject.Parse(answer.Substring(answer.IndexOf("\r\n\r\n") + 4))["TransactionId"];
            }
        }

        [Fact]
        public void StopChargingCompletesTheTransaction()
        {
            var d = NewDriver(_host);
            var transaction = Start(_host, d);
            Stop(_host, d, transaction);
            using (var db = new MPPAEntities())
            {
                // Stop must leave the transaction COMPLETED with an end time, and write one charge
                // detail record for the EVSE whose ContractId is the card's EvcoId.
                var done = db.Transactions.Single(t => t.Guid == transaction);
                Assert.Equal("COMPLETED", done.Status);
                Assert.NotNull(done.EndDateTime);
                Assert.Equal(d.EvcoId, db.OCHPCdrInfoes.Single(c => c.EvseId == d.EvseId).ContractId);
            }
        }

        [Fact]
        public void ReceiptDetailsGiveTheChargingReceiptAndEndTheActiveTransaction()
        {
            var d = NewDriver(_host);
            var transaction = Start(_host, d);
            // While charging still runs, the receipt call must answer Code 1023 instead of a
            // receipt.
            var running = Post(_host.Client(d.Cookie), "api/Charging/GetReceiptDetails", new { ModelGuid = transaction });
            Assert.Equal("1023", (string)running["Code"]);
            Stop(_host, d, transaction);

            // After Stop the same call returns receipt lines, one naming the EVSE, and the
            // active-status row is gone.
            var receipt = Post(_host.Client(d.Cookie), "api/Charging/GetReceiptDetails", new { ModelGuid = transaction });
            Assert.Equal("success", (string)receipt["Status"]);
            Assert.Contains(receipt["receipts"], r => (string)r["TextLine"] == "Evse ID: " + d.EvseId);
            using (var db = new MPPAEntities())
                Assert.False(db.TransactionActiveStatus.Any(t => t.TransactionGuid == transaction));
            // Guid.Empty asks for the latest receipt, which must be this transaction's.
            var last = Post(_host.Client(d.Cookie), "api/Charging/GetReceiptDetails", new { ModelGuid = Guid.Empty });
            Assert.Equal(transaction, (Guid)last["receipts"][0]["TransactionGuid"]);
        }

        [Fact]
        public void ChargingNeedsAnUnexpiredMobileSession()
        {
            var d = NewDriver(_host);
            var body = new { d.StationGuid, d.EvseId };
            // Three callers are refused with 401: no cookie, the admin's web session from
            // host.LogIn, and the driver's own session once its expiration lies in the past.
            Assert.Equal(HttpStatusCode.Unauthorized, _host.Client().PostAsync("api/Charging/AuthorizeRemoteStart", Json(body)).Result.StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, _host.Client(_host.LogIn()).PostAsync("api/Charging/AuthorizeRemoteStart", Json(body)).Result.StatusCode);
            using (var db = new MPPAEntities())
            {
                // Setting ExpirationTime a minute back expires the session without signing out;
                // Single expects one session row per token.
                db.Sessions.Single(s => s.Token == d.Cookie).ExpirationTime = DateTime.Now.AddMinutes(-1);
                db.SaveChanges();
            }
            Assert.Equal(HttpStatusCode.Unauthorized, _host.Client(d.Cookie).PostAsync("api/Charging/AuthorizeRemoteStart", Json(body)).Result.StatusCode);
        }
    }
}
