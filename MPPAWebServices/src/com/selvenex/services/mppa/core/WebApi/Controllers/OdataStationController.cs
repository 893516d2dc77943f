/*
 * Serves stations through the OData route: a queryable station list, a single station by key, and
 * creation and update through the StationsConfiguration set. Each action loads the logged-in user
 * through UserClass, validates the session with Utils.CheckSessionValidity and requires a
 * "Stations/View", "Stations/Add" or "Stations/Update" permission, answering 403 when it is
 * absent. GetStation, Post and Put also refuse users of another mandator unless IsGlobalAdmin is
 * set. Every action builds its own MPPAEntities contexts; the fields only pass objects along
 * within one call.
 */
using com.selvenex.services.mppa.api.App_Start;
using com.selvenex.services.mppa.api.Assets;
using com.selvenex.services.mppa.businessLayer.Models;
using com.selvenex.services.mppa.businessLayer.Models.BusinessLogic;
using com.selvenex.services.mppa.datamodel;
using com.selvenex.services.mppa.datamodel.UnitOfWork;
using com.selvenex.services.mppa.logger;
using System;
using System.Linq;
using System.Net;
using System.Web.Http;
using System.Web.Http.ModelBinding;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Query;
using Microsoft.AspNet.OData.Routing;

namespace com.selvenex.services.mppa.core.WebApi.Controllers
{
    public class OdataStationController : ODataController
    {
        /// <summary>
        /// Assigned inside each action before use; Web API creates a new controller for each
        /// request, so no value carries over between requests.
        /// </summary>
        private StationClass _station;
        private UserClass _users;
        private UnitOfWork _unitOfWork;

        /// <summary>
        /// Runs the client's OData query against the Stations table of a fresh context after the
        /// session and Stations/View checks, then returns the rows as mixed station models.
        /// </summary>
        [CookieAuthorize]
        [ODataRoute("Stations")]
        public IHttpActionResult GetAllStations(ODataQueryOptions<Station> options)
        {
            var user = new UserClass(new MPPAEntities());
            var userLoggedIn = user.GetUserLoggedIn();
            Utils.CheckSessionValidity(user, userLoggedIn);
            var permissions = user.GetUserPermissions(userLoggedIn.Id);

            if (!permissions.Contains("Stations/View"))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Station/GetAllStations");
                Log.WebAPI.Error("Invalid permissions for user: " + userLoggedIn.UserName + "- " + userLoggedIn.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            _station = new StationClass(new MPPAEntities());

            var context = new MPPAEntities();
            _unitOfWork = new UnitOfWork(context);
            // The second argument of ApplyTo names options to skip, so $select and $expand are not
            // applied while $filter, $orderby, $skip and $top are. Skipping the projections keeps
            // the element type Station, which the cast on the next line depends on.
            var query = options.ApplyTo(context.Stations.AsQueryable(), AllowedQueryOptions.Select | AllowedQueryOptions.Expand);
            // With `as`, a query whose element type is not Station would become null; the options
            // skipped above prevent that.
            var stationQuery = query as IQueryable<Station>;
            // The response carries the mapped models, not Station entities, so OData's own entity
            // serialization does not shape it.
            var result = _station.MappedStationsToMixed(stationQuery);

            return Ok(result);
        }

        /// <summary>
        /// Finds the user by the authenticated identity name on a fresh context and returns that
        /// user's MandatorGuid.
        /// </summary>
        private Guid GetMandatorGuid()
        {
            _users = new UserClass(new MPPAEntities());
            var username = User.Identity.Name;
            var user = _users.GetUserInfoByUsername(username);
            return user.MandatorGuid;
        }

        /// <summary>
        /// Finds one station by the key from the Stations({key}) segment, which is the
        /// CardAcceptorID because of how the EDM model keys Stations.
        /// </summary>
        [CookieAuthorize]
        [ODataRoute("Stations({key})")]
        public IHttpActionResult GetStation([FromODataUri] string key)
        {
            // A single context serves both the station lookup and the user lookups in this action.
            var entities = new MPPAEntities();
            _station = new StationClass(entities);
            _users = new UserClass(entities);
            var userLoggedIn = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, userLoggedIn);
            var permissions = _users.GetUserPermissions(userLoggedIn.Id);

            if (!permissions.Contains("Stations/View"))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Station/GetStation");
                Log.WebAPI.Error("Invalid permissions for user: " + userLoggedIn.UserName + "- " + userLoggedIn.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            var station = _station.GetStationByKey(key);
            // A non-global-admin gets 403 when the station's mandator differs from their own. A
            // station whose Guid equals Guid.Empty skips this comparison and is returned to any
            // user who holds Stations/View.
            if (!userLoggedIn.IsGlobalAdmin && station.Guid != Guid.Empty && station.MandatorGuid != userLoggedIn.MandatorGuid)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Station/GetStation");
                Log.WebAPI.Error("Invalid user with mandatorGuid " + userLoggedIn.MandatorGuid + " (userName)" + userLoggedIn.UserName + " - (Id)" + userLoggedIn.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }
            return Ok(station);
        }

        [CookieAuthorize]
        [ODataRoute("StationsConfiguration")]
        public IHttpActionResult Post(
            [FromBody] StationModel newStation)
        {
            // An invalid body is answered with 400 before any user or database lookup, and each
            // validation message is logged on its own line.
            if (!ModelState.IsValid)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Station/AddNewStation");
                Log.WebAPI.Error("Invalid ModelState");
                foreach (var item in ModelState.Values)
                    foreach (var item2 in item.Errors)
                        Log.WebAPI.Error(item2.ErrorMessage);

                return BadRequest(ModelState);
            }

            _station = new StationClass(new MPPAEntities());
            var user = new UserClass(new MPPAEntities());
            var userLoggedIn = user.GetUserLoggedIn();
            Utils.CheckSessionValidity(user, userLoggedIn);
            // The mandator compared is the one in the posted model, so a non-global-admin can only
            // create stations for their own mandator. A mismatch gets 403 before the permission
            // list is even read.
            if (!userLoggedIn.IsGlobalAdmin)
            {
                if (userLoggedIn.MandatorGuid != newStation.MandatorGuid)
                {
                    Log.WebAPI.Error("-----------------------------------------------");
                    Log.WebAPI.Error("Station/AddNewStation");
                    Log.WebAPI.Error("Invalid user with mandatorGuid " + userLoggedIn.MandatorGuid + " (userName)" + userLoggedIn.UserName + " - (Id)" + userLoggedIn.Id);
                    Log.WebAPI.Error("Station belongs to (GUID)" + newStation.MandatorGuid + " - mandator");
                    Log.WebAPI.Error("And this user is not a global administrator");
                    throw new HttpResponseException(HttpStatusCode.Forbidden);
                }
            }

            var permissions = user.GetUserPermissions(userLoggedIn.Id);

            if (!permissions.Contains("Stations/Add"))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Station/AddNewStation");
                Log.WebAPI.Error("Invalid permissions for user: " + userLoggedIn.UserName + "- " + userLoggedIn.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            // The result of AddNewStation is returned with status 200 whatever it reports; success
            // or failure travels inside that object.
            var response = _station.AddNewStation(newStation);

            return Ok(response);
        }

        [CookieAuthorize]
        [ODataRoute("StationsConfiguration")]
        public IHttpActionResult Put(
            [FromBody] StationModel station)
        {
            if (!ModelState.IsValid)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Station/EditStation");
                Log.WebAPI.Error("Invalid ModelState");
                foreach (var item in ModelState.Values)
                    foreach (var item2 in item.Errors)
                        Log.WebAPI.Error(item2.ErrorMessage);

                return BadRequest(ModelState);
            }

            _station = new StationClass(new MPPAEntities());
            var user = new UserClass(new MPPAEntities());
            var userLoggedIn = user.GetUserLoggedIn();
            Utils.CheckSessionValidity(user, userLoggedIn);
            if (!userLoggedIn.IsGlobalAdmin)
            {
                // For an update the mandator compared is the one in the posted model. The stored
                // station's mandator is not read in this action.
                if (userLoggedIn.MandatorGuid != station.MandatorGuid)
                {
                    Log.WebAPI.Error("-----------------------------------------------");
                    Log.WebAPI.Error("Station/EditStation");
                    Log.WebAPI.Error("Invalid user with mandatorGuid " + userLoggedIn.MandatorGuid + " (userName)" + userLoggedIn.UserName + " - (Id)" + userLoggedIn.Id);
                    Log.WebAPI.Error("Station belongs to (GUID)" + station.MandatorGuid + " - mandator");
                    Log.WebAPI.Error("And this user is not a global administrator");
                    throw new HttpResponseException(HttpStatusCode.Forbidden);
                }
            }

            var permissions = user.GetUserPermissions(userLoggedIn.Id);

            if (!permissions.Contains("Stations/Update"))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Station/EditStation");
                Log.WebAPI.Error("Invalid permissions for user: " + userLoggedIn.UserName + "- " + userLoggedIn.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            // Like the create path, this returns 200 with whatever EditStation reports.
            var response = _station.EditStation(station);

            return Ok(response);
        }
    }
}
