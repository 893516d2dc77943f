/*
 * Proxies car e-wallet requests from the app to an external service over HTTP and returns its
 * replies. Every action except GetStations first calls GetToken, which posts a client-credentials
 * form to the token URL from app settings, then sends the token as a Bearer header to an endpoint
 * URL also read from app settings. Nothing is cached, so each action makes two outbound requests.
 * Bodies are anonymous objects serialized with Json.NET, with AsText turning nulls into empty
 * strings, and JSON replies are deserialized into business-layer models or passed back raw.
 */
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using com.selvenex.services.mppa.api.App_Start;
using com.selvenex.services.mppa.businessLayer.Models;
using com.selvenex.services.mppa.businessLayer.Models.BusinessLogic;
using com.selvenex.services.mppa.datamodel;
using com.selvenex.services.mppa.businessLayer.Models.Models;
using System.Web.Configuration;

namespace com.selvenex.services.mppa.api.Controllers
{
    public class CarEWalletController : ApiController
    {
        /// <summary>
        /// Set anew on each GetStations call with a fresh MPPAEntities context; no other action
        /// reads it.
        /// </summary>
        StationClass _station;

        [HttpGet]
        [UsernamePasswordAuthorize]
        public IQueryable<StationModelForCarEWallet> GetStations()
        {
            _station = new StationClass(new MPPAEntities());
            return _station.GetStationsForCarEWallet();
        }

        /// <summary>
        /// Performs an OAuth 2.0 client-credentials grant with client id, secret and scope from app
        /// settings sent as form fields, and returns the access_token of the reply. With no verb
        /// attribute, Web API's naming convention maps this Get-prefixed method to GET.
        /// </summary>
        [CookieAuthorize]
        public string GetToken()
        {
            var client = new RestClient(WebConfigurationManager.AppSettings["CeWTokenURL"]);
            client.Timeout = -1;
            var request = new RestRequest(Method.POST);
            request.AddHeader("Content-Type", "application/x-www-form-urlencoded");
            request.AddHeader("Cookie", "stsservicecookie=estsfd; fpc=ArqOFEsZjBFOvUBGdTHdbFGv6g4XAQAAAG906tYOAAAAy2stmAEAAADGdOrWDgAAAPyOTuYBAAAAXXXq1g4AAAA; x-ms-gateway-slice=prod");
            request.AddParameter("client_id", WebConfigurationManager.AppSettings["CeWClientID"]);
            request.AddParameter("client_secret", WebConfigurationManager.AppSettings["CeWClientSecret"]);
            request.AddParameter("scope", WebConfigurationManager.AppSettings["CeWScope"]);
            request.AddParameter("grant_type", "client_credentials");
            IRestResponse response = client.Execute(request);

            Token tokenStatus = new Token();
            // An empty reply body deserializes to null, and reading AccessToken then throws.
            tokenStatus = Newtonsoft.Json.JsonConvert.DeserializeObject<Token>(response.Content);

            return tokenStatus.AccessToken;
        }

        [HttpPost]
        [CookieAuthorize]
        public CarEWalletStartTransactionResponse CarEWalletStartTransaction([FromBody] CarEWalletStartTransactionModel model)
        {
            var token = GetToken();
            var client = new RestClient(WebConfigurationManager.AppSettings["CeWStartURL"]);
            client.Timeout = -1;
            var request = new RestRequest(Method.POST);
            request.AddHeader("Authorization", "Bearer " + token);
            request.AddHeader("Content-Type", "application/json");
            // The two bodies differ only in fuel_type: a null fuel_type drops the key from the
            // JSON, where AsText would otherwise send it as an empty string. For example,
            // provider_id 7 and pump_nr 2 with no fuel type give four keys, each value a JSON
            // string such as "7".
            if (model.fuel_type != null)
            {
                var body = Newtonsoft.Json.JsonConvert.SerializeObject(new
                {
                    provider_id = AsText(model.provider_id),
                    ppoi_id = AsText(model.ppoi_id),
                    vehicle_id = AsText(model.vehicle_id),
                    pump_nr = AsText(model.pump_nr),
                    fuel_type = AsText(model.fuel_type)
                });
                request.AddParameter("application/json", body, ParameterType.RequestBody);
            }
            else
            {
                var body = Newtonsoft.Json.JsonConvert.SerializeObject(new
                {
                    provider_id = AsText(model.provider_id),
                    ppoi_id = AsText(model.ppoi_id),
                    vehicle_id = AsText(model.vehicle_id),
                    pump_nr = AsText(model.pump_nr)
                });
                request.AddParameter("application/json", body, ParameterType.RequestBody);
            }
            IRestResponse response = client.Execute(request);

            // Fields missing from the reply stay at their default values.
            var responseStatus = Newtonsoft.Json.JsonConvert.DeserializeObject<CarEWalletStartTransactionResponse>(response.Content);

            return responseStatus;
        }

        /// <summary>
        /// Takes its values from the query string instead of a body. fuel_type is always sent, as
        /// an empty string when missing, and the RestSharp response is returned unparsed.
        /// </summary>
        [CookieAuthorize]
        public IRestResponse CarEWalletStartTransaction2(string provider_id, string ppoi_id, string vehicle_id, string pump_nr, string fuel_type)
        {
            var token = GetToken();
            var client = new RestClient(WebConfigurationManager.AppSettings["CeWStartURL"]);
            client.Timeout = -1;
            var request = new RestRequest(Method.POST);
            request.AddHeader("Authorization", "Bearer " + token);
            request.AddHeader("Content-Type", "application/json");
            var body = Newtonsoft.Json.JsonConvert.SerializeObject(new
            {
                provider_id = AsText(provider_id),
                ppoi_id = AsText(ppoi_id),
                vehicle_id = AsText(vehicle_id),
                pump_nr = AsText(pump_nr),
                fuel_type = AsText(fuel_type)
            });
            request.AddParameter("application/json", body, ParameterType.RequestBody);
            IRestResponse response = client.Execute(request);

            return response;
        }

        [HttpPost]
        [CookieAuthorize]
        public IHttpActionResult CarEWalletStopTransaction([FromBody] CarEWalletStopTransactionModel model)
        {
            var token = GetToken();
            var client = new RestClient(WebConfigurationManager.AppSettings["CeWStopURL"]);
            client.Timeout = -1;
            var request = new RestRequest(Method.POST);
            request.AddHeader("Authorization", "Bearer " + token);
            request.AddHeader("Content-Type", "application/json");
            var body = Newtonsoft.Json.JsonConvert.SerializeObject(new
            {
                business_transaction_id = AsText(model.business_transaction_id)
            });
            request.AddParameter("application/json", body, ParameterType.RequestBody);
            IRestResponse response = client.Execute(request);

            // The external reply body is wrapped unchanged in a 200 result, whatever status the
            // external service gave.
            return Ok(response.Content);
        }

        /// <summary>
        /// start_time and end_time always go into the query. Other filters are added only when set,
        /// with null strings and zero numbers meaning not set, so a page_number, mileage or
        /// fueling_amount of 0 is never sent.
        /// </summary>
        [HttpGet]
        [CookieAuthorize]
        public IQueryable<CarEWalletTransactionDetails> CarEWalletGetTransactionsDetails([FromUri] string start_time, [FromUri] string end_time, [FromUri] CarEWalletGetTransactionsModel model)
        {
            var token = GetToken();
            RestClient client;

            // Each key holds the whole "&name=" fragment, so the loop can append key and value
            // directly.
            Dictionary<string, string> parameterDictionary = new Dictionary<string, string>();
            if (model.business_transaction_id != null)
            {
                parameterDictionary.Add("&business_transaction_id=", model.business_transaction_id);
            }
            if (model.vehicle_identifier != null)
            {
                parameterDictionary.Add("&vehicle_identifier=", model.vehicle_identifier);
            }
            if (model.site_id != null)
            {
                parameterDictionary.Add("&site_id=", model.site_id);
            }
            if (model.service_type != null)
            {
                parameterDictionary.Add("&service_type=", model.service_type);
            }
            if (model.fuel_type != null)
            {
                parameterDictionary.Add("&fuel_type=", model.fuel_type);
            }
            if (model.page_number != 0)
            {
                parameterDictionary.Add("&page_number=", model.page_number.ToString());
            }
            if (model.page_limit != 0)
            {
                parameterDictionary.Add("&page_limit=", model.page_limit.ToString());
            }
            if (model.mileage != decimal.Zero)
            {
                parameterDictionary.Add("&mileage=", model.mileage.ToString());
            }
            if (model.fueling_amount != decimal.Zero)
            {
                parameterDictionary.Add("&fueling_amount=", model.fueling_amount.ToString());
            }

            var url = WebConfigurationManager.AppSettings["CeWTransactionURL"] + "?start_time=" + start_time + "&end_time=" + end_time;
            // Example: site_id 12 and page_limit 5 give the base URL, ?start_time=S&end_time=E,
            // then &site_id=12 and &page_limit=10.
            foreach (var entry in parameterDictionary)
            {
                // A page_limit outside 10..1000 is replaced by 10 rather than clamped: 5 and 1500
                // both become 10, while 10 and 1000 pass through. int.Parse cannot fail here
                // because the value came from an int's ToString.
                if(entry.Key == "&page_limit=" 
                    && (int.Parse(entry.Value) < 10 || int.Parse(entry.Value) > 1000))
                {
                    url += entry.Key + 10.ToString();
                }
                else
                {
                    url += entry.Key + entry.Value;
                }
            }

            client = new RestClient(url);
            client.Timeout = -1;
            var request = new RestRequest(Method.GET);
            request.AddHeader("Authorization", "Bearer " + token);
            request.AddParameter("text/plain", "", ParameterType.RequestBody);
            IRestResponse response = client.Execute(request);

            // A reply that is not a JSON array makes DeserializeObject throw, and an empty body
            // gives null, on which AsQueryable throws.
            var responseStatus = Newtonsoft.Json.JsonConvert.DeserializeObject<List<CarEWalletTransactionDetails>>(response.Content);

            return responseStatus.AsQueryable();

        }

        [HttpGet]
        [CookieAuthorize]
        public CarEWalletTransactionDetails CarEWalletGetTransactionDetails([FromUri] string service_type, string business_transaction_id)
        {
            var token = GetToken();
            RestClient client;

            // Dot segments are refused with 400 before the URL is built, since Uri resolves "."
            // and ".." as path steps rather than values. The match is exact, so "..." passes.
            if (service_type == "." || service_type == ".." || business_transaction_id == "." || business_transaction_id == "..")
            {
                throw new HttpResponseException(HttpStatusCode.BadRequest);
            }
            // Each segment is escaped, so service_type "fuel" and id "a/b" give .../fuel/a%2Fb,
            // with the slash kept inside the segment. A null argument becomes an empty segment.
            var url = WebConfigurationManager.AppSettings["CeWTransactionURL"] + "/" + Uri.EscapeDataString(AsText(service_type)) + "/" + Uri.EscapeDataString(AsText(business_transaction_id));

            client = new RestClient(url);
            client.Timeout = -1;
            var request = new RestRequest(Method.GET);
            request.AddHeader("Authorization", "Bearer " + token);
            request.AddParameter("text/plain", "", ParameterType.RequestBody);
            IRestResponse response = client.Execute(request);

            var responseStatus = Newtonsoft.Json.JsonConvert.DeserializeObject<CarEWalletTransactionDetails>(response.Content);

            return responseStatus;

        }

        [HttpGet]
        [CookieAuthorize]
        public IQueryable<CarEWalletPPoI> CarEWalletPPoI([FromUri] string vehicle_identifier, [FromUri] int radius, [FromUri] CarEWalletPPoIModel model)
        {
            var token = GetToken();
            RestClient client;

            Dictionary<string, string> parameterDictionary = new Dictionary<string, string>();
            if (model.lat != null) {parameterDictionary.Add("&lat=", model.lat.ToString()); };
            if (model.lon != null) { parameterDictionary.Add("&lon=", model.lon.ToString()); }

            // vehicle_identifier and radius are always in the query, and lat and lon follow only
            // when the model supplies them. For example, radius 500 with only lat 1.5 adds
            // &radius=500&lat=1.5.
            var url = WebConfigurationManager.AppSettings["CeWpPOIURL"] + "?vehicle_identifier=" + vehicle_identifier + "&radius="+radius;
            foreach (var entry in parameterDictionary)
            {
                url += entry.Key + entry.Value;
            }

            client = new RestClient(url);
            client.Timeout = -1;
            var request = new RestRequest(Method.GET);
            request.AddHeader("Authorization", "Bearer " + token);
            request.AddParameter("text/plain", "", ParameterType.RequestBody);
            IRestResponse response = client.Execute(request);

            var responseStatus = Newtonsoft.Json.JsonConvert.DeserializeObject<List<CarEWalletPPoI>>(response.Content);

            return responseStatus.AsQueryable();
        }

        /// <summary>
        /// Shared by every body and path builder: null becomes an empty string and anything else
        /// its ToString text, so the number 3 is sent as "3".
        /// </summary>
        private static string AsText(object value)
        {
            return value == null ? string.Empty : value.ToString();
        }

    }

    /// <summary>
    /// Property names match the snake_case JSON keys, so Json.NET binds them without attributes.
    /// </summary>
    class CeWStartMethodResponse
    {
        public string correlation_id { set; get; }
        public string status { set; get; }
        public string value { set; get; }
        public string value_type { set; get; }
        public string description { set; get; }
        public string execution_time { set; get; }
    }

    /// <summary>
    /// Shape of the token endpoint's JSON reply; the attributes map its snake_case keys, and
    /// GetToken reads only AccessToken.
    /// </summary>
    class Token
    {
        [Newtonsoft.Json.JsonProperty("token_type")]
        public string TokenType { get; set; }
        [Newtonsoft.Json.JsonProperty("expires_in")]
        public int ExpiresIn { get; set; }
        [Newtonsoft.Json.JsonProperty("ext_expires_in")]
        public int ExtExpiresIn { get; set; }
        [Newtonsoft.Json.JsonProperty("access_token")]
        public string AccessToken { get; set; }
    }

}
