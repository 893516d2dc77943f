/*
 * Exposes OData endpoints under RegisterCustomers: an unauthenticated POST that registers a
 * customer, and two cookie-authorized GETs that read pending customers. Each action builds a fresh
 * MPPAEntities context and UserClass and stores the UserClass in the shared _user field. The two
 * reads run the same steps in order: resolve the logged-in user, check the session, load that
 * user's permissions, then log and answer 403 when one required permission is missing. Only after
 * that does the read query the data.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Query;
using Microsoft.AspNet.OData.Routing;
using com.selvenex.services.mppa.businessLayer.Models;
using com.selvenex.services.mppa.businessLayer.Models.BusinessLogic;
using com.selvenex.services.mppa.api.App_Start;
using com.selvenex.services.mppa.datamodel;
using System.Web;
using com.selvenex.services.mppa.api.Assets;
using com.selvenex.services.mppa.api.Models;
using com.selvenex.services.mppa.logger;
using log4net.Core;
using com.selvenex.services.mppa.businessLayer.Models.MPPAServer;
using System.ServiceModel;

namespace com.selvenex.services.mppa.api.Controllers
{
    [ODataRoutePrefix("RegisterCustomers")]
    public class OdataRegisterCustomerController : ODataController
    {
        /// <summary>
        /// Replaced at the start of every action, so it holds only the UserClass built for the
        /// current request.
        /// </summary>
        private UserClass _user;


        [HttpPost]
        [ODataRoute]
        public ResponseObject PostRegisterCustomer([FromBody] RegisterCustomerPasswordModel customer)
        {
            // This action has no CookieAuthorize, so registration runs without a logged-in user or
            // permission check.
            _user = new UserClass(new MPPAEntities());
            return _user.RegisterCustomer(customer);
        }


        [HttpGet]
        [ODataRoute]
        [CookieAuthorize]
        public IHttpActionResult GetPendingCustomers(ODataQueryOptions<AspNetUser> options)
        {
            // Kept in a local because the same context feeds both UserClass and the query built
            // below.
            MPPAEntities context = new MPPAEntities();
            _user = new UserClass(context);

            var userIn = _user.GetUserLoggedIn();
            Utils.CheckSessionValidity(_user, userIn);
            List<string> permissions = _user.GetUserPermissions(userIn.Id);
            // Listing pending customers requires exactly the "TaskList/View" permission string.
            if (permissions.Contains("TaskList/View") == false)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("OdataRegisterCustomer/GetPendingCustomers");
                Log.WebAPI.Error($"Invalid permissions for user: {userIn.UserName} - {userIn.Id}");
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }
            // The second argument lists options to ignore, so $select and $expand are skipped
            // while options such as $filter or $top are applied.
            var data = options.ApplyTo(context.AspNetUsers.AsQueryable(), AllowedQueryOptions.Select | AllowedQueryOptions.Expand);
            // Because $select and $expand are skipped, the element type stays AspNetUser and this
            // cast succeeds.
            var result = data as IQueryable<AspNetUser>;
            var users = _user.GetPendingCustomers(result);
            return Ok(users);
        }

        [ODataRoute("({userGuid})")]
        [CookieAuthorize]
        public IHttpActionResult GetUser([FromODataUri]string userGuid)
        {
            MPPAEntities context = new MPPAEntities();
            _user = new UserClass(context);
            var userIn = _user.GetUserLoggedIn();
            Utils.CheckSessionValidity(_user, userIn);
            List<string> permissions = _user.GetUserPermissions(userIn.Id);

            // Reading a single pending customer requires "Users/Add", not the "TaskList/View"
            // permission used for the list.
            if (permissions.Contains("Users/Add") == false)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("OdataRegisterCustomer/GetUserInfo");
                Log.WebAPI.Error($"Invalid permissions for user: {userIn.UserName} - {userIn.Id}");
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }
            // userGuid comes from the key segment of the URL, RegisterCustomers(key), and is
            // passed to the lookup unchanged.
            var user = _user.GetPendingCustomer(userGuid);
            return Ok(user);
        }
        
    }
}
