/*
 * Web API actions for stations, terminals, charging points and station imports, used by the admin
 * website and the mobile app. Most actions open their own MPPAEntities contexts and business-layer
 * classes and read the user that CookieAuthorize signed in. They then check that user's stored
 * session through Utils or inline, which ends in 401, before permission or mandator checks, which
 * end in 403. Mobile station lists are built from the caller's mandator functions, PSP flag and CA
 * functions, then handed to StationClass for mapping or distance sorting. A few actions call
 * outside services through RestSharp or MPPAServicesClient, or start work on a background task.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using System.Web.Configuration;
using System.Web.Http;
using System.Web.Http.ModelBinding;
using com.selvenex.services.mppa.api.App_Start;
using com.selvenex.services.mppa.api.Assets;
using com.selvenex.services.mppa.api.Controllers;
using com.selvenex.services.mppa.api.MPPAServer;
using com.selvenex.services.mppa.businessLayer.Models;
using com.selvenex.services.mppa.businessLayer.Models.BusinessLogic;
using com.selvenex.services.mppa.businessLayer.Models.Models;
using com.selvenex.services.mppa.datamodel;
using com.selvenex.services.mppa.datamodel.UnitOfWork;
using com.selvenex.services.mppa.logger;
using Newtonsoft.Json;
using RestSharp;

namespace com.selvenex.services.mppa.core.WebApi.Controllers
{
    public class StationController : ApiController
    {
        /// <summary>
        /// Web API creates a new controller instance for each request, so these fields carry
        /// nothing between calls. Every action assigns the ones it uses before reading them, mostly
        /// each over its own new MPPAEntities context. Entities loaded through one class are
        /// therefore not tracked by another class's context.
        /// </summary>
        private UnitOfWork _unitOfWork;
        private StationClass _station;
        private ProductClass _products;
        private PumpClass _pumps;
        private TerminalClass _terminals;
        private UserClass _users;
        private CardClass _card;

        /// <summary>
        /// Lists stations through StationClass.GetStations and does not narrow them by the user's
        /// mandator. The order of checks matters: GetUserLoggedIn reads the user that
        /// CookieAuthorize put on the request, and the session check rejects a token that is no
        /// longer the user's current website or mobile session with 401. Only after that is the
        /// permission list consulted, so a request with an expired session never reaches the 403
        /// path.
        /// </summary>
        [HttpGet]
        [CookieAuthorize]
        public IQueryable<StationModel> GetAllStations()
        {
            _station = new StationClass(new MPPAEntities());
            var db = new MPPAEntities();
            var _User = new UserClass(db);
            var userinfo = _User.GetUserLoggedIn();
            Utils.CheckSessionValidity(_User, userinfo);
            var _permissions = _User.GetUserPermissions(userinfo.Id);
            // GetUserPermissions returns the user's permission names, such as "Stations/View".
            // When the needed one is missing, the user's name and id are logged and
            // HttpResponseException ends the request with 403 Forbidden; Web API turns that
            // exception into the response itself rather than into a server error.
            if (!_permissions.Contains("Stations/View"))
            {
                Log.WebAPI.Error(@"-----------------------------------------------");
                Log.WebAPI.Error(@"Station/GetAllStations");
                Log.WebAPI.Error(@"Invalid permissions for user: " + userinfo.UserName + @"- " + userinfo.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            return _station.GetStations();
        }

        /// <summary>
        /// Deletes the station whose card acceptor ID arrives as a raw JSON string body. With
        /// [FromBody] string, Web API expects a JSON string literal such as "\"ST-0001\"", not a
        /// form field or an object. A caller who is not a global administrator may only delete
        /// stations of their own mandator, and every caller needs the Stations/Delete permission.
        /// </summary>
        [CookieAuthorize]
        [HttpPost]
        public IHttpActionResult DeleteStation([FromBody] string cardAcceptorId)
        {
            var db = new MPPAEntities();
            var _User = new UserClass(db);
            var userinfo = _User.GetUserLoggedIn();
            _station = new StationClass(new MPPAEntities());
            // The station is loaded before the session check, so this lookup runs for any request
            // that passed CookieAuthorize. Its MandatorGuid is what the ownership check below
            // compares with the user's.
            var station = _station.GetStationByCardAcceptorId(cardAcceptorId);
            Utils.CheckSessionValidity(_User, userinfo);
            // Global administrators skip the mandator comparison. For everyone else the user's
            // MandatorGuid must equal the station's: a user of mandator A who asks to delete a
            // station of mandator B gets 403 even with Stations/Delete. Ownership is checked
            // before permissions, so such a caller sees 403 either way.
            if (!userinfo.IsGlobalAdmin)
            {
                if (userinfo.MandatorGuid != station.MandatorGuid)
                {
                    Log.WebAPI.Error(@"-----------------------------------------------");
                    Log.WebAPI.Error(@"Station/DeleteStation");
                    Log.WebAPI.Error(@"Invalid user with mandatorGuid " + userinfo.MandatorGuid +
                                     @" (userName)" + userinfo.UserName + @" - (Id)" + userinfo.Id);
                    Log.WebAPI.Error(@"Station belongs to (GUID)" + station.MandatorGuid +
                                     @" - mandator");
                    Log.WebAPI.Error(@"And this user is not a global administrator");
                    throw new HttpResponseException(HttpStatusCode.Forbidden);
                }
            }
            var _permissions = _User.GetUserPermissions(userinfo.Id);
            if (!_permissions.Contains("Stations/Delete"))
            {
                Log.WebAPI.Error(@"-----------------------------------------------");
                Log.WebAPI.Error(@"Station/DeleteStation");
                Log.WebAPI.Error(@"Invalid permissions for user: " + userinfo.UserName + @"- " + userinfo.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }
            // The loaded station's stored CardAcceptorID is passed on rather than the request
            // text, and whatever StationClass.DeleteStation returns is sent back in a 200
            // response.
            return Ok(_station.DeleteStation(station.CardAcceptorID));
        }

        /// <summary>
        /// Takes no body. The mandator and role both come from the signed-in user, and
        /// StationClass.GetStationsByMandatorAndRole scopes the list by that pair. Needs a valid
        /// session and Stations/View.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public IQueryable<StationModel> GetStationsByMandatorGuid()
        {
            var db = new MPPAEntities();
            
            _station = new StationClass(db);
            _users = new UserClass(db);
            var userinfo = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, userinfo);
            var _permissions = _users.GetUserPermissions(userinfo.Id);
            if (!_permissions.Contains("Stations/View"))
            {
                Log.WebAPI.Error(@"-----------------------------------------------");
                Log.WebAPI.Error(@"Station/GetStationsByMandatorGuid");
                Log.WebAPI.Error(@"Invalid permissions for user: " + userinfo.UserName + @"- " + userinfo.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }
            return _station.GetStationsByMandatorAndRole(userinfo.MandatorGuid, userinfo.RoleGuid);
        }

        /// <summary>
        /// Returns StationNameModel rows for the mandator named in the body's GuidModel, not for
        /// the user's own mandator. The gate here is Reports/View rather than a Stations
        /// permission, and no comparison with the user's mandator is made.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public IQueryable<StationNameModel> GetStationNameByMandatorGuid(GuidModel guidModel)
        {
            var db = new MPPAEntities();
            _station = new StationClass(db);
            _users = new UserClass(db);
            var userinfo = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, userinfo);
            var _permissions = _users.GetUserPermissions(userinfo.Id);
            if (!_permissions.Contains("Reports/View"))
            {
                Log.WebAPI.Error(@"-----------------------------------------------");
                Log.WebAPI.Error(@"Station/GetStationsByMandatorGuid");
                Log.WebAPI.Error(@"Invalid permissions for user: " + userinfo.UserName + @"- " + userinfo.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }
            return _station.GetStationNameByMandatorGuid(guidModel.ModelGuid);
        }

        /// <summary>
        /// Returns the products of one pump; the body is a bare JSON GUID string. Only the
        /// CookieAuthorize token check guards this action: no Utils session check, permission check
        /// or mandator check runs.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public IQueryable<ProductModel> GetAllProductsByPumpId([FromBody] Guid pumpId)
        {
            _products = new ProductClass(new MPPAEntities());
            return _products.GetProductByPump(pumpId);
        }

        /// <summary>
        /// Lists the pumps of a station whose GUID arrives as a JSON string body. Like the product
        /// lookup above, only the token check guards it.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public IQueryable<PumpModel> GetPumpByStationGuid([FromBody] string stationGuid)
        {
            _pumps = new PumpClass(new MPPAEntities());
            // new Guid throws FormatException for text that is not a GUID, such as "abc", and
            // ArgumentNullException when the body is missing. Nothing here catches either, so the
            // request ends as a server error.
            return _pumps.FindPumpByStationGuid(new Guid(stationGuid));
        }

        /// <summary>
        /// Adds a terminal to a station. Validation comes first: an invalid TerminalModel is
        /// answered with 400 before any database work, and each model error message is logged so
        /// the rejected fields can be traced. After that come the session check, the mandator check
        /// on the target station and the Stations/Add permission, in that order.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public IHttpActionResult AddNewTerminal([FromBody] TerminalModel newTerminal)
        {
            if (!ModelState.IsValid)
            {
                Log.WebAPI.Error(@"-----------------------------------------------");
                Log.WebAPI.Error(@"Station/AddNewTerminal");
                Log.WebAPI.Error(@"Invalid ModelState");
                foreach (ModelState modelState in ModelState.Values)
                {
                    foreach (ModelError error in modelState.Errors)
                        Log.WebAPI.Error(error.ErrorMessage);

                }
                return BadRequest(ModelState);
            }
            var db = new MPPAEntities();
            _terminals = new TerminalClass(db);
            _users = new UserClass(db);
            var userinfo = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, userinfo);
            // The target station is found through the new terminal's StationGuid. Its mandator is
            // the one a non-global administrator must share, so such users can only add terminals
            // to their own mandator's stations.
            var station = new StationClass(db).GetStation(newTerminal.StationGuid);
            if (!userinfo.IsGlobalAdmin)
            {
                if (userinfo.MandatorGuid != station.MandatorGuid)
                {
                    Log.WebAPI.Error(@"-----------------------------------------------");
                    Log.WebAPI.Error(@"Station/AddNewTerminal");
                    Log.WebAPI.Error(@"Invalid user with mandatorGuid " + userinfo.MandatorGuid +
                                     @" (userName)" + userinfo.UserName + @" - (Id)" + userinfo.Id);
                    Log.WebAPI.Error(@"Station belongs to (GUID)" + station.MandatorGuid +
                                     @" - mandator");
                    Log.WebAPI.Error(@"And this user is not a global administrator");
                    throw new HttpResponseException(HttpStatusCode.Forbidden);
                }
            }
            var _permissions = _users.GetUserPermissions(userinfo.Id);
            if (!_permissions.Contains("Stations/Add"))
            {
                Log.WebAPI.Error(@"-----------------------------------------------");
                Log.WebAPI.Error(@"Station/AddNewTerminal");
                Log.WebAPI.Error(@"Invalid permissions for user: " + userinfo.UserName + @" - " + userinfo.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            // Adding a terminal reuses the Stations/Add permission. The result of
            // TerminalClass.AddNewTerminal is returned in a 200 response.
            return Ok(_terminals.AddNewTerminal(newTerminal));
        }

        /// <summary>
        /// Updates a terminal. Two stations are compared against the caller's mandator: the station
        /// the edited terminal now names, and the station the stored terminal belongs to. Checking
        /// both stops a non-global administrator from moving a terminal out of, or into, another
        /// mandator's station. Needs Stations/Update.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public IHttpActionResult EditTerminal([FromBody] TerminalModel terminal)
        {
            if (!ModelState.IsValid)
            {
                Log.WebAPI.Error(@"-----------------------------------------------");
                Log.WebAPI.Error(@"Station/EditTerminal");
                Log.WebAPI.Error(@"Invalid ModelState");
                foreach (ModelState modelState in ModelState.Values)
                {
                    foreach (ModelError error in modelState.Errors)
                        Log.WebAPI.Error(error.ErrorMessage);

                }
                return BadRequest(ModelState);
            }
            _station = new StationClass(new MPPAEntities());
            var station = _station.GetStation(terminal.StationGuid);
            // The stored terminal is found by the incoming Guid, and its current StationGuid gives
            // the station before the edit. When terminal.StationGuid is unchanged, station and
            // storedStation are the same row.
            var storedStation = _station.GetStation(new TerminalClass(new MPPAEntities()).GetTerminal(terminal.Guid).StationGuid);
            _terminals = new TerminalClass(new MPPAEntities());
            var _User = new UserClass(new MPPAEntities());
            var userinfo = _User.GetUserLoggedIn();
            Utils.CheckSessionValidity(_User, userinfo);
            if (!userinfo.IsGlobalAdmin)
            {
                // Either mismatch is enough for 403. For example, a user of mandator A editing a
                // terminal stored on an A station but now naming a station of mandator B is
                // refused.
                if (userinfo.MandatorGuid != station.MandatorGuid || userinfo.MandatorGuid != storedStation.MandatorGuid)
                {
                    Log.WebAPI.Error(@"-----------------------------------------------");
                    Log.WebAPI.Error(@"Station/EditTerminal");
                    Log.WebAPI.Error(@"Invalid user with mandatorGuid " + userinfo.MandatorGuid +
                                     @" (userName)" + userinfo.UserName + @" - (Id)" + userinfo.Id);
                    Log.WebAPI.Error(@"Terminal belongs to (GUID)" + storedStation.MandatorGuid +
                                     @" - mandator");
                    Log.WebAPI.Error(@"And this user is not a global administrator");
                    throw new HttpResponseException(HttpStatusCode.Forbidden);
                }
            }
            var _permissions = _User.GetUserPermissions(userinfo.Id);
            if (!_permissions.Contains("Stations/Update"))
            {
                Log.WebAPI.Error(@"-----------------------------------------------");
                Log.WebAPI.Error(@"Station/EditTerminal");
                Log.WebAPI.Error(@"Invalid permissions for user: " + userinfo.UserName + @"- " + userinfo.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            return Ok(_terminals.EditTerminal(terminal));
        }

        /// <summary>
        /// Deletes a terminal named by a bare JSON GUID body. The terminal's station decides the
        /// mandator. Stations/Delete is required, the same permission that deleting a station
        /// needs.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public IHttpActionResult DeleteTerminal([FromBody] Guid guid)
        {
            var db = new MPPAEntities();
            var _User = new UserClass(db);
            var userinfo = _User.GetUserLoggedIn();
            _terminals = new TerminalClass(new MPPAEntities());
            var terminal = _terminals.GetTerminal(guid);
            _station = new StationClass(new MPPAEntities());
            var getMandatorFromStation = _station.GetStation(terminal.StationGuid);
            Utils.CheckSessionValidity(_User, userinfo);
            if (!userinfo.IsGlobalAdmin)
            {
                if (userinfo.MandatorGuid != getMandatorFromStation.MandatorGuid)
                {
                    Log.WebAPI.Error(@"-----------------------------------------------");
                    Log.WebAPI.Error(@"Station/DeleteTerminal");
                    Log.WebAPI.Error(@"Invalid user with mandatorGuid " + userinfo.MandatorGuid +
                                     @" (userName)" + userinfo.UserName + @" - (Id)" + userinfo.Id);
                    Log.WebAPI.Error(@"Terminal belongs to (GUID)" + getMandatorFromStation.MandatorGuid +
                                     @" - mandator");
                    Log.WebAPI.Error(@"And this user is not a global administrator");
                    throw new HttpResponseException(HttpStatusCode.Forbidden);
                }
            }
            var _permissions = _User.GetUserPermissions(userinfo.Id);
            if (!_permissions.Contains("Stations/Delete"))
            {
                Log.WebAPI.Error(@"-----------------------------------------------");
                Log.WebAPI.Error(@"Station/DeleteTerminal");
                Log.WebAPI.Error(@"Invalid permissions for user: " + userinfo.UserName + @"- " + userinfo.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }
            // The result of TerminalClass.DeleteTerminal is returned in a 200 response once the
            // session, mandator and permission checks have all passed.
            return Ok(_terminals.DeleteTerminal(guid));
        }

        /// <summary>
        /// Returns one terminal after a valid session and Stations/View. Unlike the edit and delete
        /// actions, no comparison with the terminal's mandator is made here.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public TerminalModel GetTerminal([FromBody] Guid terminalGuid)
        {
            _terminals = new TerminalClass(new MPPAEntities());
            _users = new UserClass(new MPPAEntities());
            var userinfo = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, userinfo);
            var _permissions = _users.GetUserPermissions(userinfo.Id);
            if (!_permissions.Contains("Stations/View"))
            {
                Log.WebAPI.Error(@"-----------------------------------------------");
                Log.WebAPI.Error(@"Station/GetTerminal");
                Log.WebAPI.Error(@"Invalid permissions for user: " + userinfo.UserName + @" - " + userinfo.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }
            return _terminals.GetTerminal(terminalGuid);
        }

        /// <summary>
        /// Finds the signed-in user's mandator by name. User.Identity.Name is the name from the
        /// token ticket that CookieAuthorize put on the request, and GetUserInfoByUsername reads
        /// that user's row through a fresh context. The mobile actions call it after their session
        /// check.
        /// </summary>
        private Guid GetMandatorGuid()
        {
            _users = new UserClass(new MPPAEntities());
            var username = User.Identity.Name;
            var userInfo = _users.GetUserInfoByUsername(username);
            var mandatorGuid = userInfo.MandatorGuid;
            return mandatorGuid;
        }


        /// <summary>
        /// Returns the short station list for the mobile app and accepts GET or POST. The body
        /// naming a mobile application is optional: a missing body passes a null
        /// MobileApplicationId through the ?. operator instead of throwing. The session check here
        /// is written inline and accepts only the mobile session.
        /// </summary>
        [HttpGet]
        [HttpPost]
        [CookieAuthorize]
        public IQueryable<StationShortModel> GetStations(MobileApplicationModel MobileApp)
        {
            // Reads the token from the raw Cookie header rather than from the cookie collection:
            // it takes the text after the first '=' up to the first ';' or ','. For
            // "ASP_COOKIE=abc123; lang=en" this gives "abc123". For "lang=en; ASP_COOKIE=abc123"
            // it gives "en", so ASP_COOKIE must be the header's first cookie for the comparison
            // below to match.
            var cookieToken = HttpContext.Current.Request.Headers["Cookie"].Split('=')[1].Split(';', ',')[0];
            _users = new UserClass(new MPPAEntities());
            var user = _users.GetUserLoggedIn();
            var session = _users.GetUserMobileSession(user.Id);
            // Same rule as Utils.CheckMobileSessionValidity. No stored mobile session, a different
            // token, or an ExpirationTime earlier than the server's local time each give 401.
            if (session == null || session.Token != cookieToken || session.ExpirationTime < DateTime.Now)
            {
                Log.WebAPI.Error(@"-----------------------------------------------");
                Log.WebAPI.Error(@"Station/GetStations");
                Log.WebAPI.Error(@"The session for token " + cookieToken + " has expired");
                throw new HttpResponseException(HttpStatusCode.Unauthorized);
            }
            var mandatorGuid = GetMandatorGuid();
            _station = new StationClass(new MPPAEntities());
            // The mandator and the optional application id go to
            // StationClass.GetStationsForWelriRenMobileAppOptimized, which selects and shapes the
            // stations.
            var result = _station.GetStationsForWelriRenMobileAppOptimized(mandatorGuid, MobileApp?.MobileApplicationId);
            return result;
        }

        /// <summary>
        /// Returns the mandator's stations with their distance from the body's latitude and
        /// longitude, computed in StationClass. It uses the same inline mobile-session check as
        /// GetStations and passes the body's MobileApplicationId through as given.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public List<StationShortModel> GetDistance([FromBody] MandatorGeoLocation body)
        {
            var cookieToken = HttpContext.Current.Request.Headers["Cookie"].Split('=')[1].Split(';', ',')[0];
            _users = new UserClass(new MPPAEntities());
            var user = _users.GetUserLoggedIn();
            var session = _users.GetUserMobileSession(user.Id);
            if (session == null || session.Token != cookieToken || session.ExpirationTime < DateTime.Now)
            {
                Log.WebAPI.Error(@"-----------------------------------------------");
                Log.WebAPI.Error(@"Station/GetDistance");
                Log.WebAPI.Error(@"The session for token " + cookieToken + " has expired");
                throw new HttpResponseException(HttpStatusCode.Unauthorized);
            }
            var mandatorGuid = GetMandatorGuid();
            _station = new StationClass(new MPPAEntities());
            return _station.GetDistanceForWelriRenMobileAppOptimized(mandatorGuid, body.Latitude, body.Longitude, body.MobileApplicationId);
        }

        /// <summary>
        /// Builds the mixed station list for distance sorting in three stages. First a base set
        /// chosen by the user's PSP flag, then extra stations from the mandator's CA functions,
        /// then StationClass.GetDistanceForMixedStations on the combined list. Each stage appends
        /// with AddRange and nothing removes duplicates, so a station reached by two stages appears
        /// twice in the list handed to StationClass.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public List<MixedStationShortModel> GetDistanceMixed([FromBody] MandatorGeoLocation body)
        {
            var cookieToken = HttpContext.Current.Request.Headers["Cookie"].Split('=')[1].Split(';', ',')[0];
            _users = new UserClass(new MPPAEntities());
            var user = _users.GetUserLoggedIn();
            var session = _users.GetUserMobileSession(user.Id);
            if (session == null || session.Token != cookieToken || session.ExpirationTime < DateTime.Now)
            {
                Log.WebAPI.Error(@"-----------------------------------------------");
                Log.WebAPI.Error(@"Station/GetDistance");
                Log.WebAPI.Error(@"The session for token " + cookieToken + " has expired");
                throw new HttpResponseException(HttpStatusCode.Unauthorized);
            }
            //getting the Mandator guid
            var mandatorGuid = GetMandatorGuid();
            _station = new StationClass(new MPPAEntities());
            var db = new MPPAEntities();
            List<Station> mandatorStations = new List<Station>();
            List<Station> finalList = new List<Station>();
            List<Station> veltatroFromOtherMandators = new List<Station>();
            // For PSP users without a MobileApplicationId, the base set is the stations of every
            // mandator holding the PSP function. With an id, it is only the mandator whose
            // MobileApplicationId matches, and only if that mandator holds the PSP function.
            // Either way only stations with a non-empty TerminalID count, and VELTATRO stations
            // are added only for mandators that also hold the VELTATRO function.
            if (user.IsPSP == true)
            {
                if (body.MobileApplicationId == null)
                {
                    string functionName = "Payment Service Provider (PSP)";
                    // SingleOrDefault throws InvalidOperationException if two Functions rows share
                    // this name. No row gives functionId 0, which the next query then matches, so
                    // the PSP set is empty unless some MandatorFunctions row has FunctionId 0.
                    var pspFunction = db.Functions.SingleOrDefault(f => f.FunctionName == functionName);
                    var functionId = pspFunction != null ? pspFunction.Id : 0;
                    var pspMandatorFunctions = db.MandatorFunctions.Where(f => f.FunctionId == functionId);
                    List<Guid?> pspMandators = new List<Guid?>();
                    foreach (var mandatorFunction in pspMandatorFunctions)
                    {
                        pspMandators.Add(mandatorFunction.MandatorGuid);
                    }
                    foreach (var guid in pspMandators)
                    {
                        // Takes the non-VELTATRO stations of each PSP mandator. The assignment
                        // replaces mandatorStations on every pass, so only finalList accumulates
                        // across mandators.
                        mandatorStations = db.Stations.Where(x => x.MandatorGuid == guid && !string.IsNullOrEmpty(x.TerminalID) && x.Protocol != "VELTATRO").ToList();
                        finalList.AddRange(mandatorStations);
                        var veltatroFunctionId = db.Functions.Where(func => func.FunctionName == "VELTATRO").FirstOrDefault().Id;
                        var veltatroMandatorFunction = db.MandatorFunctions.Where(mandatorFunc => mandatorFunc.FunctionId == veltatroFunctionId && mandatorFunc.MandatorGuid == guid).FirstOrDefault();
                        // The VELTATRO function id is looked up again on every pass. A mandator
                        // holding that function adds its VELTATRO stations that have a TerminalID.
                        if (veltatroMandatorFunction != null)
                        {
                            veltatroFromOtherMandators = db.Stations.Where(x => x.Protocol == "VELTATRO" && !string.IsNullOrEmpty(x.TerminalID) && x.MandatorGuid == guid).ToList();
                            finalList.AddRange(veltatroFromOtherMandators);
                        }
                    }
                }
                else
                {
                    string functionName = "Payment Service Provider (PSP)";
                    var pspFunction = db.Functions.SingleOrDefault(f => f.FunctionName == functionName);
                    var functionId = pspFunction != null ? pspFunction.Id : 0;
                    // The mobile application decides the mandator: the first Mandators row whose
                    // MobileApplicationId equals the body's. If none matches, pspMandatorFunction
                    // stays null and the PSP base set stays empty.
                    var mandator = db.Mandators.Where(m => m.MobileApplicationId == body.MobileApplicationId).FirstOrDefault();
                    var pspMandatorFunction = mandator == null ? null : db.MandatorFunctions.Where(f => f.FunctionId == functionId && f.MandatorGuid == mandator.Guid).FirstOrDefault();
                    if (pspMandatorFunction != null)
                    {
                        mandatorStations = db.Stations.Where(x => x.MandatorGuid == mandator.Guid && !string.IsNullOrEmpty(x.TerminalID) && x.Protocol != "VELTATRO").ToList();
                        finalList.AddRange(mandatorStations);
                        var veltatroFunctionId = db.Functions.Where(func => func.FunctionName == "VELTATRO").FirstOrDefault().Id;
                        var veltatroMandatorFunction = db.MandatorFunctions.Where(mandatorFunc => mandatorFunc.FunctionId == veltatroFunctionId && mandatorFunc.MandatorGuid == mandator.Guid).FirstOrDefault();
                        if (veltatroMandatorFunction != null)
                        {
                            veltatroFromOtherMandators = db.Stations.Where(x => x.Protocol == "VELTATRO" && !string.IsNullOrEmpty(x.TerminalID) && x.MandatorGuid == mandator.Guid).ToList();
                            finalList.AddRange(veltatroFromOtherMandators);
                        }
                    }
                }
            }
            else
            {
                // For non-PSP users, three function ids are read by name and the user's mandator
                // is checked for each, giving eight combinations below. The Charging Point
                // function adds stations whose MandatorGuid is empty. The VELTATRO function keeps
                // the mandator's VELTATRO-protocol stations, and the "ChargingPointHubject"
                // function keeps its stations with that provider name. Lacking a function removes
                // the matching stations.
                var funcId = db.Functions.Where(func => func.FunctionName == "Charging Point").FirstOrDefault().Id;
                var chargingPointFunction = db.MandatorFunctions.Where(mandatorFunc => mandatorFunc.FunctionId == funcId && mandatorFunc.MandatorGuid == mandatorGuid).FirstOrDefault();
                var veltatroFunctionId = db.Functions.Where(func => func.FunctionName == "VELTATRO").FirstOrDefault().Id;
                var veltatroFunction = db.MandatorFunctions.Where(mandatorFunc => mandatorFunc.FunctionId == veltatroFunctionId && mandatorFunc.MandatorGuid == mandatorGuid).FirstOrDefault();
                var hubjectFunctionId = db.Functions.Where(func => func.FunctionName == "ChargingPointHubject").FirstOrDefault().Id;
                var hubjectFunction = db.MandatorFunctions.Where(mandatorFunc => mandatorFunc.FunctionId == hubjectFunctionId && mandatorFunc.MandatorGuid == mandatorGuid).FirstOrDefault();
                // For example, a mandator with Charging Point and VELTATRO but not the third
                // function takes the second branch: its own and empty-GUID stations, minus those
                // whose ProviderName is "Hubject".
                if (chargingPointFunction != null && veltatroFunction != null && hubjectFunction != null)
                {
                    var guid = Guid.Empty;
                    // With all three functions nothing is excluded. The first clause already
                    // matches every station of the mandator, so the VELTATRO and OICP clauses add
                    // no rows, and stations whose MandatorGuid is Guid.Empty are added.
                    finalList = db.Stations.Where(s => s.MandatorGuid == mandatorGuid || s.MandatorGuid == guid || (s.Protocol == "VELTATRO" && s.MandatorGuid == mandatorGuid) || (s.Protocol == "OICP" && s.ProviderName == "Hubject" && s.MandatorGuid == mandatorGuid)).ToList();
                }
                else if (chargingPointFunction != null && veltatroFunction != null && hubjectFunction == null)
                {
                    var guid = Guid.Empty;
                    // Charging Point and VELTATRO: own and empty-GUID stations, dropping any whose
                    // ProviderName is "Hubject".
                    finalList = db.Stations.Where(s => (s.MandatorGuid == mandatorGuid || s.MandatorGuid == guid || (s.Protocol == "VELTATRO" && s.MandatorGuid == mandatorGuid)) && s.ProviderName != "Hubject").ToList();
                }
                else if (chargingPointFunction != null && veltatroFunction == null && hubjectFunction != null)
                {
                    var guid = Guid.Empty;
                    // Charging Point and the provider function: own and empty-GUID stations,
                    // dropping VELTATRO-protocol ones.
                    finalList = db.Stations.Where(s => (s.MandatorGuid == mandatorGuid || s.MandatorGuid == guid || (s.Protocol == "OICP" && s.ProviderName == "Hubject" && s.MandatorGuid == mandatorGuid)) && s.Protocol != "VELTATRO").ToList();
                }
                else if (chargingPointFunction == null && veltatroFunction != null && hubjectFunction != null)
                {
                    // VELTATRO and the provider function without Charging Point: every station of
                    // the mandator and nothing else, because the first clause already covers the
                    // other two.
                    finalList = db.Stations.Where(s => s.MandatorGuid == mandatorGuid || (s.Protocol == "VELTATRO" && s.MandatorGuid == mandatorGuid) || (s.Protocol == "OICP" && s.ProviderName == "Hubject" && s.MandatorGuid == mandatorGuid)).ToList();
                }
                else if (chargingPointFunction != null && veltatroFunction == null && hubjectFunction == null)
                {
                    var guid = Guid.Empty;
                    // Charging Point only: own and empty-GUID stations, minus VELTATRO-protocol
                    // stations and that provider's stations.
                    finalList = db.Stations.Where(s => (s.MandatorGuid == mandatorGuid || s.MandatorGuid == guid) && s.Protocol != "VELTATRO" && s.ProviderName != "Hubject").ToList();
                }
                else if (chargingPointFunction == null && veltatroFunction == null && hubjectFunction != null)
                {
                    // Provider function only: the mandator's stations except VELTATRO-protocol
                    // ones.
                    finalList = db.Stations.Where(s => (s.MandatorGuid == mandatorGuid || (s.Protocol == "OICP" && s.ProviderName == "Hubject" && s.MandatorGuid == mandatorGuid)) && s.Protocol != "VELTATRO").ToList();
                }
                else if (chargingPointFunction == null && veltatroFunction != null && hubjectFunction == null)
                {
                    // VELTATRO only: the mandator's stations except those with that provider name.
                    finalList = db.Stations.Where(s => (s.MandatorGuid == mandatorGuid || (s.Protocol == "VELTATRO" && s.MandatorGuid == mandatorGuid)) && s.ProviderName != "Hubject").ToList();
                }
                else
                {
                    // None of the three functions: the mandator's stations, minus
                    // VELTATRO-protocol stations and that provider's stations.
                    finalList = db.Stations.Where(s => s.MandatorGuid == mandatorGuid && s.Protocol != "VELTATRO" && s.ProviderName != "Hubject").ToList();
                }
            }
            //get MandatorFunctions
            var mandatorFunctions = db.MandatorFunctions.Where(f => f.MandatorGuid == user.MandatorGuid);
            List<Guid?> mandators = new List<Guid?>();
            // Finds CA mandators. Each function of the user's mandator whose name contains "CA"
            // names another mandator once the "CA." text is stripped: "CA.Alpha" gives the
            // mandator named "Alpha". Contains matches "CA" anywhere, while Replace removes only
            // "CA.", so a name without that text is looked up unchanged. Each mandator found adds
            // its GUID.
            foreach (var mandatorFunction in mandatorFunctions)
            {
                var mandatorFunctionName = db.Functions.FirstOrDefault(f => f.Id == mandatorFunction.FunctionId);
                if (mandatorFunctionName.FunctionName.Contains("CA"))
                {
                    var mandatorName = mandatorFunctionName.FunctionName.Replace("CA.", "");
                    var mandator = db.Mandators.FirstOrDefault(m => m.Name == mandatorName);
                    mandators.Add(mandator.Guid);

                }
            }
            // CA mandators add only their stations with at least one logged-in terminal, and never
            // VELTATRO ones. PSP users get these only when the body names a mobile application,
            // and then the stations also need a TerminalID. Non-PSP users always get them, with no
            // TerminalID condition.
            if (mandators.Count() > 0)
            {
                if (user.IsPSP == true)
                {
                    if ((body != null) && (body.MobileApplicationId != null))
                    {
                        foreach (var mand in mandators)
                        {
                            //check if the Mandator has terminals logined
                            //get those stations
                            var stationsWithLoginedTerm = db.Stations.Where(s => s.MandatorGuid == mand && s.Terminals.Any(t => t.IsLoggedIn) && !string.IsNullOrEmpty(s.TerminalID) && s.Protocol != "VELTATRO").ToList();
                            finalList.AddRange(stationsWithLoginedTerm);
                        }
                    }
                }
                else
                {

                    foreach (var mand in mandators)
                    {
                        //check if the Mandator has terminals logined
                        //get those stations
                        var stationsWithLoginedTerm = db.Stations.Where(s => s.MandatorGuid == mand && s.Terminals.Any(t => t.IsLoggedIn)  && s.Protocol != "VELTATRO").ToList();
                        finalList.AddRange(stationsWithLoginedTerm);
                    }

                }


            }


            // Latitude and longitude come from the body. AsQueryable wraps the in-memory list, so
            // any further query StationClass runs on it executes through LINQ to Objects rather
            // than in the database.
            return _station.GetDistanceForMixedStations(mandatorGuid, body.Latitude, body.Longitude, finalList.AsQueryable());
        }

        /// <summary>
        /// Passes the StationGuidModel to StationClass.ChangeStatusFavoriteStation and returns its
        /// ResponseObject unchanged. Only the CookieAuthorize token check runs here; no session
        /// check is made.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public ResponseObject ChangeStatusFavoriteStation([FromBody]StationGuidModel station)
        {
            _station = new StationClass(new MPPAEntities());
            var result = _station.ChangeStatusFavoriteStation(station);
            return result;
        }

        /// <summary>
        /// Builds the mobile detail list of a station's charging points. Each point with an
        /// accepted status becomes one ChargingPointShortModel carrying the station's address, the
        /// point's payment and authentication modes, opening times, plug types and charging
        /// facilities. Data comes partly from the Station entity and partly from UnitOfWork
        /// repositories over a separate context.
        /// </summary>
        [HttpGet]
        [HttpPost]
        [CookieAuthorize]
        public IQueryable<ChargingPointShortModel> GetChargingPoints([FromBody] StationGuidModel stationGuid)
        {
            //check for the user info
            _users = new UserClass(new MPPAEntities());
            var db = new MPPAEntities();
            _unitOfWork = new UnitOfWork(db);
            var user = _users.GetUserLoggedIn();
            // Only the mobile session counts here; a token that is only the user's website session
            // is refused with 401.
            Utils.CheckMobileSessionValidity(_users, user);
            var mandatorGuid = GetMandatorGuid();
            _station = new StationClass(new MPPAEntities());
            var entity = new MPPAEntities();
            // Guid.Parse throws FormatException on text that is not a GUID and
            // ArgumentNullException when StationGuid is null. Neither is caught here.
            var stationGuidGuid = Guid.Parse(stationGuid.StationGuid);
            // Find returns null for an unknown key, which skips all the building below and returns
            // an empty list rather than an error.
            var station = entity.Stations.Find(stationGuidGuid);
            List<ChargingPointShortModel> stationsList = new List<ChargingPointShortModel>();
            List<ChargingFacilityModel> chargingFacilityList = new List<ChargingFacilityModel>();
            if (station != null)
            {
                if (station.ChargingPoints != null)
                {
                    foreach (var chPoint in station.ChargingPoints)
                    {
                        // Only these five statuses are listed. Any other value, null included,
                        // leaves the charging point out entirely.
                        if ((chPoint.Status == "Available" || chPoint.Status == "Reserved"
                            || chPoint.Status == "Occupied" || chPoint.Status == "OutOfService") || (chPoint.Status == "Operative"))
                        {
                            var modelGetCharginPointShort = new ChargingPointShortModel();

                            //populating the ChargingPoints content

                            modelGetCharginPointShort.guid = chPoint.Guid;
                            modelGetCharginPointShort.Name = station.Name;
                            modelGetCharginPointShort.EvseID = chPoint.EvseId;
                            modelGetCharginPointShort.ProviderName = chPoint.ProviderName;

                            modelGetCharginPointShort.Street = station.Street1;

                            modelGetCharginPointShort.PostCode = station.PostCode;

                            modelGetCharginPointShort.Town = station.Town;

                            modelGetCharginPointShort.Status = chPoint.Status;

                            string paymentOptions = chPoint.PaymentOptions;

                            List<string> paymentOptionsSeparetedValues = new List<string>();
                            if (paymentOptions != null)
                            {
                                // PaymentOptions is a semicolon-separated list, and empty pieces
                                // are dropped: "Direct;;Contract;" becomes ["Direct", "Contract"].
                                // A null column leaves the model's PaymentOptions unset rather
                                // than an empty list.
                                var splitValues = paymentOptions.Split(';');
                                if (splitValues != null)
                                {
                                    foreach (var value in splitValues)
                                    {
                                        if (!string.IsNullOrEmpty(value))
                                        {
                                            paymentOptionsSeparetedValues.Add(value);

                                        }
                                    }
                                }

                                modelGetCharginPointShort.PaymentOptions = paymentOptionsSeparetedValues;
                            }
                            // Authentication modes are split the same way: semicolon-separated,
                            // empty pieces dropped, and the model's AuthenticationModes left unset
                            // when the column is null.
                            string authenticationModes = chPoint.AuthenticationModes;

                            List<string> authenticationModesSeparetedValues = new List<string>();
                            if (authenticationModes != null)
                            {
                                var splitValues = authenticationModes.Split(';');
                                if (splitValues != null)
                                {
                                    foreach (var value in splitValues)
                                    {
                                        if (!string.IsNullOrEmpty(value))
                                        {
                                            authenticationModesSeparetedValues.Add(value);
                                        }
                                    }
                                }

                                modelGetCharginPointShort.AuthenticationModes = authenticationModesSeparetedValues;
                            }

                            // OpeningTimesGuid links the point to one OperatingTime row. That
                            // row's twentyforseven flag is copied when the row exists.
                            var openingTime = _unitOfWork.OperatingTimeRepository.GetAll().Where(x => x.Guid == chPoint.OpeningTimesGuid).FirstOrDefault();

                            if (openingTime != null)
                            {
                                modelGetCharginPointShort.IsOpen24Hour = openingTime.twentyforseven;
                            }

                            // When OperatingTime gives no 24-hour answer, the OCHP regular hours
                            // give the week. Each row with both bounds becomes
                            // "weekday;begin-end", such as "Monday;08:00-18:00" when the bounds
                            // print that way, and IsOpen24Hour becomes false. When the flag was
                            // set, whether true or false, OpeningTimes becomes an empty list.
                            if (modelGetCharginPointShort.IsOpen24Hour == null)
                            {
                                var regularHour = _unitOfWork.RegularHoursRepository.GetAll()
                                    .Where(x => x.ChargingPointGuid == chPoint.Guid && x.ProviderName == "OCHP");

                                var weekValues = new List<string>();

                                foreach (var value in regularHour.ToList())
                                {
                                    if (value.periodBegin != null && value.periodEnd != null)
                                    {
                                        weekValues.Add(value.WeekDaysAvailability + ";" + value.periodBegin + "-" + value.periodEnd);
                                    }
                                }
                                modelGetCharginPointShort.IsOpen24Hour = false;
                                modelGetCharginPointShort.OpeningTimes = weekValues;
                            }
                            else
                            {
                                var openingtimeOCHPValues = new List<string>();

                                modelGetCharginPointShort.OpeningTimes = openingtimeOCHPValues;
                            }



                            // Rows with the "Hubject" provider name override the OCHP result
                            // whenever at least one exists, because OpeningTimes is replaced
                            // below. Any such row with Is24Hours true sets IsOpen24Hour to true;
                            // nothing here sets it back to false.
                            var regularHoursList = _unitOfWork.RegularHoursRepository.GetAll().Where(x => x.ChargingPointGuid == chPoint.Guid && x.ProviderName == "Hubject");


                            if (regularHoursList.Count() > 0)
                            {
                                var openingtimeHubjectValues = new List<string>();
                                var weekDayNames = new List<string>();
                                foreach (var day in regularHoursList)
                                {
                                    if (day.Is24Hours == true)
                                    {
                                        modelGetCharginPointShort.IsOpen24Hour = day.Is24Hours;
                                    }
                                    // Rows with both bounds are split by kind. A named weekday
                                    // goes into weekDayNames for sorting, while an "Everyday" row
                                    // is written at once, so Everyday entries always come before
                                    // the per-day entries in the final list.
                                    if (day.periodBegin != null && day.periodEnd != null && day.WeekDaysAvailability != null && day.WeekDaysAvailability != "Everyday")
                                    {
                                        weekDayNames.Add(day.WeekDaysAvailability);
                                    }

                                    else if (day.periodBegin != null && day.periodEnd != null && day.WeekDaysAvailability != null && day.WeekDaysAvailability == "Everyday")
                                    {
                                        openingtimeHubjectValues.Add(day.WeekDaysAvailability + ";" + day.periodBegin + "-" + day.periodEnd);
                                    }
                                }
                                // The weekday names are ordered by their DayOfWeek value, which
                                // starts at Sunday: Wednesday, Monday, Sunday sorts to Sunday,
                                // Monday, Wednesday. Enum.Parse is case-sensitive here and throws
                                // ArgumentException for any name that is not a DayOfWeek name,
                                // such as "monday" or "Workdays", which ends the request with an
                                // error.
                                string[] WeekDaysValues = weekDayNames.ToArray();

                                //sorting the week days
                                var sortedDailyInfo = WeekDaysValues.OrderBy(s => Enum.Parse(typeof(DayOfWeek), s)).ToArray();



                                // For each sorted name, the first row with that weekday and both
                                // bounds is written, and break stops the search. Two rows for the
                                // same day put that name twice in sortedDailyInfo, and both passes
                                // write the first row's hours.
                                for (int i = 0; i < sortedDailyInfo.Length; i++)
                                {
                                    foreach (var day in regularHoursList)
                                    {
                                        if (day.periodBegin != null && day.periodEnd != null && day.WeekDaysAvailability != null)
                                        {
                                            if (sortedDailyInfo[i] == day.WeekDaysAvailability)
                                            {
                                                openingtimeHubjectValues.Add(day.WeekDaysAvailability + ";" + day.periodBegin + "-" + day.periodEnd);
                                                break;
                                            }
                                        }
                                    }
                                }
                                modelGetCharginPointShort.OpeningTimes = openingtimeHubjectValues;
                            }



                            //populate the plugs with the values out of ChargingPointConnectors, Connectors

                            var openingPlugsValues = new List<string>();

                            // Plugs come from ChargingPointConnectors link rows joined to
                            // Connectors. A connector with the "Hubject" provider name adds its
                            // ConnectorFormat, an OCHP one adds its ConnectorStandard, and any
                            // other provider adds nothing. Each Connectors query runs inside the
                            // loop, one query per link row.
                            var chargingPointsConnectors = _unitOfWork.ChargingPointConnectorsRepository.GetAll().Where(x => x.ChargePointGuid == chPoint.Guid);
                            if (chargingPointsConnectors != null)
                            {
                                foreach (var chGuid in chargingPointsConnectors)
                                {
                                    var chargingPointConnectors = _unitOfWork.ConnectorsRepository.GetAll().Where(x => x.Guid == chGuid.ConnectorsGuid);
                                    if (chargingPointConnectors != null)
                                    {
                                        foreach (var chPointConn in chargingPointConnectors)
                                        {
                                            if (chPointConn.ProviderName == "Hubject")
                                            {
                                                openingPlugsValues.Add(chPointConn.ConnectorFormat);
                                            }
                                            else if (chPointConn.ProviderName == "OCHP")
                                            {
                                                openingPlugsValues.Add(chPointConn.ConnectorStandard);

                                            }

                                        }
                                    }
                                }
                            }
                            modelGetCharginPointShort.Plugs = openingPlugsValues;

                            // Charging facilities depend on the point's provider. An OCHP point
                            // gets one ChargingFacilityModel per ChargePointConnectors entry,
                            // built from the point's own maximumPower and nominalVoltage. The
                            // "Hubject" branch below reads stored ChargingFacility rows instead,
                            // and points of any other provider get no ChargingFacilities.
                            if (chPoint.ProviderName == "OCHP")
                            {
                                chargingFacilityList = new List<ChargingFacilityModel>();
                                foreach (var value in (chPoint.ChargePointConnectors))

                                {
                                    //based on the connectors give the charging facility
                                    var modelChargingFacility = new ChargingFacilityModel();
                                    // Every listed connector standard gets PowerType "DC". CHAdeMO
                                    // gets the mode "CHAdeMO" and the four others get "Type 2
                                    // Outlet". A standard not listed still adds a model, with
                                    // default values and a null ChargingModes list.
                                    if (value.Connector.ConnectorStandard == "Chademo")

                                    {
                                        modelChargingFacility.ChargingModes = new List<string>();
                                        modelChargingFacility.PowerType = "DC";
                                        // Amperage and Power both come from maximumPower, with 0
                                        // when it is null. The int cast truncates, so a
                                        // maximumPower of 22.5 gives Amperage 22 and Power 22.5.
                                        modelChargingFacility.Amperage = chPoint.maximumPower == null ? 0 : (int)chPoint.maximumPower;
                                        modelChargingFacility.ChargingModes.Add("CHAdeMO");
                                        modelChargingFacility.Voltage = chPoint.nominalVoltage == null ? 0 : chPoint.nominalVoltage;
                                        modelChargingFacility.Power = chPoint.maximumPower == null ? 0 : (double)chPoint.maximumPower;


                                    }
                                    else if (value.Connector.ConnectorStandard == "IEC62196T2")
                                    {
                                        modelChargingFacility.ChargingModes = new List<string>();
                                        modelChargingFacility.PowerType = "DC";
                                        modelChargingFacility.Amperage = chPoint.maximumPower == null ? 0 : (int)chPoint.maximumPower;
                                        modelChargingFacility.ChargingModes.Add("Type 2 Outlet");
                                        modelChargingFacility.Voltage = chPoint.nominalVoltage == null ? 0 : chPoint.nominalVoltage;
                                        modelChargingFacility.Power = chPoint.maximumPower == null ? 0 : (double)chPoint.maximumPower;

                                    }
                                    else if (value.Connector.ConnectorStandard == "IEC-62196-T2-COMBO")
                                    {
                                        modelChargingFacility.ChargingModes = new List<string>();
                                        modelChargingFacility.PowerType = "DC";
                                        modelChargingFacility.Amperage = chPoint.maximumPower == null ? 0 : (int)chPoint.maximumPower;
                                        modelChargingFacility.ChargingModes.Add("Type 2 Outlet");
                                        modelChargingFacility.Voltage = chPoint.nominalVoltage == null ? 0 : chPoint.nominalVoltage;
                                        modelChargingFacility.Power = chPoint.maximumPower == null ? 0 : (double)chPoint.maximumPower;

                                    }
                                    else if (value.Connector.ConnectorStandard == "TESLA-R")
                                    {
                                        modelChargingFacility.ChargingModes = new List<string>();
                                        modelChargingFacility.PowerType = "DC";
                                        modelChargingFacility.Amperage = chPoint.maximumPower == null ? 0 : (int)chPoint.maximumPower;
                                        modelChargingFacility.ChargingModes.Add("Type 2 Outlet");
                                        modelChargingFacility.Voltage = chPoint.nominalVoltage == null ? 0 : chPoint.nominalVoltage;
                                        modelChargingFacility.Power = chPoint.maximumPower == null ? 0 : (double)chPoint.maximumPower;

                                    }
                                    else if (value.Connector.ConnectorStandard == "TESLA-S")
                                    {
                                        modelChargingFacility.ChargingModes = new List<string>();
                                        modelChargingFacility.PowerType = "DC";
                                        modelChargingFacility.Amperage = chPoint.maximumPower == null ? 0 : (int)chPoint.maximumPower;
                                        modelChargingFacility.ChargingModes.Add("Type 2 Outlet");
                                        modelChargingFacility.Voltage = chPoint.nominalVoltage == null ? 0 : chPoint.nominalVoltage;
                                        modelChargingFacility.Power = chPoint.maximumPower == null ? 0 : (double)chPoint.maximumPower;

                                    }

                                    // ChargingFacilities is pointed at the same list on every
                                    // pass, so after the loop it holds one model per connector, in
                                    // connector order.
                                    chargingFacilityList.Add(modelChargingFacility);

                                    modelGetCharginPointShort.ChargingFacilities = chargingFacilityList;
                                }

                            }
                            
                            else if (chPoint.ProviderName == "Hubject")
                            {
                                //populate charging facilities based on Hubject list of CF
                                var chargingFacilityHubjectList = new List<ChargingFacilityModel>();
                                // The point's facility link rows lead to ChargingFacility rows,
                                // read with one query per link, and a link whose facility row is
                                // missing is skipped. ChargingModes is split on ';' with empty
                                // pieces dropped, as for payment options, and stays null when the
                                // column is null.
                                var facilityLinks = _unitOfWork.ChargingPointChargingFacilityRepository.GetAll().Where(x => x.ChargingPointGuid == chPoint.Guid);
                                if (facilityLinks != null)
                                {
                                    foreach (var facilityLink in facilityLinks)
                                    {
                                        var charFacility = _unitOfWork.ChargingFacilityRepository.GetAll().Where(x => x.Guid == facilityLink.ChargingFacilitiesGuid).FirstOrDefault();
                                        if (charFacility != null)
                                        {
                                            var hubjectModel = new ChargingFacilityModel();
                                            hubjectModel.guid = charFacility.Guid;
                                            hubjectModel.PowerType = charFacility.PowerType;
                                            hubjectModel.Voltage = charFacility.Voltage;
                                            hubjectModel.Amperage = charFacility.Amperage;
                                            hubjectModel.Power = charFacility.Power;
                                            var charginModes = charFacility.ChargingModes;
                                            List<string> chargingModesSeparetedValues = new List<string>();
                                            if (charginModes != null)
                                            {
                                                var splitValues = charginModes.Split(';');
                                                if (splitValues != null)
                                                {
                                                    foreach (var value in splitValues)
                                                    {
                                                        if (!string.IsNullOrEmpty(value))
                                                        {
                                                            chargingModesSeparetedValues.Add(value);
                                                        }
                                                    }
                                                }

                                                hubjectModel.ChargingModes = chargingModesSeparetedValues;
                                            }
                                            chargingFacilityHubjectList.Add(hubjectModel);
                                        }

                                    }
                                }

                                modelGetCharginPointShort.ChargingFacilities = chargingFacilityHubjectList;

                            }

                            // Points are added in the order of station.ChargingPoints; nothing
                            // here sorts them.
                            stationsList.Add(modelGetCharginPointShort);
                        }
                    }
                }

            }
            // The finished list is wrapped with AsQueryable, so the response is serialized from
            // memory.
            var results = stationsList.AsQueryable();
            return results;
        }

        /// <summary>
        /// Returns the mixed station list for the mobile app, without distances. The base set is
        /// chosen as in GetDistanceMixed, except that PSP users are split by whether a body is
        /// present at all. CA mandators' stations with logged-in terminals are appended the same
        /// way, and StationClass.MappedStationsToMixedForMobile maps the combined list. Only the
        /// mobile session is accepted.
        /// </summary>
        [HttpGet]
        [HttpPost]
        [CookieAuthorize]
        public IQueryable<MixedStationShortModel> GetMixedStationsMobile([FromBody] MobileApplicationModel MobileAppId)
        {

            _users = new UserClass(new MPPAEntities());
            var user = _users.GetUserLoggedIn();
            Utils.CheckMobileSessionValidity(_users, user);

            var mandatorGuid = GetMandatorGuid();
            _station = new StationClass(new MPPAEntities());
            var db = new MPPAEntities();
            List<Station> mandatorStations = new List<Station>();
            List<Station> stationsForPSP = new List<Station>();
            List<Station> veltatroFromOtherMandators = new List<Station>();
            if (user.IsPSP == true)
            {
                // Only a missing body selects all PSP mandators. A body whose MobileApplicationId
                // is null takes the other branch and looks up the mandator by that null id.
                if (MobileAppId == null)
                {
                    string functionName = "Payment Service Provider (PSP)";
                    var pspFunction = db.Functions.SingleOrDefault(f => f.FunctionName == functionName);
                    var functionId = pspFunction != null ? pspFunction.Id : 0;
                    var pspMandatorFunctions = db.MandatorFunctions.Where(f => f.FunctionId == functionId);
                    List<Guid?> pspMandators = new List<Guid?>();
                    foreach (var mandatorFunction in pspMandatorFunctions)
                    {
                        pspMandators.Add(mandatorFunction.MandatorGuid);
                    }
                    foreach (var guid in pspMandators)
                    {
                        mandatorStations = db.Stations.Where(x => x.MandatorGuid == guid && !string.IsNullOrEmpty(x.TerminalID) && x.Protocol != "VELTATRO").ToList();
                        stationsForPSP.AddRange(mandatorStations);
                        var veltatroFunctionId = db.Functions.Where(func => func.FunctionName == "VELTATRO").FirstOrDefault().Id;
                        var veltatroMandatorFunction = db.MandatorFunctions.Where(mandatorFunc => mandatorFunc.FunctionId == veltatroFunctionId && mandatorFunc.MandatorGuid == guid).FirstOrDefault();
                        if (veltatroMandatorFunction != null)
                        {
                            veltatroFromOtherMandators = db.Stations.Where(x => x.Protocol == "VELTATRO" && !string.IsNullOrEmpty(x.TerminalID) && x.MandatorGuid == guid).ToList();
                            stationsForPSP.AddRange(veltatroFromOtherMandators);
                        }
                    }
                }
                else
                {
                    string functionName = "Payment Service Provider (PSP)";
                    var pspFunction = db.Functions.SingleOrDefault(f => f.FunctionName == functionName);
                    var functionId = pspFunction != null ? pspFunction.Id : 0;
                    var mandator = db.Mandators.Where(m => m.MobileApplicationId == MobileAppId.MobileApplicationId).FirstOrDefault();
                    var pspMandatorFunction = mandator == null ? null : db.MandatorFunctions.Where(f => f.FunctionId == functionId && f.MandatorGuid == mandator.Guid).FirstOrDefault();
                    if (pspMandatorFunction != null)
                    {
                        mandatorStations = db.Stations.Where(x => x.MandatorGuid == mandator.Guid && !string.IsNullOrEmpty(x.TerminalID) && x.Protocol != "VELTATRO").ToList();
                        stationsForPSP.AddRange(mandatorStations);
                        var veltatroFunctionId = db.Functions.Where(func => func.FunctionName == "VELTATRO").FirstOrDefault().Id;
                        var veltatroMandatorFunction = db.MandatorFunctions.Where(mandatorFunc => mandatorFunc.FunctionId == veltatroFunctionId && mandatorFunc.MandatorGuid == mandator.Guid).FirstOrDefault();
                        if (veltatroMandatorFunction != null)
                        {
                            veltatroFromOtherMandators = db.Stations.Where(x => x.Protocol == "VELTATRO" && !string.IsNullOrEmpty(x.TerminalID) && x.MandatorGuid == mandator.Guid).ToList();
                            stationsForPSP.AddRange(veltatroFromOtherMandators);
                        }
                    }
                }
            }
            else
            {
                var funcId = db.Functions.Where(func => func.FunctionName == "Charging Point").FirstOrDefault().Id;
                var chargingPointFunction = db.MandatorFunctions.Where(mandatorFunc => mandatorFunc.FunctionId == funcId && mandatorFunc.MandatorGuid == mandatorGuid).FirstOrDefault();
                var veltatroFunctionId = db.Functions.Where(func => func.FunctionName == "VELTATRO").FirstOrDefault().Id;
                var veltatroFunction = db.MandatorFunctions.Where(mandatorFunc => mandatorFunc.FunctionId == veltatroFunctionId && mandatorFunc.MandatorGuid == mandatorGuid).FirstOrDefault();
                var hubjectFunctionId = db.Functions.Where(func => func.FunctionName == "ChargingPointHubject").FirstOrDefault().Id;
                var hubjectFunction = db.MandatorFunctions.Where(mandatorFunc => mandatorFunc.FunctionId == hubjectFunctionId && mandatorFunc.MandatorGuid == mandatorGuid).FirstOrDefault();
                // Same eight-way choice as in GetDistanceMixed, with the same results. Here
                // stationsForPSP holds the base set for non-PSP users too.
                if (chargingPointFunction != null && veltatroFunction != null && hubjectFunction != null)
                {
                    var guid = Guid.Empty;
                    stationsForPSP = db.Stations.Where(s => s.MandatorGuid == mandatorGuid || s.MandatorGuid == guid || (s.Protocol == "VELTATRO" && s.MandatorGuid == mandatorGuid) || (s.Protocol == "OICP" && s.ProviderName == "Hubject" && s.MandatorGuid == mandatorGuid)).ToList();
                }
                else if (chargingPointFunction != null && veltatroFunction != null && hubjectFunction == null)
                {
                    var guid = Guid.Empty;
                    stationsForPSP = db.Stations.Where(s => (s.MandatorGuid == mandatorGuid || s.MandatorGuid == guid || (s.Protocol == "VELTATRO" && s.MandatorGuid == mandatorGuid)) && s.ProviderName != "Hubject").ToList();
                }
                else if (chargingPointFunction != null && veltatroFunction == null && hubjectFunction != null)
                {
                    var guid = Guid.Empty;
                    stationsForPSP = db.Stations.Where(s => (s.MandatorGuid == mandatorGuid || s.MandatorGuid == guid || (s.Protocol == "OICP" && s.ProviderName == "Hubject" && s.MandatorGuid == mandatorGuid)) && s.Protocol != "VELTATRO").ToList();
                }
                else if (chargingPointFunction == null && veltatroFunction != null && hubjectFunction != null)
                {
                    stationsForPSP = db.Stations.Where(s => s.MandatorGuid == mandatorGuid || (s.Protocol == "VELTATRO" && s.MandatorGuid == mandatorGuid) || (s.Protocol == "OICP" && s.ProviderName == "Hubject" && s.MandatorGuid == mandatorGuid)).ToList();
                }
                else if (chargingPointFunction != null && veltatroFunction == null && hubjectFunction == null)
                {
                    var guid = Guid.Empty;
                    stationsForPSP = db.Stations.Where(s => (s.MandatorGuid == mandatorGuid || s.MandatorGuid == guid) && s.Protocol != "VELTATRO" && s.ProviderName != "Hubject").ToList();
                }
                else if (chargingPointFunction == null && veltatroFunction == null && hubjectFunction != null)
                {
                    stationsForPSP = db.Stations.Where(s => (s.MandatorGuid == mandatorGuid || (s.Protocol == "OICP" && s.ProviderName == "Hubject" && s.MandatorGuid == mandatorGuid)) && s.Protocol != "VELTATRO").ToList();
                }
                else if (chargingPointFunction == null && veltatroFunction != null && hubjectFunction == null)
                {
                    stationsForPSP = db.Stations.Where(s => (s.MandatorGuid == mandatorGuid || (s.Protocol == "VELTATRO" && s.MandatorGuid == mandatorGuid)) && s.ProviderName != "Hubject").ToList();
                }
                else
                {
                    stationsForPSP = db.Stations.Where(s => s.MandatorGuid == mandatorGuid && s.Protocol != "VELTATRO" && s.ProviderName != "Hubject").ToList();
                }
            }
            //get MandatorFunctions
            var mandatorFunctions = db.MandatorFunctions.Where(f => f.MandatorGuid == user.MandatorGuid);
            List<Guid?> mandators = new List<Guid?>();
            // Collects CA mandators as in GetDistanceMixed: "CA." is stripped from each function
            // name containing "CA", and the mandator of that name supplies a GUID.
            foreach (var mandatorFunction in mandatorFunctions)
            {
                var mandatorFunctionName = db.Functions.FirstOrDefault(f => f.Id == mandatorFunction.FunctionId);
                if (mandatorFunctionName.FunctionName.Contains("CA"))
                {
                    var mandatorName = mandatorFunctionName.FunctionName.Replace("CA.", "");
                    var mandator = db.Mandators.FirstOrDefault(m => m.Name == mandatorName);
                    mandators.Add(mandator.Guid);

                }
            }
            if (mandators.Count() > 0)
            {
                if (user.IsPSP == true)
                {
                    // For PSP users, CA stations are added only when a body is present, and those
                    // stations also need a TerminalID.
                    if (MobileAppId != null)
                    {
                        foreach (var mand in mandators)
                        {
                            //check if the Mandator has terminals logined
                            //get those stations
                            var stationsWithLoginedTerm = db.Stations.Where(s => s.MandatorGuid == mand && s.Terminals.Any(t => t.IsLoggedIn) && !string.IsNullOrEmpty(s.TerminalID) && s.Protocol != "VELTATRO").ToList();
                            stationsForPSP.AddRange(stationsWithLoginedTerm);
                        }
                    }
                }
                else
                {

                    foreach (var mand in mandators)
                    {
                        //check if the Mandator has terminals logined
                        //get those stations
                        var stationsWithLoginedTerm = db.Stations.Where(s => s.MandatorGuid == mand && s.Terminals.Any(t => t.IsLoggedIn) && s.Protocol != "VELTATRO").ToList();
                        stationsForPSP.AddRange(stationsWithLoginedTerm);
                    }
                }
            }
            // The combined list, duplicates included, is mapped in memory by StationClass.
            var stationsList = _station.MappedStationsToMixedForMobile(stationsForPSP.AsQueryable());
            var results = stationsList.AsQueryable();
            return results;
        }

        /// <summary>
        /// Returns the products of stations that have at least one logged-in terminal. PSP users
        /// get the stations of the mandator whose MobileApplicationId matches the body, if that
        /// mandator holds the PSP function, or of every PSP mandator when there is no body. Other
        /// users get their own mandator's stations. No TerminalID, protocol, provider or CA filter
        /// applies here.
        /// </summary>
        [HttpGet]
        [HttpPost]
        [CookieAuthorize]
        public IQueryable<ProductModel> GetProductsForStations([FromBody] MobileApplicationModel MobileAppId)
        {
            var _user = new UserClass(new MPPAEntities());
            var userinfo = _user.GetUserLoggedIn();
            Utils.CheckMobileSessionValidity(_user, userinfo);
            var mandatorGuid = GetMandatorGuid();
            _station = new StationClass(new MPPAEntities());
            var db = new MPPAEntities();
            List<Station> stationsForPSP = new List<Station>();
            List<Station> stationList = new List<Station>();
            if (userinfo.IsPSP == true)
            {
                 if (MobileAppId != null)
                 {
                    string functionName = "Payment Service Provider (PSP)";
                    var pspFunction = db.Functions.SingleOrDefault(f => f.FunctionName == functionName);
                    var functionId = pspFunction != null ? pspFunction.Id : 0;
                    var mandator = db.Mandators.Where(m => m.MobileApplicationId == MobileAppId.MobileApplicationId).FirstOrDefault();
                    var pspMandatorFunction = mandator == null ? null : db.MandatorFunctions.Where(f => f.FunctionId == functionId && f.MandatorGuid == mandator.Guid).FirstOrDefault();
                    // No matching mandator, or a mandator without the PSP function, leaves the
                    // station list empty, and the result then has no products.
                    if (pspMandatorFunction != null)
                    {
                        {
                            //get those stations
                            stationList = db.Stations.Where(x => x.MandatorGuid == mandator.Guid && x.Terminals.Any(t => t.IsLoggedIn)).ToList();
                            stationsForPSP.AddRange(stationList);
                        }
                    }
                }
                else
                {
                    {
                        //get MandatorFunctions
                        string functionName = "Payment Service Provider (PSP)";
                        var pspFunction = db.Functions.SingleOrDefault(f => f.FunctionName == functionName);
                        var functionId = pspFunction != null ? pspFunction.Id : 0;
                        // Every mandator holding the PSP function contributes its stations with a
                        // logged-in terminal. A mandator listed twice among the function rows
                        // contributes them twice.
                        var pspMandatorFunctions = db.MandatorFunctions.Where(f => f.FunctionId == functionId);
                        if (pspMandatorFunctions != null)
                        {
                            List<Guid?> mandators = new List<Guid?>();
                            foreach (var mandatorFunction in pspMandatorFunctions)
                            {
                                mandators.Add(mandatorFunction.MandatorGuid);
                            }
                            {
                                foreach (var guid in mandators)
                                {
                                    //get those stations
                                    stationList = db.Stations.Where(x => x.MandatorGuid == guid && x.Terminals.Any(t => t.IsLoggedIn)).ToList();
                                    stationsForPSP.AddRange(stationList);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Non-PSP users: only the user's own mandator, again limited to stations with a
                // logged-in terminal.
                stationsForPSP = db.Stations.Where(x => x.MandatorGuid == mandatorGuid && x.Terminals.Any(t => t.IsLoggedIn)).ToList();
            }
            // StationClass.GetProductsForAllStations turns the in-memory station list into the
            // product models returned.
            var stationsList = _station.GetProductsForAllStations(stationsForPSP.AsQueryable());
            var results = stationsList.AsQueryable();
            return results;
        }

        /// <summary>
        /// Passes a list of vehicle-to-product mappings to StationClass.AddVehicleMapping after a
        /// website-or-mobile session check. No permission or mandator check is made here, and the
        /// result is returned in a 200 response.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public IHttpActionResult AddVehicleMapping([FromBody] List<VehicleProductMappingModel> VehicleProductMappingModels)
        {
            MPPAEntities db = new MPPAEntities();
            _users = new UserClass(db);
            var userinfo = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, userinfo);
            _station = new StationClass(db);
            var result = _station.AddVehicleMapping(VehicleProductMappingModels);
            return Ok(result);
        }

        /// <summary>
        /// Same flow as AddVehicleMapping, for one VehicleVideosForAllStationsModel handled by
        /// AddVehicleMappingForAllStations.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public IHttpActionResult AddVehicleVideosForAllStations([FromBody] VehicleVideosForAllStationsModel VehicleVideos)
        {
            MPPAEntities db = new MPPAEntities();
            _users = new UserClass(db);
            var userinfo = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, userinfo);
            _station = new StationClass(db);
            var result = _station.AddVehicleMappingForAllStations(VehicleVideos);
            return Ok(result);
        }


        /// <summary>
        /// Starts a CSV station import from a multipart upload. After the session and Stations/Add
        /// checks, the form is saved to the Uploads folder, and the MandatorGuid form field decides
        /// which mandator receives the stations. That mandator's IsStationsImport flag is set and
        /// saved, and the import runs on a background task. The response therefore only reports
        /// that the import started; CheckStationsImport reads the flag later.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public async Task<IHttpActionResult> UploadStations()
        {
            var response = new ResponseObject();
            var db = new MPPAEntities();
            _users = new UserClass(db);
            _station = new StationClass(db);
            _unitOfWork = new UnitOfWork(db);
            var userinfo = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, userinfo);

            var userPermissions = _users.GetUserPermissions(userinfo.Id);
            // The permission check runs before the try block, so its 403 reaches the client as a
            // response instead of being turned into the UploadException message below.
            if (!userPermissions.Contains("Stations/Add"))
            {
                Log.WebAPI.Error(@"-----------------------------------------------");
                Log.WebAPI.Error(@"Stations/UploadStations");
                Log.WebAPI.Error(@"Invalid permissions for user: " + userinfo.UserName + @" - " + userinfo.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);

            }
            var RequestContent = Request.Content;
            // MapPath turns ~/Uploads into a folder on disk. MultipartFormDataStreamProvider
            // writes each file part there under a generated name and keeps the other form fields
            // in FormData.
            var root = HttpContext.Current.Server.MapPath("~/Uploads");
            var provider = new MultipartFormDataStreamProvider(root);
            try
            {
                await RequestContent.ReadAsMultipartAsync(provider);
                // GetValues returns null when the MandatorGuid field is missing, and
                // FirstOrDefault on null throws ArgumentNullException; text that is not a GUID
                // throws FormatException. The catch below answers both, like a body that is not
                // multipart, with Success false and stations.UploadException.
                var mandatorGuid = new Guid(provider.FormData.GetValues("MandatorGuid").FirstOrDefault());
                // A non-global administrator may import only into their own mandator. This refusal
                // is returned as a 403 result rather than thrown, so it does not pass through the
                // catch.
                if (!userinfo.IsGlobalAdmin && userinfo.MandatorGuid != mandatorGuid)
                {
                    Log.WebAPI.Error(@"-----------------------------------------------");
                    Log.WebAPI.Error(@"Stations/UploadStations");
                    Log.WebAPI.Error(@"Invalid mandatorGuid " + mandatorGuid + @" for user: (userName)" + userinfo.UserName + @" - (Id)" + userinfo.Id);
                    return StatusCode(HttpStatusCode.Forbidden);
                }
                // The return inside the loop ends the action after the first file part, so only
                // the first uploaded file is imported. With no file parts the loop body never
                // runs, and the action falls through to the empty Ok() at the end without setting
                // the flag.
                foreach (var file in provider.FileData)
                {
                    // The flag is set before the import starts, which resets it when done.
                    var mandator = _unitOfWork.MandatorRepository.Find(mandatorGuid);

                    // The flag is set and saved on the request's context before the task starts,
                    // so a CheckStationsImport call made right after this response already sees it
                    // set.
                    if (mandator != null)
                    {
                        mandator.IsStationsImport = true;
                        _unitOfWork.Save();
                    }
                    // Task.Run is not awaited, so the import runs after the response has gone out.
                    // It gets its own MPPAEntities context and only the file path and GUID,
                    // nothing from the request. Exceptions thrown by UploadCsvStations do not
                    // reach the catch below; they stay in the discarded task.
                    Task.Run(async () =>
                        {

                            new StationClass(new MPPAEntities()).UploadCsvStations(file.LocalFileName, mandatorGuid);
                            
                        }
                        );
                    response.Success = true;
                    response.Message = "stations.UploadStarted";
                    return Ok(response);
                }
            }
            catch (Exception ex)
            {
                // The exception text is logged, and the client still gets a 200 response carrying
                // Success false and the message key.
                Log.WebAPI.Error("There was an error when importing a csv file " + ex);
                response.Success = false;
                response.Message = "stations.UploadException";
                return Ok(response);
            }
            return Ok();
        }

        /// <summary>
        /// Reports a mandator's IsStationsImport flag, which lets a caller poll while an import
        /// runs. It returns Success true with the flag's text, "True" or "False" for a bool, when
        /// the mandator exists, and Success false with no message for a missing body or an unknown
        /// GUID. Only the session is checked.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public IHttpActionResult CheckStationsImport(GuidModel MandatorGuid)
        {
            var response = new ResponseObject();
            var db = new MPPAEntities();
            _unitOfWork = new UnitOfWork(db);
            _users = new UserClass(db);
   
          
            var userinfo = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, userinfo);
            if (MandatorGuid != null)
            {
                var mandator = _unitOfWork.MandatorRepository.Find(MandatorGuid.ModelGuid);
                if (mandator != null)
                {
                    response.Success = true;
                    response.Message = mandator.IsStationsImport.ToString();
                }
                else
                {
                    response.Success = false;
                }
            }
            else
            {
                response.Success = false;
            }
            return Ok(response);

        }

        /// <summary>
        /// Asks a server, through MPPAServicesClient, to export the mandator's stations, and
        /// answers at once. ExportStationsAsync is called without await and its task is discarded,
        /// so only an exception thrown while starting the call reaches the catch. That catch logs
        /// on the Socket logger and returns Success false; failures that come later are not
        /// reported to the caller.
        /// </summary>
        [CookieAuthorize]
        [HttpPost]
        public ResponseObject ExportJsonStations([FromBody] GuidModel mandatorGuid)
        {
            var response = new ResponseObject();
            var _users = new UserClass(new MPPAEntities());
            var userinfo = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, userinfo);
            try
            {
                var getStations = new MPPAServicesClient();
                getStations.ExportStationsAsync(mandatorGuid.ModelGuid);
                response.Success = true;
                response.Message = "stations.StationsWillBeExported";
            }
            catch (Exception exception)
            {
                response.Success = false;
                response.Message = "stations.ExceptionWhenSendingMessageToServer";
                Log.Socket.Info("There was an exception when sending message to the server at Export Stations" + exception.Message);
            }
            return response;
        }



        /// <summary>
        /// Variant of GetMixedStationsMobile with three differences. For PSP users a body whose
        /// MobileApplicationId is null counts as no body, and the PSP mandators' non-VELTATRO
        /// stations also need a logged-in terminal. For non-PSP users the mandator's own stations
        /// count only when one of their terminals is logged in.
        /// StationClass.MappedStationsToMixedForMobileImproved maps the result.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public IQueryable<MixedStationShortModel> GetMixedStationsMobileImproved([FromBody] MobileApplicationModel MobileAppId)
        {

            _users = new UserClass(new MPPAEntities());
            var user = _users.GetUserLoggedIn();
            Utils.CheckMobileSessionValidity(_users, user);

            var mandatorGuid = GetMandatorGuid();
            _station = new StationClass(new MPPAEntities());
            var db = new MPPAEntities();
            List<Station> mandatorStations = new List<Station>();
            List<Station> stationsForPSP = new List<Station>();
            List<Station> veltatroFromOtherMandators = new List<Station>();
            if (user.IsPSP == true)
            {
                if (MobileAppId == null || MobileAppId.MobileApplicationId == null)
                {
                    string functionName = "Payment Service Provider (PSP)";
                    var pspFunction = db.Functions.SingleOrDefault(f => f.FunctionName == functionName);
                    var functionId = pspFunction != null ? pspFunction.Id : 0;
                    var pspMandatorFunctions = db.MandatorFunctions.Where(f => f.FunctionId == functionId);
                    List<Guid?> pspMandators = new List<Guid?>();
                    foreach (var mandatorFunction in pspMandatorFunctions)
                    {
                        pspMandators.Add(mandatorFunction.MandatorGuid);
                    }
                    foreach (var guid in pspMandators)
                    {
                        mandatorStations = db.Stations.Where(x => x.MandatorGuid == guid && x.Terminals.Any(t => t.IsLoggedIn) && !string.IsNullOrEmpty(x.TerminalID) && x.Protocol != "VELTATRO").ToList();
                        stationsForPSP.AddRange(mandatorStations);
                        var veltatroFunctionId = db.Functions.Where(func => func.FunctionName == "VELTATRO").FirstOrDefault().Id;
                        var veltatroMandatorFunction = db.MandatorFunctions.Where(mandatorFunc => mandatorFunc.FunctionId == veltatroFunctionId && mandatorFunc.MandatorGuid == guid).FirstOrDefault();
                        if (veltatroMandatorFunction != null)
                        {
                            veltatroFromOtherMandators = db.Stations.Where(x => x.Protocol == "VELTATRO" && !string.IsNullOrEmpty(x.TerminalID) && x.MandatorGuid == guid).ToList();
                            stationsForPSP.AddRange(veltatroFromOtherMandators);
                        }
                    }
                }
                else
                {
                    string functionName = "Payment Service Provider (PSP)";
                    var pspFunction = db.Functions.SingleOrDefault(f => f.FunctionName == functionName);
                    var functionId = pspFunction != null ? pspFunction.Id : 0;
                    var mandator = db.Mandators.Where(m => m.MobileApplicationId == MobileAppId.MobileApplicationId).FirstOrDefault();
                    var pspMandatorFunction = mandator == null ? null : db.MandatorFunctions.Where(f => f.FunctionId == functionId && f.MandatorGuid == mandator.Guid).FirstOrDefault();
                    if (pspMandatorFunction != null)
                    {
                        mandatorStations = db.Stations.Where(x => x.MandatorGuid == mandator.Guid && x.Terminals.Any(t => t.IsLoggedIn) && !string.IsNullOrEmpty(x.TerminalID) && x.Protocol != "VELTATRO").ToList();
                        stationsForPSP.AddRange(mandatorStations);
                        var veltatroFunctionId = db.Functions.Where(func => func.FunctionName == "VELTATRO").FirstOrDefault().Id;
                        var veltatroMandatorFunction = db.MandatorFunctions.Where(mandatorFunc => mandatorFunc.FunctionId == veltatroFunctionId && mandatorFunc.MandatorGuid == mandator.Guid).FirstOrDefault();
                        if (veltatroMandatorFunction != null)
                        {
                            veltatroFromOtherMandators = db.Stations.Where(x => x.Protocol == "VELTATRO" && !string.IsNullOrEmpty(x.TerminalID) && x.MandatorGuid == mandator.Guid).ToList();
                            stationsForPSP.AddRange(veltatroFromOtherMandators);
                        }
                    }
                }
            }
            else
            {
                var funcId = db.Functions.Where(func => func.FunctionName == "Charging Point").FirstOrDefault().Id;
                var chargingPointFunction = db.MandatorFunctions.Where(mandatorFunc => mandatorFunc.FunctionId == funcId && mandatorFunc.MandatorGuid == mandatorGuid).FirstOrDefault();
                var veltatroFunctionId = db.Functions.Where(func => func.FunctionName == "VELTATRO").FirstOrDefault().Id;
                var veltatroFunction = db.MandatorFunctions.Where(mandatorFunc => mandatorFunc.FunctionId == veltatroFunctionId && mandatorFunc.MandatorGuid == mandatorGuid).FirstOrDefault();
                var hubjectFunctionId = db.Functions.Where(func => func.FunctionName == "ChargingPointHubject").FirstOrDefault().Id;
                var hubjectFunction = db.MandatorFunctions.Where(mandatorFunc => mandatorFunc.FunctionId == hubjectFunctionId && mandatorFunc.MandatorGuid == mandatorGuid).FirstOrDefault();
                if (chargingPointFunction != null && veltatroFunction != null && hubjectFunction != null)
                {
                    var guid = Guid.Empty;
                    // The mandator's own stations need a logged-in terminal here, but stations
                    // with an empty MandatorGuid, the mandator's VELTATRO stations and its
                    // "Hubject" provider stations are included regardless of terminals. Unlike
                    // GetMixedStationsMobile, the provider clause no longer requires Protocol
                    // "OICP".
                    stationsForPSP = db.Stations.Where(s => (s.MandatorGuid == mandatorGuid && s.Terminals.Any(t => t.IsLoggedIn)) || s.MandatorGuid == guid || (s.Protocol == "VELTATRO" && s.MandatorGuid == mandatorGuid) || (s.ProviderName == "Hubject" && s.MandatorGuid == mandatorGuid)).ToList();
                }
                else if (chargingPointFunction != null && veltatroFunction != null && hubjectFunction == null)
                {
                    var guid = Guid.Empty;
                    // Example: with Charging Point and VELTATRO only, a station of the mandator
                    // with no logged-in terminal still appears if its Protocol is VELTATRO. It
                    // never appears if its ProviderName is "Hubject".
                    stationsForPSP = db.Stations.Where(s => ((s.MandatorGuid == mandatorGuid && s.Terminals.Any(t => t.IsLoggedIn)) || s.MandatorGuid == guid || (s.Protocol == "VELTATRO" && s.MandatorGuid == mandatorGuid)) && s.ProviderName != "Hubject").ToList();
                }
                else if (chargingPointFunction != null && veltatroFunction == null && hubjectFunction != null)
                {
                    var guid = Guid.Empty;
                    stationsForPSP = db.Stations.Where(s => ((s.MandatorGuid == mandatorGuid && s.Terminals.Any(t => t.IsLoggedIn)) || s.MandatorGuid == guid || (s.ProviderName == "Hubject" && s.MandatorGuid == mandatorGuid)) && s.Protocol != "VELTATRO").ToList();
                }
                else if (chargingPointFunction == null && veltatroFunction != null && hubjectFunction != null)
                {
                    stationsForPSP = db.Stations.Where(s => (s.MandatorGuid == mandatorGuid && s.Terminals.Any(t => t.IsLoggedIn)) || (s.Protocol == "VELTATRO" && s.MandatorGuid == mandatorGuid) || (s.ProviderName == "Hubject" && s.MandatorGuid == mandatorGuid)).ToList();
                }
                else if (chargingPointFunction != null && veltatroFunction == null && hubjectFunction == null)
                {
                    var guid = Guid.Empty;
                    stationsForPSP = db.Stations.Where(s => ((s.MandatorGuid == mandatorGuid && s.Terminals.Any(t => t.IsLoggedIn)) || s.MandatorGuid == guid) && s.Protocol != "VELTATRO" && s.ProviderName != "Hubject").ToList();
                }
                else if (chargingPointFunction == null && veltatroFunction == null && hubjectFunction != null)
                {
                    stationsForPSP = db.Stations.Where(s => ((s.MandatorGuid == mandatorGuid && s.Terminals.Any(t => t.IsLoggedIn)) || (s.ProviderName == "Hubject" && s.MandatorGuid == mandatorGuid)) && s.Protocol != "VELTATRO").ToList();
                }
                else if (chargingPointFunction == null && veltatroFunction != null && hubjectFunction == null)
                {
                    stationsForPSP = db.Stations.Where(s => ((s.MandatorGuid == mandatorGuid && s.Terminals.Any(t => t.IsLoggedIn)) || (s.Protocol == "VELTATRO" && s.MandatorGuid == mandatorGuid)) && s.ProviderName != "Hubject").ToList();
                }
                else
                {
                    // With none of the three functions, only the mandator's own stations with a
                    // logged-in terminal remain, minus VELTATRO-protocol stations and that
                    // provider's stations.
                    stationsForPSP = db.Stations.Where(s => s.MandatorGuid == mandatorGuid && s.Terminals.Any(t => t.IsLoggedIn) && s.Protocol != "VELTATRO" && s.ProviderName != "Hubject").ToList();
                }
            }
            //get MandatorFunctions
            var mandatorFunctions = db.MandatorFunctions.Where(f => f.MandatorGuid == user.MandatorGuid);
            List<Guid?> mandators = new List<Guid?>();
            foreach (var mandatorFunction in mandatorFunctions)
            {
                var mandatorFunctionName = db.Functions.FirstOrDefault(f => f.Id == mandatorFunction.FunctionId);
                if (mandatorFunctionName.FunctionName.Contains("CA"))
                {
                    var mandatorName = mandatorFunctionName.FunctionName.Replace("CA.", "");
                    var mandator = db.Mandators.FirstOrDefault(m => m.Name == mandatorName);
                    mandators.Add(mandator.Guid);
                }
            }
            if (mandators.Count() > 0)
            {
                if (user.IsPSP == true)
                {
                    // Same rule for CA stations as in GetMixedStationsMobile, except that a null
                    // MobileApplicationId also skips them for PSP users.
                    if (MobileAppId != null && MobileAppId.MobileApplicationId != null)
                    {
                        foreach (var mand in mandators)
                        {
                            //check if the Mandator has terminals logined
                            //get those stations
                            var stationsWithLoginedTerm = db.Stations.Where(s => s.MandatorGuid == mand && s.Terminals.Any(t => t.IsLoggedIn) && !string.IsNullOrEmpty(s.TerminalID) && s.Protocol != "VELTATRO").ToList();
                            stationsForPSP.AddRange(stationsWithLoginedTerm);
                        }
                    }
                }
                else
                {

                    foreach (var mand in mandators)
                    {
                        //check if the Mandator has terminals logined
                        //get those stations
                        var stationsWithLoginedTerm = db.Stations.Where(s => s.MandatorGuid == mand && s.Terminals.Any(t => t.IsLoggedIn) && s.Protocol != "VELTATRO").ToList();
                        stationsForPSP.AddRange(stationsWithLoginedTerm);
                    }
                }
            }
            // The combined list, duplicates included, is mapped in memory by the Improved mapper.
            var stationsList = _station.MappedStationsToMixedForMobileImproved(stationsForPSP.AsQueryable());
            var results = stationsList.AsQueryable();
            return results;
        }

        /// <summary>
        /// Checks the mobile session and passes the StationDetailRequestModel to
        /// StationClass.GetStationsDetails. The mixed station models it returns are wrapped with
        /// AsQueryable.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public IQueryable<MixedStationShortModel> GetDetailsForStations([FromBody] StationDetailRequestModel stations)
        {
            _users = new UserClass(new MPPAEntities());
            var user = _users.GetUserLoggedIn();
            Utils.CheckMobileSessionValidity(_users, user);
            _station = new StationClass(new MPPAEntities());
            var stationsList = _station.GetStationsDetails(stations);
            return stationsList.AsQueryable();
        }

        /// <summary>
        /// Fetches an access token from the endpoint in the CeWTokenURL setting with the OAuth
        /// client-credentials grant. The client id, secret and scope come from the CeW settings and
        /// are sent as form fields. With no verb attribute, Web API exposes this public method as a
        /// GET action from its Get prefix, behind CookieAuthorize; CarEWalletPPoI also calls it
        /// directly.
        /// </summary>
        [CookieAuthorize]
        public string GetToken()
        {
            var client = new RestClient(WebConfigurationManager.AppSettings["CeWTokenURL"]);
            client.Timeout = -1;
            var request = new RestRequest(Method.POST);
            request.AddHeader("Content-Type", "application/x-www-form-urlencoded");
            request.AddHeader("Cookie", "stsservicecookie=estsfd; fpc=FPC_COOKIE_PLACEHOLDER; x-ms-gateway-slice=prod");
                request.AddParameter("client_id", WebConfigurationManager.AppSettings["CeWClientID"]);
                Log.WebAPI.Info("CarEWallet response GetToken2 clientId: " + WebConfigurationManager.AppSettings["CeWClientID"]);
                request.AddParameter("client_secret", WebConfigurationManager.AppSettings["CeWClientSecret"]);
                request.AddParameter("scope", WebConfigurationManager.AppSettings["CeWScope"]);
                request.AddParameter("grant_type", "client_credentials");

            IRestResponse response = client.Execute(request);
            Log.WebAPI.Info("CarEWallet GetToken1");
            Log.WebAPI.Info("CarEWallet response GetToken2 status code: " + response.StatusCode);
            var token = new Token();
            // The response body is deserialized whatever the status code, and the AccessToken of
            // the resulting Token is returned.
            token = Newtonsoft.Json.JsonConvert.DeserializeObject<Token>(response.Content.ToString());
            return token.AccessToken;
        }

        /// <summary>
        /// Asks the pPOI endpoint in CeWpPOIURL for the points within radius of a vehicle, using a
        /// fresh bearer token from GetToken on every call. Any status other than 200, or a body
        /// that fails to deserialize, returns an empty list after logging. With no verb attribute
        /// or verb prefix, Web API maps this public method to POST and binds both simple parameters
        /// from the query string.
        /// </summary>
        [CookieAuthorize]
        public IQueryable<CarEWalletPPoI> CarEWalletPPoI(string vehicle_identifier, int radius)
        {
            string accessToken = GetToken();

            RestClient client;
            // The query is built by concatenation: vehicle_identifier V1 and radius 500 give
            // "?vehicle_identifier=V1&radius=500" after the base address, with the identifier
            // inserted as given.
            var URL = WebConfigurationManager.AppSettings["CeWpPOIURL"] + "?vehicle_identifier=" + vehicle_identifier +
                      "&radius=" + radius;
            Log.WebAPI.Info("CarEWallet PPoI2 URL " + URL);
            client = new RestClient(URL);
            client.Timeout = -1;
            var request = new RestRequest(Method.GET);
            request.AddHeader("Authorization", "Bearer " + accessToken);
            request.AddParameter("text/plain", "",
                ParameterType.RequestBody);
            IRestResponse response = client.Execute(request);
            Log.WebAPI.Info("CarEWallet PPoI2 response Error Message: " + response.ErrorMessage);
            Log.WebAPI.Info("CarEWallet PPoI2 response Error Exception: " + response.ErrorException);
            Log.WebAPI.Info("CarEWallet PPoI2 response status code: " + response.StatusCode);
            Log.WebAPI.Info("CarEWallet PPoI2 response: " + response.Content);

            List<CarEWalletPPoI> pPois = new List<CarEWalletPPoI>();
            // StatusCode.ToString() gives the enum name, so only HttpStatusCode.OK, which is 200,
            // counts as success; a 201 or 204 takes the failure branch.
            if (response.StatusCode.ToString() == "OK")
            {
                try
                {
                    pPois =
                        Newtonsoft.Json
                            .JsonConvert.DeserializeObject<List<CarEWalletPPoI>>(response.Content);
                    return pPois.AsQueryable();
                }
                catch (Exception ex)
                {
                    Log.WebAPI.Debug("CarEWallet pPOI exception " + ex.Message);
                    return pPois.AsQueryable();
                }
            }
            else
            {
                Log.WebAPI.Debug("CarEWallet pPOI endpoint couldn't be called " + response.Content);
                return pPois.AsQueryable();
            }
        }

        /// <summary>
        /// Answers whether a station, given by its card acceptor ID, is one of the pPOIs near the
        /// user's vehicle. The user's card supplies the VIN; with no card or no VIN the answer is
        /// false and no outside call is made. The radius comes from the CeWRadius setting.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public bool CheckMatchingPPOI([FromBody] CarEWalletCardAcceptorIdModel CardAcceptorId)
        {
            _card = new CardClass(new MPPAEntities());
            _users = new UserClass(new MPPAEntities());
            var user = _users.GetUserLoggedIn();
            Utils.CheckMobileSessionValidity(_users, user);
            var card = _card.GetCardByUserId(user.Id);
            if (card != null)
            {
               if (card.VIN != null)
               {
                   int radius;
                   string strRadius = WebConfigurationManager.AppSettings["CeWRadius"];
                   // TryParse leaves radius at 0 when CeWRadius is missing or not an integer, and
                   // the request is still made with radius 0.
                   Int32.TryParse(strRadius, out radius);
                   var ppoIs = CarEWalletPPoI(card.VIN,radius);
                   foreach (var ppoI in ppoIs)
                   {
                       // A station matches when a pPOI's site_id equals the card acceptor ID
                       // exactly: "1234" matches "1234" but not " 1234". The first match ends the
                       // search.
                       if (ppoI.site_id == CardAcceptorId.CardAcceptorId)
                       {
                           return true;
                       }

                   }
               }
            }
            return false;
        }

        /// <summary>
        /// Same search as CheckMatchingPPOI, but it returns the first matching pPOI's ppoi_id and
        /// provider_id instead of true. No card, no VIN or no match gives null.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public CarEWalletShortModelStationDetail CheckMatchingPPOIOptimized([FromBody] CarEWalletCardAcceptorIdModel CardAcceptorId)
        {
            _card = new CardClass(new MPPAEntities());
            _users = new UserClass(new MPPAEntities());
            var user = _users.GetUserLoggedIn();
            Utils.CheckMobileSessionValidity(_users, user);
            var card = _card.GetCardByUserId(user.Id);
            if (card != null)
            {
                if (card.VIN != null)
                {
                    int radius;
                    string strRadius = WebConfigurationManager.AppSettings["CeWRadius"];
                    Int32.TryParse(strRadius, out radius);
                    var ppoIs = CarEWalletPPoI(card.VIN, radius);
                    foreach (var ppoI in ppoIs)
                    {
                        if (ppoI.site_id == CardAcceptorId.CardAcceptorId)
                        {
                            var cewShortStationDetail = new CarEWalletShortModelStationDetail
                            {
                                pPOIId = ppoI.ppoi_id,
                                providerId = ppoI.provider_id
                            };
                            Log.WebAPI.Debug("CarEWallet Matching pPOI " + cewShortStationDetail.pPOIId + cewShortStationDetail.providerId);

                            return cewShortStationDetail;
                        }

                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the public address of a mandator's exported stations JSON file, with the
        /// mandator found by the body's MobileApplicationId, or null when the file does not exist.
        /// This action has no authorization attribute, so it runs without a token or session check.
        /// </summary>
        [HttpPost]
        public string GetJsonUrl([FromBody] MobileApplicationIdModel MobileApp)
        {
            string url = null;
            _unitOfWork = new UnitOfWork(new MPPAEntities());
            var mandator = _unitOfWork.MandatorRepository.GetAll().Where(m => m.MobileApplicationId == MobileApp.MobileApplicationId).FirstOrDefault();
            var assetsPath = WebConfigurationManager.AppSettings["AssetsPath"];
            // The disk path is turned to forward slashes, as is the file path below, so that the
            // later Replace can match the folder prefix as plain text.
            var path = HttpContext.Current.Server.MapPath(assetsPath).Replace("//", "/").Replace("\\", "/");
            var assetsUrl = WebConfigurationManager.AppSettings["AssetsUrl"];
            var exportedStationsFolder = WebConfigurationManager.AppSettings["ExportedStations"];
            // The file is assets folder / ExportedStations / mandator name / ExportedStations +
            // ".json". With ExportedStations "Export" and mandator "Alpha", that ends in
            // "Export/Alpha/Export.json".
            string defaultProfileImagePath = Path.Combine(path, exportedStationsFolder, mandator.Name, exportedStationsFolder + ".json").Replace("//", "/").Replace("\\", "/");

            if (File.Exists(defaultProfileImagePath))
            {
                // Replacing the disk prefix with the AssetsUrl setting turns the path into an
                // address. The example above becomes the AssetsUrl value followed by
                // "/Export/Alpha/Export.json".
                url = defaultProfileImagePath.Replace(path, assetsUrl);
                return url.ToString();
            }
            return null;
        }


        /// <summary>
        /// Checks the mobile session and hands the ProductForGettingStationsModel to
        /// StationClass.GetStationsBasedOnProduct, returning the mixed station models it builds.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public IQueryable<MixedStationShortModel> GetStationsBasedOnProduct([FromBody] ProductForGettingStationsModel product)
        {
            _users = new UserClass(new MPPAEntities());
            var user = _users.GetUserLoggedIn();
            Utils.CheckMobileSessionValidity(_users, user);
            _station = new StationClass(new MPPAEntities());
            var stationsList = _station.GetStationsBasedOnProduct(product);
            return stationsList.AsQueryable();
        }
    }
}
