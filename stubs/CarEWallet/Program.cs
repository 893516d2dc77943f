// Stands in for the Car eWallet REST API that the Web API calls with RestSharp at the CeW* appSettings
// (CarEWalletController, StationClass / StationController GetToken and CarEWalletPPoI, FillingController's abort).
// An HttpListener on http://127.0.0.1:<MPPA_CEW_PORT, default 8737>/ that keeps in memory what it is told:
// - POST /token (form client_id, client_secret, scope, grant_type=client_credentials): client id and secret must be
//   MPPA_CEW_CLIENT_ID and MPPA_CEW_CLIENT_SECRET (none set: every request refused), else 401 invalid_client; answers
//   {token_type, expires_in, ext_expires_in, access_token}, a token valid one hour. Every other call except /control/*
//   needs "Authorization: Bearer <that token>", else 401.
// - POST /start {provider_id, ppoi_id, vehicle_id, pump_nr[, fuel_type]}: the pPOI must be one it was given for that
//   provider (else 404) and the vehicle without a started transaction (else 409); keeps the transaction (status
//   started, site and service type of the pPOI) and answers {correlation_id, status accepted, value =
//   business_transaction_id, value_type, execution_time}; refusals carry status rejected and a description.
// - POST /stop {business_transaction_id}: stops that started transaction (unknown 404, already stopped 409).
// - GET /transactions?start_time&end_time[&business_transaction_id&vehicle_identifier&site_id&service_type&fuel_type
//   &page_number&page_limit]: the transactions started in that time, filtered, one page (default 1, 10 a page);
//   GET /transactions/<service_type>/<business_transaction_id>: that one (else 404).
// - GET /ppois?vehicle_identifier&radius[&lat&lon]: the pPOIs it was given whose geometry.coordinates ([lon, lat])
//   lie within radius metres of lat/lon, or else of the vehicle's position given through /control/vehicles; all of
//   them when neither is known.
// - POST /control/ppois (a JSON array of pPOIs as the API answers them) replaces the pPOI list; POST /control/vehicles
//   ([{vehicle_identifier, lat, lon}]) sets vehicle positions.
// Run until killed: mono stubs/CarEWallet/bin/CarEWallet.exe
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace CarEWallet
{
    public static class Program
    {
        static readonly Dictionary<string, DateTime> tokens = new Dictionary<string, DateTime>();
        static readonly List<JObject> transactions = new List<JObject>();
        static readonly Dictionary<string, double[]> vehicles = new Dictionary<string, double[]>();
        static JArray ppois = new JArray();
        static string clientId, clientSecret;

        public static void Main()
        {
            var port = int.Parse(Environment.GetEnvironmentVariable("MPPA_CEW_PORT") ?? "8737");
            clientId = Environment.GetEnvironmentVariable("MPPA_CEW_CLIENT_ID");
            clientSecret = Environment.GetEnvironmentVariable("MPPA_CEW_CLIENT_SECRET");
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("Car eWallet stand-in on http://127.0.0.1:" + port + "/");
            while (true)
            {
                var context = listener.GetContext();
                int status;
                JToken answer;
                try
                {
                    var body = new StreamReader(context.Request.InputStream).ReadToEnd();
                    status = Handle(context.Request, body, out answer);
                }
                catch (Exception e)
                {
                    status = 400;
                    answer = new JObject { ["error"] = e.Message };
                }
                var bytes = Encoding.UTF8.GetBytes(answer.ToString(Newtonsoft.Json.Formatting.None));
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        static int Handle(HttpListenerRequest request, string body, out JToken answer)
        {
            var path = request.Url.AbsolutePath.TrimEnd('/');
            var query = request.QueryString;
            if (request.HttpMethod == "POST" && path == "/token")
                return Token(Form(body), out answer);
            if (request.HttpMethod == "POST" && path == "/control/ppois")
            {
                ppois = JArray.Parse(body);
                answer = new JObject { ["count"] = ppois.Count };
                return 200;
            }
            if (request.HttpMethod == "POST" && path == "/control/vehicles")
            {
                foreach (var vehicle in JArray.Parse(body))
                    vehicles[(string)vehicle["vehicle_identifier"]] = new[] { (double)vehicle["lat"], (double)vehicle["lon"] };
                answer = new JObject { ["count"] = vehicles.Count };
                return 200;
            }

            DateTime expiry;
            var authorization = request.Headers["Authorization"] ?? "";
            if (!authorization.StartsWith("Bearer ") || !tokens.TryGetValue(authorization.Substring(7), out expiry) || expiry < DateTime.UtcNow)
            {
                answer = new JObject { ["error"] = "invalid_token" };
                return 401;
            }
            if (request.HttpMethod == "POST" && path == "/start")
                return Start(JObject.Parse(body), out answer);
            if (request.HttpMethod == "POST" && path == "/stop")
                return Stop(JObject.Parse(body), out answer);
            if (request.HttpMethod == "GET" && path == "/transactions")
                return Transactions(query, out answer);
            if (request.HttpMethod == "GET" && path.StartsWith("/transactions/"))
            {
                var parts = path.Split('/');
                answer = transactions.FirstOrDefault(t => parts.Length == 4 && (string)t["service_type"] == parts[2] && (string)t["business_transaction_id"] == parts[3]);
                return answer == null ? NotFound(out answer) : 200;
            }
            if (request.HttpMethod == "GET" && path == "/ppois")
                return Ppois(query, out answer);
            return NotFound(out answer);
        }

        static int NotFound(out JToken answer)
        {
            answer = new JObject { ["error"] = "not_found" };
            return 404;
        }

        static Dictionary<string, string> Form(string body)
        {
            return body.Split('&').Where(p => p.Contains('=')).Select(p => p.Split(new[] { '=' }, 2))
                .ToDictionary(p => Uri.UnescapeDataString(p[0].Replace('+', ' ')), p => Uri.UnescapeDataString(p[1].Replace('+', ' ')));
        }

        static int Token(Dictionary<string, string> form, out JToken answer)
        {
            string id, secret, grant;
            form.TryGetValue("client_id", out id);
            form.TryGetValue("client_secret", out secret);
            form.TryGetValue("grant_type", out grant);
            if (grant != "client_credentials")
            {
                answer = new JObject { ["error"] = "unsupported_grant_type" };
                return 400;
            }
            if (string.IsNullOrEmpty(clientId) || string.IsNullOrEmpty(clientSecret) || id != clientId || secret != clientSecret)
            {
                answer = new JObject { ["error"] = "invalid_client" };
                return 401;
            }
            var bytes = new byte[32];
            using (var random = RandomNumberGenerator.Create())
                random.GetBytes(bytes);
            var token = BitConverter.ToString(bytes).Replace("-", "");
            tokens[token] = DateTime.UtcNow.AddHours(1);
            answer = new JObject { ["token_type"] = "Bearer", ["expires_in"] = 3600, ["ext_expires_in"] = 3600, ["access_token"] = token };
            return 200;
        }

        static JObject Reply(string status, string value, string description)
        {
            return new JObject
            {
                ["correlation_id"] = Guid.NewGuid().ToString(), ["status"] = status, ["value"] = value,
                ["value_type"] = value == null ? null : "business_transaction_id", ["description"] = description, ["execution_time"] = Now()
            };
        }

        static string Now()
        {
            return DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'");
        }

        static int Start(JObject body, out JToken answer)
        {
            var ppoi = ppois.FirstOrDefault(p => (string)p["ppoi_id"] == (string)body["ppoi_id"] && (string)p["provider_id"] == (string)body["provider_id"]);
            if (ppoi == null)
            {
                answer = Reply("rejected", null, "Unknown pPOI " + body["ppoi_id"] + " of provider " + body["provider_id"]);
                return 404;
            }
            if (transactions.Any(t => (string)t["vehicle_id"] == (string)body["vehicle_id"] && (string)t["status"] == "started"))
            {
                answer = Reply("rejected", null, "Vehicle " + body["vehicle_id"] + " has a started transaction");
                return 409;
            }
            var id = Guid.NewGuid().ToString();
            var serviceTypes = ppoi["service_type"] as JArray;
            transactions.Add(new JObject
            {
                ["business_transaction_id"] = id, ["provider_id"] = body["provider_id"], ["fleet_id"] = null, ["site_id"] = ppoi["site_id"],
                ["vehicle_id"] = body["vehicle_id"], ["threshold"] = 0, ["status"] = "started",
                ["service_type"] = serviceTypes != null && serviceTypes.Count > 0 ? serviceTypes[0] : "fuelling",
                ["actions"] = new JObject { ["start"] = new JObject { ["execution_time"] = Now(), ["executed_by"] = clientId,
                    ["payload"] = new JObject { ["pump_nr"] = body["pump_nr"], ["fuel_type"] = body["fuel_type"] } } }
            });
            answer = Reply("accepted", id, "Transaction started");
            return 200;
        }

        static int Stop(JObject body, out JToken answer)
        {
            var id = (string)body["business_transaction_id"];
            var transaction = transactions.FirstOrDefault(t => (string)t["business_transaction_id"] == id);
            if (transaction == null || (string)transaction["status"] != "started")
            {
                answer = Reply("rejected", id, transaction == null ? "Unknown transaction" : "Transaction is " + transaction["status"]);
                return transaction == null ? 404 : 409;
            }
            transaction["status"] = "stopped";
            transaction["actions"]["stop"] = new JObject { ["execution_time"] = Now(), ["executed_by"] = clientId };
            answer = Reply("accepted", id, "Transaction stopped");
            return 200;
        }

        static int Transactions(System.Collections.Specialized.NameValueCollection query, out JToken answer)
        {
            var from = DateTime.Parse(query["start_time"], CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
            var to = DateTime.Parse(query["end_time"], CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
            var filters = new Dictionary<string, string> { ["business_transaction_id"] = "business_transaction_id", ["vehicle_identifier"] = "vehicle_id", ["site_id"] = "site_id", ["service_type"] = "service_type" };
            var found = transactions.Where(t =>
            {
                var started = DateTime.Parse((string)t["actions"]["start"]["execution_time"], CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
                return started >= from && started <= to
                       && filters.All(f => query[f.Key] == null || (string)t[f.Value] == query[f.Key])
                       && (query["fuel_type"] == null || (string)t["actions"]["start"]["payload"]["fuel_type"] == query["fuel_type"]);
            });
            var page = int.Parse(query["page_number"] ?? "1");
            var limit = int.Parse(query["page_limit"] ?? "10");
            answer = new JArray(found.Skip((Math.Max(page, 1) - 1) * limit).Take(limit));
            return 200;
        }

        static int Ppois(System.Collections.Specialized.NameValueCollection query, out JToken answer)
        {
            double[] center = null;
            if (query["lat"] != null && query["lon"] != null)
                center = new[] { double.Parse(query["lat"], CultureInfo.InvariantCulture), double.Parse(query["lon"], CultureInfo.InvariantCulture) };
            else if (query["vehicle_identifier"] != null && vehicles.ContainsKey(query["vehicle_identifier"]))
                center = vehicles[query["vehicle_identifier"]];
            var radius = double.Parse(query["radius"] ?? "0", CultureInfo.InvariantCulture);
            answer = new JArray(ppois.Where(p => center == null || Distance(center, (double)p["geometry"]["coordinates"][1], (double)p["geometry"]["coordinates"][0]) <= radius));
            return 200;
        }

        // Great-circle distance in metres.
        static double Distance(double[] from, double lat, double lon)
        {
            Func<double, double> rad = d => d * Math.PI / 180;
            var a = Math.Pow(Math.Sin(rad(lat - from[0]) / 2), 2) + Math.Cos(rad(from[0])) * Math.Cos(rad(lat)) * Math.Pow(Math.Sin(rad(lon - from[1]) / 2), 2);
            return 2 * 6371000 * Math.Asin(Math.Sqrt(a));
        }
    }
}
