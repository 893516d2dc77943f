/*
 * Serves GET UniquePrices(key). It loads the logged-in user, checks the session, then requires the
 * exact Prices/View permission string before returning whatever UniquePriceClass.GetUniquePrices
 * gives for the key. A missing permission is logged with the user name and id and ends in 403.
 */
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
    /// Prices for one key. It needs a valid session and Prices/View.
    /// </summary>
    [ODataRoutePrefix("UniquePrices")]
    public class OdataUniquePriceController : ODataController
    {
        /// <summary>
        /// Replaced at the start of every call, so it carries no value from an earlier call.
        /// </summary>
        private UniquePriceClass _uniquePrice;

        [CookieAuthorize]
        [ODataRoute("({key})")]
        public IHttpActionResult GetUniquePrices([FromODataUri] Guid key)
        {
            _uniquePrice = new UniquePriceClass(new MPPAEntities());

            // The user lookup gets its own context, separate from the one behind _uniquePrice.
            UserClass userClass = new UserClass(new MPPAEntities());
            UserModel userLogged = userClass.GetUserLoggedIn();

            // Runs before the permission lookup, which reads userLogged.Id.
            Assets.Utils.CheckSessionValidity(userClass, userLogged);

            List<string> perms = userClass.GetUserPermissions(userLogged.Id);
            // List.Contains is exact and case-sensitive, so "prices/view" would be refused.
            if (!perms.Contains("Prices/View"))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("UniquePrices/View");
                Log.WebAPI.Error("Invalid permissions for user: " + userLogged.UserName + " - " + userLogged.Id);
                // Throwing here stops the request before any price lookup runs.
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            // No further filtering happens here. Access depends only on Prices/View.
            var result = _uniquePrice.GetUniquePrices(key);
            return Ok(result);
        }
    }
}
