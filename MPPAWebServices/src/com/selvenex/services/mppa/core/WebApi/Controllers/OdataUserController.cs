/*
 * Exposes two OData GET endpoints that return user lists to a cookie-authenticated caller. Each
 * action builds a UserClass over the controller's MPPAEntities context, resolves the logged-in
 * user, checks the session, then requires a named permission before querying. Client query options
 * are applied to the AspNetUsers set, and UserClass turns the resulting query into the list
 * returned with a 200 response.
 */
using com.selvenex.services.mppa.businessLayer;
using System;
using System.Linq;
using System.Net;
using System.Web.Http;
using com.selvenex.services.mppa.core.WebApi.Controllers;
using com.selvenex.services.mppa.api.App_Start;
using com.selvenex.services.mppa.datamodel;
using System.Data.Entity;
using com.selvenex.services.mppa.businessLayer.Models;
using com.selvenex.services.mppa.businessLayer.Models.BusinessLogic;
using com.selvenex.services.mppa.api.Assets;
using com.selvenex.services.mppa.logger;
using log4net;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Query;
using Microsoft.AspNet.OData.Routing;


namespace com.selvenex.services.mppa.core.WebApi.Controllers
{
    public class OdataUserController : ODataController
    {
        /// <summary>
        /// One context per controller instance, used both by the UserClass built in each action and
        /// by the AspNetUsers queries.
        /// </summary>
        private MPPAEntities _db = new MPPAEntities();
        private UserClass _users;

        [HttpGet]
        [CookieAuthorize]
        [ODataRoute("ActiveUsers")]
        public IHttpActionResult GetAllUsers(ODataQueryOptions<AspNetUser> options)
        {
            _users = new UserClass(_db);
            var user = _users.GetUserLoggedIn();

            // Runs before user.Id and user.UserName are read below.
            Utils.CheckSessionValidity(_users, user);

            var userPermissions = _users.GetUserPermissions(user.Id.ToString());
            // A missing permission is logged and answered with 403 before any user data is
            // queried.
            if (!userPermissions.Contains("Users/View"))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("User/GetUsersByMandatorGuid");
                Log.WebAPI.Error("Invalid permissions for user: " + user.UserName + " - " + user.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            IQueryable Users;
            var userFunctions = _users.GetUserFunctions(user.MandatorGuid, false);
            // Callers whose mandator has the PSP function see every user; all others see only
            // users whose IsPSP is null or false.
            if (userFunctions.Contains("Payment Service Provider (PSP)"))
            {
                // The second argument lists options that ApplyTo ignores, so $select and $expand
                // are skipped while filtering, ordering and paging still apply, and the element
                // type stays AspNetUser.
                Users = options.ApplyTo(_db.AspNetUsers.AsQueryable(), AllowedQueryOptions.Select | AllowedQueryOptions.Expand);
            }
            else
            {
                Users = options.ApplyTo(_db.AspNetUsers.AsQueryable().Where(u => u.IsPSP == null || u.IsPSP == false), AllowedQueryOptions.Select | AllowedQueryOptions.Expand);
            }


            // This cast relies on $select and $expand being skipped; a projected query would make
            // it null.
            IQueryable<AspNetUser> response = Users as IQueryable<AspNetUser>;
            var list = _users.GetUsers(response);


            return Ok(list);
        }


        [HttpGet]
        [CookieAuthorize]
        [ODataRoute("CustomersWithoutCard")]
        public IHttpActionResult GetAllCustomersWithoutCard(ODataQueryOptions<AspNetUser> options)
        {
            _users = new UserClass(_db);
            var user = _users.GetUserLoggedIn();

            Utils.CheckSessionValidity(_users, user);

            var userPermissions = _users.GetUserPermissions(user.Id.ToString());
            if (!userPermissions.Contains("Cards/View"))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("User/GetUsersByMandatorGuid");
                Log.WebAPI.Error("Invalid permissions for user: " + user.UserName + " - " + user.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }
            
            // Unlike ActiveUsers, no IsPSP filter is applied here before the query reaches
            // GetCustomersWithoutCard.
            IQueryable Users = options.ApplyTo(_db.AspNetUsers.AsQueryable(), AllowedQueryOptions.Select | AllowedQueryOptions.Expand);

            IQueryable<AspNetUser> response = Users as IQueryable<AspNetUser>;
            var list = _users.GetCustomersWithoutCard(response);


            return Ok(list);
        }


    }
}
