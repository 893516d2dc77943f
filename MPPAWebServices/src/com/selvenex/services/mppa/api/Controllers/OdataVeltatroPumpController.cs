/*
 * Returns VeltatroPump records after checking the session and the Stations/View permission, which
 * comes before any query is built. One entity context feeds the query, VeltatroPumpClass and
 * UnitOfWork, while UserClass uses its own. The client's query options narrow the set before
 * VeltatroPumpClass converts it.
 */
using System;
using System.Collections.Generic;
using com.selvenex.services.mppa.api.App_Start;
using com.selvenex.services.mppa.businessLayer.Models;
using com.selvenex.services.mppa.businessLayer.Models.BusinessLogic;
using com.selvenex.services.mppa.datamodel;
using com.selvenex.services.mppa.datamodel.UnitOfWork;
using com.selvenex.services.mppa.logger;
using System.Linq;
using System.Net;
using System.Web.Http;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Query;
using Microsoft.AspNet.OData.Routing;
using com.selvenex.services.mppa.api.Assets;

namespace com.selvenex.services.mppa.api.Controllers
{
    /// <summary>
    /// Serves the VeltatroPump entity set. Reads need a valid session and the Stations/View permission.
    /// </summary>
    [ODataRoutePrefix("VeltatroPump")]
    public class OdataVeltatroPumpController : ODataController
    {
        /// <summary>
        /// Both fields are set inside the action on each request rather than in a constructor.
        /// </summary>
        private VeltatroPumpClass _veltatroPump;
        private UnitOfWork _unitOfWork;


        [CookieAuthorize]
        [ODataRoute]
        public IHttpActionResult GetVeltatroPumps(ODataQueryOptions<VeltatroPump> options)
        {
            // This context backs the query and both business objects created below; UserClass gets
            // a separate one.
            var entities = new MPPAEntities();
            UserClass userClass = new UserClass(new MPPAEntities());
            UserModel userLogged = userClass.GetUserLoggedIn();

            Utils.CheckSessionValidity(userClass, userLogged);

            List<string> perms = userClass.GetUserPermissions(userLogged.Id);
            // A missing Stations/View entry logs the user and throws a 403 before any pump query
            // is built.
            if (!perms.Contains("Stations/View"))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Station/GetAllVeltatroPumps");
                Log.WebAPI.Error("Invalid permissions for user: " + userLogged.UserName + "- " + userLogged.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            _veltatroPump = new VeltatroPumpClass(entities);
            _unitOfWork = new UnitOfWork(entities);

            // The second argument lists options to ignore, so the client's $filter, $orderby, $top
            // and $skip still apply.
            var queryResults = options.ApplyTo(entities.VeltatroPumps.AsQueryable(),
                AllowedQueryOptions.Select | AllowedQueryOptions.Expand);

            // Options that reshape rows, such as $select, are left out above, so the result
            // stays IQueryable<VeltatroPump> for this cast.
            var queryResultAsync = queryResults as IQueryable<VeltatroPump>;

            // VeltatroPumpClass receives the filtered query, and its result is returned with 200.
            var veltatroPumps = _veltatroPump.GetVeltatroPumps(queryResultAsync);
            return Ok(veltatroPumps);
        }
    }
}
