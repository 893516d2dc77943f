using System;
using System.Collections.Generic;
using System.Web.Http;
using System.Net.Http;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Query;
using Microsoft.AspNet.OData.Routing;
using System.Linq;
using System.Net;
using com.selvenex.services.mppa.api.App_Start;
using com.selvenex.services.mppa.businessLayer.Models;
using com.selvenex.services.mppa.businessLayer.Models.BusinessLogic;
using com.selvenex.services.mppa.datamodel;
using com.selvenex.services.mppa.logger;

namespace com.selvenex.services.mppa.api.Controllers
{
    /// <summary>
    /// Serves the Pump entity set. It needs a valid session and Stations/View, the same permission
    /// as VeltatroPump.
    /// </summary>
    [ODataRoutePrefix("Pumps")]
    public class OdataPumpController : ODataController
    {
        private UserClass _users;
        private PumpClass _pumps;


        [CookieAuthorize]
        [ODataRoute]
        public IHttpActionResult GetPumps(ODataQueryOptions<Pump> options)
        {
            // One context serves both the user lookup and the pump query.
            var entities = new MPPAEntities();

            _pumps = new PumpClass(entities);
            _users = new UserClass(entities);
            UserModel userLogged = _users.GetUserLoggedIn();

            Assets.Utils.CheckSessionValidity(_users, userLogged);

            List<string> perms = _users.GetUserPermissions(userLogged.Id);
            if (!perms.Contains("Stations/View"))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Station/GetTerminal");
                Log.WebAPI.Error("Invalid permissions for user: " + userLogged.UserName + " - " + userLogged.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            // Client options are added onto the set here. Options that reshape rows, such as
            // $select, are left out, so the result stays IQueryable<Pump> for the cast below.
            var queryResults = options.ApplyTo(entities.Pumps.AsQueryable(),
                AllowedQueryOptions.Select | AllowedQueryOptions.Expand);

            var queryResultAsync = queryResults as IQueryable<Pump>;

            var pumpModel = _pumps.MapToPumpModel(queryResultAsync);

            return Ok(pumpModel);
        }
    }
}
