// Stands in for the charging WCF service (contract IMPPAChargingService, data contracts of MPPACharging.WCFService,
// basicHttpBinding) that the Web API's MPPAChargingServiceClient calls. Listens on
// http://127.0.0.1:<MPPA_CHARGING_PORT, default 8735>/ (any path) and, as the charging server does, writes the
// MPPA database (MPPA_DB_CONNECTION) with parameterized SQL. It keeps the sessions it starts:
// - AuthorizeRemoteStart(userId, stationGuid, evseId, evcoId): the EVSE must be a charging point of that station
//   (else failure 1008), free and the user without a running session (else already_exists 1023). Starts the session,
//   inserts its "Transactions" row and the "TransactionActiveStatus" row (Status STARTED, HubjectSessionId = the
//   session id) and answers success 0 with the TransactionGuid.
// - AuthorizeRemoteStop(userId, stationGuid, evseId, transactionGuid): ends that user's running session at that EVSE
//   (else failure 1008). Energy = the charging point's maximumPower (kW) x hours charged; cost = hours x
//   MPPA_CHARGING_HOUR_PRICE (default 1.20) + kWh x MPPA_CHARGING_KWH_PRICE (default 0.45) in MPPA_CHARGING_CURRENCY
//   (default CHF). Inserts the OCHP CDR ("OCHPCdrInfoes": station address, connector, contract = evcoId) and its two
//   periods ("OCHPCdrPeriods": time cost, energy cost), completes the transaction (end, energy, amount, receipt) and
//   sets the active row to COMPLETED.
// - GetChargingDetails(transactionGuid): success 0 for a stopped session, failure 1023 while it runs, 1008 if unknown.
// Run until killed: mono stubs/ChargingService/bin/ChargingService.exe
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Npgsql;
using SoapStandIn;

namespace ChargingService
{
    public static class Program
    {
        const string Contract = "http://tempuri.org/IMPPAChargingService/";
        static readonly XNamespace Data = "http://schemas.datacontract.org/2004/07/MPPACharging.WCFService";
        static readonly XNamespace Xsi = "http://www.w3.org/2001/XMLSchema-instance";
        static readonly Dictionary<Guid, ChargingSession> sessions = new Dictionary<Guid, ChargingSession>();
        static string connection;

        class ChargingSession
        {
            public string UserId, EvseId, EvcoId;
            public Guid StationGuid, ChargingPointGuid, ActiveGuid;
            public double MaxPower;
            public DateTime Start;
            public DateTime? End;
        }

        public static void Main()
        {
            var port = int.Parse(Environment.GetEnvironmentVariable("MPPA_CHARGING_PORT") ?? "8735");
            connection = Environment.GetEnvironmentVariable("MPPA_DB_CONNECTION") ?? "Host=127.0.0.1;Port=5432;Database=mppa;Username=mppa;Password=mppa-local";
            var host = new SoapHost(port);
            host.On(Contract + "AuthorizeRemoteStart", Start);
            host.On(Contract + "AuthorizeRemoteStop", Stop);
            host.On(Contract + "GetChargingDetails", Details);
            Console.WriteLine("ChargingService stand-in on http://127.0.0.1:" + port + "/");
            host.Run();
        }

        static string Arg(XElement request, string name)
        {
            var element = request.Elements().FirstOrDefault(e => e.Name.LocalName == name);
            return element == null || element.Attribute(Xsi + "nil") != null ? null : element.Value;
        }

        static XElement[] Status(string status, string code, Guid transactionGuid)
        {
            return new[]
            {
                new XElement(Data + "Code", code),
                new XElement(Data + "Status", status),
                new XElement(Data + "TransactionGuid", transactionGuid)
            };
        }

        static object Start(XElement request)
        {
            string userId = Arg(request, "userId"), evseId = Arg(request, "evseId"), evcoId = Arg(request, "evcoId");
            var stationGuid = Guid.Parse(Arg(request, "stationGuid"));
            using (var db = Open())
            {
                var point = Query(db, "select \"Guid\", coalesce(\"maximumPower\", 0) from \"ChargingPoints\" where \"StationGuid\" = @station and \"EvseId\" = @evse",
                    ("station", stationGuid), ("evse", evseId));
                if (point == null)
                    return Status("failure", "1008", Guid.Empty);
                if (sessions.Values.Any(s => s.End == null && (s.UserId == userId || s.ChargingPointGuid == (Guid)point[0])))
                    return Status("already_exists", "1023", Guid.Empty);

                var transactionGuid = Guid.NewGuid();
                var session = new ChargingSession { UserId = userId, EvseId = evseId, EvcoId = evcoId, StationGuid = stationGuid, ChargingPointGuid = (Guid)point[0], MaxPower = Convert.ToDouble(point[1]), ActiveGuid = Guid.NewGuid(), Start = DateTime.UtcNow };
                Execute(db, "insert into \"Transactions\" (\"Guid\", \"UserId\", \"CardGuid\", \"CardId\", \"ChargingPointGuid\", \"HubjectSessionId\", \"StartDateTime\", \"Status\") " +
                            "values (@guid, @user, (select \"Guid\" from \"Cards\" where \"EvcoId\" = @evco limit 1), @evco, @point, @session, @start, 'STARTED')",
                    ("guid", transactionGuid), ("user", userId), ("evco", evcoId), ("point", session.ChargingPointGuid), ("session", transactionGuid.ToString()), ("start", session.Start));
                Execute(db, "insert into \"TransactionActiveStatus\" (\"Guid\", \"UserId\", \"CardGuid\", \"CardId\", \"TransactionGuid\", \"HubjectSessionId\", \"Status\") " +
                            "select @guid, @user, \"CardGuid\", \"CardId\", \"Guid\", \"HubjectSessionId\", 'STARTED' from \"Transactions\" where \"Guid\" = @transaction",
                    ("guid", session.ActiveGuid), ("user", userId), ("transaction", transactionGuid));
                sessions[transactionGuid] = session;
                return Status("success", "0", transactionGuid);
            }
        }

        static object Stop(XElement request)
        {
            string userId = Arg(request, "userId"), evseId = Arg(request, "evseId"), given = Arg(request, "transactionGuid");
            var stationGuid = Guid.Parse(Arg(request, "stationGuid"));
            var found = sessions.FirstOrDefault(s => s.Value.End == null && s.Value.UserId == userId && s.Value.EvseId == evseId && s.Value.StationGuid == stationGuid
                                                     && (given == null || s.Key == Guid.Parse(given)));
            if (found.Value == null)
                return Status("failure", "1008", Guid.Empty);

            var session = found.Value;
            session.End = DateTime.UtcNow;
            var hours = (session.End.Value - session.Start).TotalHours;
            var energy = Math.Round((decimal)(session.MaxPower * hours), 4);
            var timeCost = Math.Round((decimal)hours * Setting("MPPA_CHARGING_HOUR_PRICE", "1.20"), 4);
            var energyCost = Math.Round(energy * Setting("MPPA_CHARGING_KWH_PRICE", "0.45"), 4);
            var currency = Environment.GetEnvironmentVariable("MPPA_CHARGING_CURRENCY") ?? "CHF";
            var duration = (session.End.Value - session.Start).ToString(@"hh\:mm\:ss");
            using (var db = Open())
            {
                var place = Query(db, "select s.\"Name\", s.\"Street1\", s.\"PostCode\", s.\"Town\", c.\"ConnectorStandard\", c.\"ConnectorFormat\", f.\"PowerType\" " +
                                      "from \"Stations\" s left join \"ChargePointConnectors\" pc on pc.\"ChargePointGuid\" = @point left join \"Connectors\" c on c.\"Guid\" = pc.\"ConnectorsGuid\" " +
                                      "left join \"ChargingPointChargingFacilities\" pf on pf.\"ChargingPointGuid\" = @point left join \"ChargingFacilities\" f on f.\"Guid\" = pf.\"ChargingFacilitiesGuid\" " +
                                      "where s.\"Guid\" = @station limit 1", ("point", session.ChargingPointGuid), ("station", stationGuid));
                var cdrGuid = Guid.NewGuid();
                Execute(db, "insert into \"OCHPCdrInfoes\" (\"Guid\", \"Address\", \"ChargePointType\", \"City\", \"ConnectorFormat\", \"ConnectorStandard\", \"ContractId\", \"Duration\", \"EndDateTime\", \"EvseId\", \"MaxSocketPower\", \"ZipCode\") " +
                            "values (@guid, @address, @type, @city, @format, @standard, @contract, @duration, @end, @evse, @power, @zip)",
                    ("guid", cdrGuid), ("address", place[1]), ("type", place[6]), ("city", place[3]), ("format", place[5]), ("standard", place[4]), ("contract", session.EvcoId),
                    ("duration", duration), ("end", session.End.Value), ("evse", session.EvseId), ("power", session.MaxPower.ToString(CultureInfo.InvariantCulture)), ("zip", place[2]));
                foreach (var cost in new[] { timeCost, energyCost })
                    Execute(db, "insert into \"OCHPCdrPeriods\" (\"Guid\", \"BillingValueField\", \"CdrGuid\", \"Currency\") values (@guid, @value, @cdr, @currency)",
                        ("guid", Guid.NewGuid()), ("value", cost), ("cdr", cdrGuid), ("currency", currency));

                var receipt = string.Join("\n", place[0], place[1], place[2] + " " + place[3], "", "Datum " + session.End.Value.ToLocalTime(), "Evse ID: " + session.EvseId,
                    "ContractId: " + session.EvcoId, "Duration: " + duration, "Energy: " + energy + " kWh", "Betrag " + currency + " " + (timeCost + energyCost));
                Execute(db, "update \"Transactions\" set \"EndDateTime\" = @end, \"ConsumedEnergy\" = @energy, \"TotalAmount\" = @amount, \"Currency\" = @currency, \"Receipt\" = @receipt, \"Status\" = 'COMPLETED' where \"Guid\" = @guid",
                    ("end", session.End.Value), ("energy", energy), ("amount", timeCost + energyCost), ("currency", currency), ("receipt", receipt), ("guid", found.Key));
                Execute(db, "update \"TransactionActiveStatus\" set \"Status\" = 'COMPLETED' where \"Guid\" = @guid", ("guid", session.ActiveGuid));
            }
            return Status("success", "0", found.Key);
        }

        static object Details(XElement request)
        {
            var transactionGuid = Guid.Parse(Arg(request, "transactionGuid"));
            ChargingSession session;
            if (!sessions.TryGetValue(transactionGuid, out session))
                return Status("failure", "1008", transactionGuid);
            return session.End == null ? Status("failure", "1023", transactionGuid) : Status("success", "0", transactionGuid);
        }

        static decimal Setting(string name, string fallback)
        {
            return decimal.Parse(Environment.GetEnvironmentVariable(name) ?? fallback, CultureInfo.InvariantCulture);
        }

        static NpgsqlConnection Open()
        {
            var db = new NpgsqlConnection(connection);
            db.Open();
            return db;
        }

        static NpgsqlCommand Command(NpgsqlConnection db, string sql, (string, object)[] values)
        {
            var command = new NpgsqlCommand(sql, db);
            foreach (var value in values)
                command.Parameters.AddWithValue(value.Item1, value.Item2 ?? DBNull.Value);
            return command;
        }

        static object[] Query(NpgsqlConnection db, string sql, params (string, object)[] values)
        {
            using (var reader = Command(db, sql, values).ExecuteReader())
            {
                if (!reader.Read())
                    return null;
                var row = new object[reader.FieldCount];
                reader.GetValues(row);
                return row.Select(v => v == DBNull.Value ? null : v).ToArray();
            }
        }

        static void Execute(NpgsqlConnection db, string sql, params (string, object)[] values)
        {
            Command(db, sql, values).ExecuteNonQuery();
        }
    }
}
