// Stands in for the MPPA core server (folder com.selvenex.services.mppa.core), the server that commands the station terminals and pumps, as far
// as the Web API sees it: its WCF service IMPPAServices (basicHttpBinding, http://tempuri.org/IMPPAServices/<op>) that
// the Web API's two MPPAServicesClients call (com.selvenex.services.mppa.api.MPPAServer and com.selvenex.services.mppa.businessLayer.Models.MPPAServer). Listens on
// http://127.0.0.1:<MPPA_CORE_PORT, default 8734>/MPPAServices and writes to the PostgreSQL database of
// MPPA_DB_CONNECTION what the core server writes for the Web API to read back: the "Transactions" and
// "TransactionActiveStatus" rows of each reservation and their status changes (TransactionStatusEnum names), the
// receipt ("Transactions"."Receipt", a "Receipts" row), the "CardAlias" rows of stored cards. It keeps in memory what
// it is told: a reserved pump is busy until its filling ends or is aborted, a card-entry token until it is asserted,
// an enrolled TWINT cash register, a started TWINT order. ExportStations writes the mandator's "Stations" rows as
// JSON to <MPPA_EXPORTED_STATIONS_DIR, default <temp>/mppa/ExportedStations>/<mandator name>/<folder name>.json.
// Each status is named as its callers compare it: Success/Failed for the phone's calls, success/failure for third
// parties, TWINT and AliasDelete (the business layer compares success), OK/KO for a point of purchase (Correlation_ID
// given). Codes: 000 done, 1003 pump busy, 1005 declined, 1008 no such site, transaction or card, 1010 not in a state for
// this step. Reservations are taken only at a site that a "Stations" row names. A Veltatro session start needs the
// station's AuthToken, kept as its terminal's CertificateThumbprint; without a pump it reserves none: the user's
// session becomes a reservation at the pump that SendVeltatroPayment names. A Car eWallet reservation starts the Car
// eWallet transaction at its REST API (MPPA_CEW_PORT, MPPA_CEW_CLIENT_ID/SECRET) and keeps its id (CeWTransactionID).
// POST requests need a Content-Length (curl -d "").
// Payment steps (card, mileage, indoor and above-site authorization, Veltatro payment, TWINT order, card-alias
// assertion) are declined unless a test approved that one request first; the station's side is driven the same way:
//   POST /control/approve?key=K  approves the next payment step whose transaction guid, user id, Correlation_ID, match
//        code or card-entry token is K (for a card entry also &pan=..&holder=..&expMonth=..&expYear=..).
//        AliasInsert's RedirectUrl (the card-entry page) is this address for its token.
//   POST /control/amount?key=K&amount=A  the station reports the amount of transaction K: a started filling ends
//        (TRIGGER_PULLED, COMPLETED, RECEIPT_RECEIVED, receipt written, pump free); an indoor purchase waits for the
//        phone's authorization (WAITING_FOR_MOBILEAUTH_RESPONSE). The transaction gets the pump's first linked
//        product (code, unit price, unit measure) and the mandator's currency. A third party's filling released with
//        no amount (MaxAmount 0) is post-paid: it stops at COMPLETED, and AuthorizCardAcq for it is the payment
//        (declined unless approved), after which it ends as above.
// Run until killed: mono stubs/MPPACoreServer/bin/MPPACoreServer.exe
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;
using System.Xml.Linq;
using Npgsql;
using SoapStandIn;

namespace MPPACoreServer
{
    public class Tx
    {
        public Guid Guid = Guid.NewGuid();
        public string UserId, CardAcceptorId, WorkstationId, ThirdParty, CorrelationId, MatchCode, Status, Order;
        public int? Pump;
        public decimal Amount;
        public bool PostPaid;
    }

    public static class Program
    {
        const string Contract = "http://tempuri.org/IMPPAServices/";
        static readonly XNamespace Wcf = "http://schemas.datacontract.org/2004/07/com.selvenex.services.mppa.core.WCFServices";
        static readonly XNamespace SecureCardData = "http://schemas.datacontract.org/2004/07/com.selvenex.services.mppa.businessLayer.Models.SaferPay.SecureCardData";
        static readonly XNamespace BusinessLayerModels = "http://schemas.datacontract.org/2004/07/BusinessLayer.Models";
        static readonly object Gate = new object();
        static readonly List<Tx> Active = new List<Tx>();
        static readonly Dictionary<string, NameValueCollection> Approvals = new Dictionary<string, NameValueCollection>();
        static readonly Dictionary<string, string> CardEntries = new Dictionary<string, string>();
        static readonly HashSet<string> CashRegisters = new HashSet<string>();
        static readonly Dictionary<string, string> VeltatroSessions = new Dictionary<string, string>();
        static string connection, exportFolder, baseUrl, carEWalletUrl;

        public static void Main()
        {
            var port = int.Parse(Environment.GetEnvironmentVariable("MPPA_CORE_PORT") ?? "8734");
            connection = Environment.GetEnvironmentVariable("MPPA_DB_CONNECTION") ?? "Host=127.0.0.1;Port=5432;Database=mppa;Username=mppa;Password=mppa-local";
            exportFolder = Environment.GetEnvironmentVariable("MPPA_EXPORTED_STATIONS_DIR") ?? Path.Combine(Path.GetTempPath(), "mppa", "ExportedStations");
            baseUrl = "http://127.0.0.1:" + port + "/";
            carEWalletUrl = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("MPPA_CEW_PORT") ?? "8737") + "/";
            var host = new SoapHost(port);

            // The phone's pump and indoor steps.
            On(host, "ReservePump", r => Reserve(new Tx { UserId = P(r, "userGuid"), CardAcceptorId = P(r, "cardAcceptorID"), WorkstationId = P(r, "workstationID"), Pump = I(r, "pumpID"), Amount = D(P(r, "preAuthAmount")) }, "Mobile"));
            On(host, "StartCarEWalletTransaction", r => StartCarEWallet(new Tx { UserId = UserByVin(P(r, "vehicle_id")), CardAcceptorId = P(r, "ppoi_id"), Pump = (int)D(P(r, "pump_nr")) }, r));
            On(host, "StartVeltatroSession", r =>
            {
                // Its refusal is named as StationClass compares it when a new Veltatro station starts its session.
                if (!VeltatroToken(P(r, "TSNumber"), P(r, "AuthToken")))
                    return Status(false, "Partner", "1005");
                if (I(r, "pumpNumber") > 0)
                    return Reserve(new Tx { UserId = P(r, "userId"), CardAcceptorId = P(r, "TSNumber"), Pump = I(r, "pumpNumber"), Amount = D(P(r, "preAuthAmount")) }, "Mobile");
                VeltatroSessions[P(r, "userId")] = P(r, "TSNumber");
                return Status(true, "Mobile", "000");
            });
            foreach (var op in new[] { "AuthorizCard", "AboveSiteAuth", "AuthorizeMileageCard", "CeWAuthorizCard" })
                On(host, op, r => Authorize(ByUser(r), "Mobile", false));
            On(host, "SendVeltatroPayment", r => Authorize(VeltatroSession(P(r, "userId"), I(r, "PumpNo")) ?? ByUser(r), "Mobile", false, I(r, "PumpNo")));
            foreach (var op in new[] { "AuthorizeIndoor", "AboveSiteAuthIndoor" })
                On(host, op, r => Authorize(ByUser(r), "Mobile", true));
            On(host, "AbortTransaction", r => Abort(ByUser(r), "Mobile"));
            On(host, "CeWAbortTransactionMobile", r => Abort(ByUser(r), "Mobile"));
            On(host, "ReserveIndoor", r => ReserveIndoor(new Tx { UserId = P(r, "userID"), CardAcceptorId = P(r, "cardAcceptorID"), ThirdParty = P(r, "thirdParty") }));

            // Third parties, TWINT and points of purchase (by site and pump).
            On(host, "ReservePumpAcq", r => Reserve(new Tx { CardAcceptorId = P(r, "cardAcceptorID"), WorkstationId = P(r, "workstationID"), Pump = I(r, "pumpID"), CorrelationId = P(r, "Correlation_ID"), ThirdParty = P(r, "ThirdParty") }, P(r, "Correlation_ID") != null ? "Pop" : "Partner"));
            On(host, "StartVeltatroSessionForThirdParty", r => !VeltatroToken(P(r, "TSNumber"), P(r, "AuthToken")) ? Status(false, "Partner", "1005") : Reserve(new Tx { CardAcceptorId = P(r, "TSNumber"), Pump = I(r, "PumpNumber"), ThirdParty = P(r, "ThirdParty") }, "Partner"));
            On(host, "AuthorizCardAcq", r =>
            {
                var tx = BySite(P(r, "cardAcceptorID"), I(r, "pumpID"), P(r, "TransactionGuid"), P(r, "ThirdParty"));
                var limit = r.Descendants().FirstOrDefault(e => e.Name.LocalName == "MaxAmount");
                var style = P(r, "correlationId") != null ? "Pop" : "Partner";
                if (tx != null && tx.Status == "COMPLETED")
                    return PayCompleted(tx, style);
                if (tx != null && limit != null && D(limit.Value) > 0) tx.Amount = D(limit.Value);
                if (tx != null && tx.Status == "PUMP_RESERVED") tx.PostPaid = style == "Partner" && (limit == null || D(limit.Value) == 0);
                return Authorize(tx, style, false);
            });
            On(host, "SendVeltatroPaymentForThirdParty", r => Authorize(Active.FirstOrDefault(t => t.CardAcceptorId == P(r, "TSNumber") && t.ThirdParty == P(r, "ThirdParty")), "Partner", false, I(r, "PumpNo")));
            On(host, "AuthorizeIndoorThirdParty", r => Authorize(BySite(P(r, "CardAcceptorId"), null, P(r, "TransactionGuid"), P(r, "MobileApplicationId")), "Partner", true));
            On(host, "AbortTransactionAcq", r => Abort(BySite(P(r, "cardAcceptorID"), I(r, "pumpID"), P(r, "TransactionGuid"), P(r, "thirdParty")), P(r, "thirdParty") != null ? "Partner" : "Pop"));
            On(host, "EnrollCashRegister", r =>
            {
                var known = SiteKnown(P(r, "CashRegisterId"));
                var ok = known && P(r, "MerchantId") != null;
                if (ok) CashRegisters.Add(P(r, "MerchantId") + "|" + P(r, "CashRegisterId"));
                return Status(ok, "Partner", ok ? "000" : known ? "1010" : "1008");
            });
            On(host, "StratOrder", r => StartOrder(BySite(P(r, "CashRegisterId"), null, P(r, "TransationGuid"), "TWINT"), P(r, "MerchantId") + "|" + P(r, "CashRegisterId"), P(r, "PairingUuid")));

            // Stored cards (SaferPay aliases).
            On(host, "AliasInsert", r =>
            {
                var token = Guid.NewGuid().ToString("N");
                CardEntries[token] = P(r, "UserId");
                return new[] { new XElement(SecureCardData + "Message", "Enter the card"), new XElement(SecureCardData + "RedirectUrl", baseUrl + "control/approve?key=" + token), new XElement(SecureCardData + "Success", "true"), new XElement(SecureCardData + "Token", token) };
            });
            On(host, "AliasAssertInsert", r => AssertCard(P(r, "UserId"), P(r, "Token"), P(r, "isDefault") == "true"));
            On(host, "AliasUpdate", r =>
            {
                var ok = Execute("update \"CardAlias\" set \"ExpMonth\" = @m, \"ExpYear\" = @y where \"AliasId\" = @a and \"UserId\" = @u", "m", I(r, "ExpMonth"), "y", I(r, "ExpYear"), "a", P(r, "AliasId"), "u", P(r, "UserId")) > 0;
                return Status(ok, "Mobile", ok ? "000" : "1008");
            });
            On(host, "AliasDelete", r =>
            {
                var ok = Execute("delete from \"CardAlias\" where \"AliasId\" = @a and \"UserId\" = @u", "a", P(r, "CardAlias"), "u", P(r, "UserId")) > 0;
                return Status(ok, "Partner", ok ? "000" : "1008");
            });

            // Administration.
            On(host, "ConnectToHost", r => ConnectToHost(new Guid(P(r, "HostGuid"))));
            On(host, "ExportStations", r => { ExportStations(new Guid(P(r, "mandatorGuid"))); return null; });

            new Thread(Control) { IsBackground = true }.Start(port);
            Console.WriteLine("MPPA core server stand-in on " + baseUrl + "MPPAServices, control on " + baseUrl + "control/");
            host.Run();
        }

        static void On(SoapHost host, string operation, Func<XElement, object> handler)
        {
            host.On(Contract + operation, r => { lock (Gate) return handler(r); });
        }

        // ---- pump and indoor transactions ----

        static object Reserve(Tx tx, string style)
        {
            if (!SiteKnown(tx.CardAcceptorId))
                return Status(false, style, "1008");
            if (tx.Pump > 0 && Active.Any(t => t.CardAcceptorId == tx.CardAcceptorId && t.Pump == tx.Pump))
                return Status(false, style, "1003");
            Begin(tx, "PUMP_RESERVED");
            return Status(true, style, "000");
        }

        static object ReserveIndoor(Tx tx)
        {
            var style = tx.ThirdParty != null ? "Partner" : "Mobile";
            if (!SiteKnown(tx.CardAcceptorId))
                return Status(false, style, "1008");
            tx.MatchCode = new Random().Next(100000, 1000000).ToString();
            Begin(tx, "INDOOR_RESERVED");
            return new[] { new XElement(Wcf + "Code", "000"), new XElement(Wcf + "Status", Name(true, style)), new XElement(Wcf + "TransactionMatchCode", tx.MatchCode) };
        }

        // A new reservation replaces what its user (or its third party at that pump) still has open here and the rows
        // left of earlier transactions. Its transaction is at the terminal named, else at one of the site's terminals.
        static void Begin(Tx tx, string status)
        {
            foreach (var old in Active.Where(t => tx.UserId != null ? t.UserId == tx.UserId : t.UserId == null && t.CardAcceptorId == tx.CardAcceptorId && t.ThirdParty == tx.ThirdParty && t.Pump == tx.Pump).ToList())
                Finish(old, "ABORTED", "ABORTED", null);
            if (tx.UserId != null)
                Execute("delete from \"TransactionActiveStatus\" where \"UserId\" = @u", "u", tx.UserId);
            else
                Execute("delete from \"TransactionActiveStatus\" where \"UserId\" is null and \"CardAcceptorID\" = @c and \"ThirdParty\" is not distinct from @p and \"PumpNumber\" is not distinct from @n", "c", tx.CardAcceptorId, "p", tx.ThirdParty, "n", tx.Pump);
            tx.Status = status;
            var now = DateTime.UtcNow;
            const string card = "(select \"CardGuid\" from \"AspNetUsers_Cards\" where \"UserId\" = @u order by \"IsDefault\" desc limit 1)";
            Execute("insert into \"Transactions\" (\"Guid\", \"UserId\", \"CardGuid\", \"TerminalGuid\", \"PumpNumber\", \"StartDateTime\", \"Status\", \"Correlation_ID\", \"TransactionMatchCode\") values (@g, @u, " + card +
                ", (select t.\"Guid\" from \"Terminals\" t join \"Stations\" s on s.\"Guid\" = t.\"StationGuid\" where s.\"CardAcceptorID\" = @c and t.\"WorkstationID\" = coalesce(@w, t.\"WorkstationID\") limit 1), @n, @t, @s, @k, @m)",
                "g", tx.Guid, "u", tx.UserId, "c", tx.CardAcceptorId, "w", tx.WorkstationId, "n", tx.Pump, "t", now, "s", status, "k", tx.CorrelationId, "m", tx.MatchCode);
            Execute("insert into \"TransactionActiveStatus\" (\"Guid\", \"UserId\", \"CardGuid\", \"ThirdParty\", \"CardAcceptorID\", \"WorkstationID\", \"PumpNumber\", \"ReservePumpRequestTime\", \"Status\", \"TransactionGuid\", \"TransactionMatchCode\") values (@a, @u, " + card + ", @p, @c, @w, @n, @t, @s, @g, @m)",
                "a", tx.Guid, "u", tx.UserId, "p", tx.ThirdParty, "c", tx.CardAcceptorId, "w", tx.WorkstationId, "n", tx.Pump, "t", now, "s", status, "g", tx.Guid, "m", tx.MatchCode);
            Active.Add(tx);
        }

        // A reserved pump is released (STARTED) and fills until the station reports the amount (so does an indoor
        // purchase authorized before it is rung up). AuthorizeIndoor: the purchase the station rang up is paid at once. A declined step leaves the transaction as it was.
        static object Authorize(Tx tx, string style, bool indoor, int? pump = null)
        {
            if (tx == null)
                return Status(false, style, "1008");
            if (indoor ? tx.Status != "WAITING_FOR_MOBILEAUTH_RESPONSE" : tx.Status != "PUMP_RESERVED" && tx.Status != "INDOOR_RESERVED" && tx.Status != "WAITING_FOR_MOBILEAUTH_RESPONSE")
                return Status(false, style, "1010");
            if (Approved(tx.Guid.ToString(), tx.UserId, tx.CorrelationId, tx.MatchCode) == null)
                return Status(false, style, "1005");
            if (indoor)
                Finish(tx, "SUCCEEDED", "RECEIPT_RECEIVED", Receipt(tx));
            else
            {
                if (pump != null)
                {
                    tx.Pump = pump;
                    Execute("update \"TransactionActiveStatus\" set \"PumpNumber\" = @n where \"TransactionGuid\" = @g", "n", pump, "g", tx.Guid);
                    Execute("update \"Transactions\" set \"PumpNumber\" = @n where \"Guid\" = @g", "n", pump, "g", tx.Guid);
                }
                Step(tx, "STARTED");
            }
            return Status(true, style, "000");
        }

        // A post-paid filling that stopped at COMPLETED is paid (declined unless approved) and then ends.
        static object PayCompleted(Tx tx, string style)
        {
            if (Approved(tx.Guid.ToString(), tx.CorrelationId) == null)
                return Status(false, style, "1005");
            Finish(tx, "SUCCEEDED", "RECEIPT_RECEIVED", Receipt(tx));
            return Status(true, style, "000");
        }

        // The Car eWallet transaction starts once the pump is reserved; a reservation that the Car eWallet refuses ends.
        static object StartCarEWallet(Tx tx, XElement request)
        {
            var answer = Reserve(tx, "Mobile");
            if (tx.Status != "PUMP_RESERVED")
                return answer;
            var id = CarEWalletStart(request);
            if (id == null)
            {
                Finish(tx, "ABORTED", "ABORTED", null);
                return Status(false, "Mobile", "1005");
            }
            Execute("update \"TransactionActiveStatus\" set \"CeWTransactionID\" = @i where \"TransactionGuid\" = @g", "i", id, "g", tx.Guid);
            Execute("update \"Transactions\" set \"CeWTransactionID\" = @i where \"Guid\" = @g", "i", id, "g", tx.Guid);
            return answer;
        }

        // POST /token and /start of the Car eWallet REST API; the business transaction id, or null when refused.
        static string CarEWalletStart(XElement request)
        {
            var json = new JavaScriptSerializer();
            try
            {
                using (var web = new WebClient())
                {
                    var form = new NameValueCollection { { "client_id", Environment.GetEnvironmentVariable("MPPA_CEW_CLIENT_ID") ?? "mppa" },
                        { "client_secret", Environment.GetEnvironmentVariable("MPPA_CEW_CLIENT_SECRET") ?? "mppa" }, { "scope", "carewallet" }, { "grant_type", "client_credentials" } };
                    var token = json.Deserialize<Dictionary<string, object>>(Encoding.UTF8.GetString(web.UploadValues(carEWalletUrl + "token", form)))["access_token"];
                    web.Headers["Authorization"] = "Bearer " + token;
                    web.Headers["Content-Type"] = "application/json";
                    var start = new Dictionary<string, string> { { "provider_id", P(request, "provider_id") }, { "ppoi_id", P(request, "ppoi_id") }, { "vehicle_id", P(request, "vehicle_id") }, { "pump_nr", P(request, "pump_nr") } };
                    return json.Deserialize<Dictionary<string, object>>(web.UploadString(carEWalletUrl + "start", json.Serialize(start)))["value"] as string;
                }
            }
            catch (WebException)
            {
                return null;
            }
        }

        // The Veltatro session that a user started without a pump becomes a reservation at the pump paid for.
        static Tx VeltatroSession(string userId, int? pump)
        {
            string site;
            if (userId == null || !VeltatroSessions.TryGetValue(userId, out site))
                return null;
            VeltatroSessions.Remove(userId);
            var tx = new Tx { UserId = userId, CardAcceptorId = site, Pump = pump };
            Begin(tx, "PUMP_RESERVED");
            return tx;
        }

        static bool VeltatroToken(string site, string token)
        {
            return Exists("select 1 from \"Stations\" s join \"Terminals\" t on t.\"StationGuid\" = s.\"Guid\" where s.\"CardAcceptorID\" = @c and t.\"CertificateThumbprint\" = @a", "c", site, "a", token);
        }

        static bool SiteKnown(string cardAcceptorId)
        {
            return Exists("select 1 from \"Stations\" where \"CardAcceptorID\" = @c", "c", cardAcceptorId);
        }

        static object Abort(Tx tx, string style)
        {
            if (tx == null)
                return Status(false, style, "1008");
            if (tx.Status == "TRIGGER_PULLED" || tx.Status == "COMPLETED")
                return Status(false, style, "1010");
            Finish(tx, "ABORTED", "ABORTED", null);
            return Status(true, style, "000");
        }

        static object StartOrder(Tx tx, string cashRegister, string pairing)
        {
            if (tx == null || !CashRegisters.Contains(cashRegister))
                return Status(false, "Partner", tx == null ? "1008" : "1010");
            if (tx.Status != "PUMP_RESERVED" || Approved(tx.Guid.ToString(), pairing) == null)
                return Status(false, "Partner", tx.Status != "PUMP_RESERVED" ? "1010" : "1005");
            tx.Order = Guid.NewGuid().ToString();
            Step(tx, "STARTED");
            return Status(true, "Partner", "000", tx.Order);
        }

        static void Step(Tx tx, string status)
        {
            tx.Status = status;
            Execute("update \"TransactionActiveStatus\" set \"Status\" = @s where \"TransactionGuid\" = @g", "s", status, "g", tx.Guid);
            Execute("update \"Transactions\" set \"Status\" = @s where \"Guid\" = @g", "s", status, "g", tx.Guid);
        }

        static void Finish(Tx tx, string transactionStatus, string activeStatus, string receipt)
        {
            Execute("update \"Transactions\" set \"Status\" = @s, \"EndDateTime\" = @e, \"TotalAmount\" = @a, \"Receipt\" = @r where \"Guid\" = @g",
                "s", transactionStatus, "e", DateTime.UtcNow, "a", receipt == null ? (object)null : tx.Amount, "r", receipt, "g", tx.Guid);
            if (receipt != null)
                Execute("insert into \"Receipts\" (\"Guid\", \"TransactionGuid\") values (@r, @g)", "r", Guid.NewGuid(), "g", tx.Guid);
            Execute("update \"TransactionActiveStatus\" set \"Status\" = @s where \"TransactionGuid\" = @g", "s", activeStatus, "g", tx.Guid);
            tx.Status = activeStatus;
            Active.Remove(tx);
        }

        static string Receipt(Tx tx)
        {
            var lines = new List<string>();
            Query("select \"Name\", \"Street1\", \"PostCode\", \"Town\" from \"Stations\" where \"CardAcceptorID\" = @c limit 1", row =>
            {
                lines.Add("         " + row["Name"]);
                lines.Add("         " + row["Street1"]);
                lines.Add("         " + row["PostCode"] + " " + row["Town"]);
            }, "c", tx.CardAcceptorId);
            lines.Add("Datum " + DateTime.Now.ToString("dd.MM.yyyy HH:mm"));
            lines.Add(tx.Pump != null ? "Zapfsäule " + tx.Pump : "Code " + tx.MatchCode);
            lines.Add("Beleg Nr. " + tx.Guid);
            lines.Add("Betrag " + tx.Amount.ToString("0.00", CultureInfo.InvariantCulture));
            lines.Add("Wir wünschen eine gute Fahrt");
            return string.Join("\n", lines);
        }

        static Tx ByUser(XElement request)
        {
            var user = P(request, "userGuid") ?? P(request, "userID") ?? P(request, "userId");
            return Active.LastOrDefault(t => t.UserId == user);
        }

        // A transaction of a third party (null: a point of purchase) at a site, never a phone user's.
        static Tx BySite(string cardAcceptorId, int? pump, string transactionGuid, string party)
        {
            return Active.LastOrDefault(t => t.UserId == null && t.ThirdParty == party && t.CardAcceptorId == cardAcceptorId && (pump == null || t.Pump == pump) && (string.IsNullOrEmpty(transactionGuid) || t.Guid.ToString() == transactionGuid.ToLowerInvariant()));
        }

        static string UserByVin(string vin)
        {
            string user = null;
            Query("select uc.\"UserId\" from \"AspNetUsers_Cards\" uc join \"Cards\" c on c.\"Guid\" = uc.\"CardGuid\" join \"VINs\" v on v.\"Guid\" = c.\"VINGuid\" where v.\"VinNumber\" = @v limit 1", row => user = (string)row["UserId"], "v", vin);
            return user;
        }

        // ---- stored cards ----

        static object AssertCard(string userId, string token, bool isDefault)
        {
            string owner;
            if (token == null || !CardEntries.TryGetValue(token, out owner) || owner != userId)
                return Status(false, "Mobile", "1008");
            var card = Approved(token);
            if (card == null)
                return Status(false, "Mobile", "1005");
            CardEntries.Remove(token);
            var pan = card["pan"] ?? "";
            var masked = new string('x', Math.Max(0, pan.Length - 4)) + pan.Substring(Math.Max(0, pan.Length - 4));
            if (isDefault)
                Execute("update \"CardAlias\" set \"IsDefault\" = false where \"UserId\" = @u", "u", userId);
            Execute("insert into \"CardAlias\" (\"Guid\", \"AliasId\", \"DisplayText\", \"ExpMonth\", \"ExpYear\", \"HolderName\", \"IsDefault\", \"Lifetime\", \"MaskedNumber\", \"Name\", \"PaymentMethod\", \"UserId\") values (@g, @a, @d, @m, @y, @h, @i, @l, @d, @h, @p, @u)",
                "g", Guid.NewGuid(), "a", Guid.NewGuid().ToString("N"), "d", masked, "m", (int)D(card["expMonth"]), "y", (int)D(card["expYear"]), "h", card["holder"], "i", isDefault, "l", 1600,
                "p", pan.StartsWith("4") ? "VISA" : pan.StartsWith("5") ? "MASTERCARD" : "CARD", "u", userId);
            return Status(true, "Mobile", "000");
        }

        // ---- administration ----

        static object ConnectToHost(Guid hostGuid)
        {
            string name = null, ip = null;
            int port = 0, timeout = 5;
            Query("select \"Name\", \"IP\", \"Port\", \"ConnectionTimeOut\" from \"Hosts\" where \"Guid\" = @g", row =>
            {
                name = (string)row["Name"];
                ip = row["IP"] as string;
                port = row["Port"] as int? ?? 0;
                timeout = row["ConnectionTimeOut"] as int? ?? timeout;
            }, "g", hostGuid);
            string message;
            var ok = false;
            if (name == null)
                message = "Host not found";
            else
            {
                try
                {
                    using (var client = new TcpClient())
                        ok = client.ConnectAsync(ip, port).Wait(timeout * 1000);
                    message = ok ? "Connected to " + name : "No answer from " + name;
                }
                catch (Exception e)
                {
                    message = "Connection to " + name + " failed: " + e.GetBaseException().Message;
                }
            }
            return new[] { new XElement(BusinessLayerModels + "Code", ok ? "000" : "1010"), new XElement(BusinessLayerModels + "Message", message), new XElement(BusinessLayerModels + "Status", ok ? "success" : "failure") };
        }

        static void ExportStations(Guid mandatorGuid)
        {
            string mandator = null;
            Query("select \"Name\" from \"Mandators\" where \"Guid\" = @g", row => mandator = (string)row["Name"], "g", mandatorGuid);
            if (mandator == null)
                return;
            var stations = new List<Dictionary<string, object>>();
            Query("select * from \"Stations\" where \"MandatorGuid\" = @g", row => stations.Add(row), "g", mandatorGuid);
            var folder = Path.Combine(exportFolder, mandator);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, Path.GetFileName(exportFolder.TrimEnd('/')) + ".json"), new JavaScriptSerializer().Serialize(stations));
        }

        // ---- answers ----

        static string Name(bool ok, string style)
        {
            return style == "Pop" ? (ok ? "OK" : "KO") : style == "Partner" ? (ok ? "success" : "failure") : (ok ? "Success" : "Failed");
        }

        static XElement[] Status(bool ok, string style, string code, string token = null)
        {
            return new[] { new XElement(Wcf + "Code", code), new XElement(Wcf + "Status", Name(ok, style)), token == null ? null : new XElement(Wcf + "Token", token) };
        }

        static string P(XElement request, string name)
        {
            var e = request.Elements().FirstOrDefault(x => x.Name.LocalName == name);
            return e == null || e.IsEmpty || (string)e.Attribute(XName.Get("nil", "http://www.w3.org/2001/XMLSchema-instance")) == "true" ? null : e.Value;
        }

        static int? I(XElement request, string name)
        {
            var value = P(request, name);
            return value == null ? (int?)null : int.Parse(value);
        }

        static decimal D(string value)
        {
            decimal d;
            return decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out d) ? d : 0;
        }

        // The first approval set for one of the keys, used up by this request; null when none.
        static NameValueCollection Approved(params string[] keys)
        {
            foreach (var key in keys.Where(k => k != null))
            {
                NameValueCollection approval;
                if (Approvals.TryGetValue(key, out approval))
                {
                    Approvals.Remove(key);
                    return approval;
                }
            }
            return null;
        }

        // ---- control endpoint ----

        static void Control(object port)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/control/");
            listener.Start();
            while (true)
            {
                var context = listener.GetContext();
                var query = context.Request.QueryString;
                var key = query["key"];
                string answer = null;
                try
                {
                    lock (Gate)
                    {
                        if (key != null && context.Request.HttpMethod == "POST" && context.Request.Url.AbsolutePath.EndsWith("/approve"))
                        {
                            Approvals[key] = new NameValueCollection(query);
                            answer = "approved " + key;
                        }
                        else if (key != null && context.Request.HttpMethod == "POST" && context.Request.Url.AbsolutePath.EndsWith("/amount"))
                            answer = StationAmount(key, D(query["amount"]));
                    }
                    var body = Encoding.UTF8.GetBytes(answer ?? "not found");
                    context.Response.StatusCode = answer == null ? 404 : 200;
                    context.Response.ContentType = "text/plain; charset=utf-8";
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
                catch (Exception e)
                {
                    // A POST without Content-Length has already been answered (411) by the listener.
                    Console.WriteLine("control: " + e.Message);
                }
            }
        }

        static string StationAmount(string key, decimal amount)
        {
            var tx = Active.LastOrDefault(t => t.Guid.ToString() == key.ToLowerInvariant() || t.UserId == key || t.MatchCode == key || t.CorrelationId == key);
            if (tx == null || (tx.Status != "STARTED" && tx.Status != "INDOOR_RESERVED"))
                return null;
            tx.Amount = amount;
            Execute("update \"Transactions\" t set \"Currency\" = (select m.\"Currency\" from \"Stations\" s join \"Mandators\" m on m.\"Guid\" = s.\"MandatorGuid\" where s.\"CardAcceptorID\" = @c limit 1), " +
                "(\"ProductCode\", \"ProductUnitPrice\", \"ProductUnitMeasure\") = (select p.\"ProductCode\", p.\"UnitPrice\", p.\"UnitMeasure\" from \"Pumps\" pu join \"ProductPumpLinks\" l on l.\"PumpGuid\" = pu.\"Guid\" " +
                "join \"Products\" p on p.\"Guid\" = l.\"ProductGuid\" where pu.\"TerminalGuid\" = t.\"TerminalGuid\" and pu.\"PumpNumber\" = t.\"PumpNumber\" order by l.\"Sequence\" limit 1) where t.\"Guid\" = @g",
                "c", tx.CardAcceptorId, "g", tx.Guid);
            if (tx.Status == "INDOOR_RESERVED")
            {
                Execute("update \"Transactions\" set \"TotalAmount\" = @a where \"Guid\" = @g", "a", amount, "g", tx.Guid);
                Step(tx, "WAITING_FOR_MOBILEAUTH_RESPONSE");
            }
            else
            {
                if (tx.MatchCode == null)
                {
                    Step(tx, "TRIGGER_PULLED");
                    Step(tx, "COMPLETED");
                }
                if (tx.PostPaid)
                    return tx.Guid + " " + tx.Status;
                Finish(tx, "SUCCEEDED", "RECEIPT_RECEIVED", Receipt(tx));
            }
            return tx.Guid + " " + tx.Status;
        }

        // ---- database ----

        static NpgsqlCommand Command(NpgsqlConnection db, string sql, object[] parameters)
        {
            var command = new NpgsqlCommand(sql, db);
            for (var i = 0; i < parameters.Length; i += 2)
                command.Parameters.AddWithValue((string)parameters[i], parameters[i + 1] ?? DBNull.Value);
            return command;
        }

        static int Execute(string sql, params object[] parameters)
        {
            using (var db = new NpgsqlConnection(connection))
            {
                db.Open();
                using (var command = Command(db, sql, parameters))
                    return command.ExecuteNonQuery();
            }
        }

        static bool Exists(string sql, params object[] parameters)
        {
            var found = false;
            Query(sql, row => found = true, parameters);
            return found;
        }

        static void Query(string sql, Action<Dictionary<string, object>> onRow, params object[] parameters)
        {
            using (var db = new NpgsqlConnection(connection))
            {
                db.Open();
                using (var command = Command(db, sql, parameters))
                using (var reader = command.ExecuteReader())
                    while (reader.Read())
                        onRow(Enumerable.Range(0, reader.FieldCount).ToDictionary(reader.GetName, i => reader.IsDBNull(i) ? null : reader.GetValue(i)));
            }
        }
    }
}
