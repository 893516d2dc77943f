/*
 * Provides OData create, read, update and delete for the "Hosts" collection, limited to global
 * administrators. Every action follows the same sequence: for write actions, model state is
 * checked first; then HostClass and UserClass are built, the logged-in user is loaded, the session
 * is checked, and non-admins are refused with 403. The work is then handed to HostClass. Its
 * result, either host models or a ResponseObject, is returned inside a 200 OK.
 */
using com.selvenex.services.mppa.api.App_Start;
using com.selvenex.services.mppa.api.Assets;
using com.selvenex.services.mppa.businessLayer.Models;
using com.selvenex.services.mppa.businessLayer.Models.BusinessLogic;
using com.selvenex.services.mppa.datamodel;
using com.selvenex.services.mppa.logger;
using log4net;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Query;
using Microsoft.AspNet.OData.Routing;

namespace com.selvenex.services.mppa.api.Controllers
{
    [ODataRoutePrefix("Hosts")]
    public class OdataHostController : ODataController
    {
        /// <summary>
        /// Reassigned at the start of every action, so each request uses its own HostClass and
        /// context.
        /// </summary>
        HostClass _host;

        [CookieAuthorize]
        [ODataRoute("({key})")]
        [EnableQuery]
        public IHttpActionResult GetHost([FromODataUri] Guid key)
        {
            // Host and user lookups get separate MPPAEntities instances here, so they do not share
            // a change tracker.
            _host = new HostClass(new MPPAEntities());
            UserClass _users = new UserClass(new MPPAEntities());
            UserModel currentUser = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, currentUser);
            List<string> currentUserPermissions = _users.GetUserPermissions(currentUser.Id);
            // Only global administrators may read a single host; others are logged by user name
            // and receive 403.
            if (!currentUser.IsGlobalAdmin)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error(string.Format("This user ({0}) is not a global admin", currentUser.UserName));
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }
            // The key comes from the URL segment, for example Hosts(<guid>), bound through
            // [FromODataUri].
            HostModel getHost = _host.GetHost(key);

            return Ok(getHost);
        }


        [CookieAuthorize]
        [ODataRoute]
        [EnableQuery]
        public IHttpActionResult GetHosts()
        {
            // One context is shared here so the Hosts queryable handed to GetAllHosts comes from
            // the same context that HostClass was built with.
            MPPAEntities context = new MPPAEntities();
            _host = new HostClass(context);
            UserClass _users = new UserClass(context);
            UserModel currentUser = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, currentUser);
            List<string> currentUserPermissions = _users.GetUserPermissions(currentUser.Id);
            if (!currentUser.IsGlobalAdmin)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error(string.Format("This user ({0}) is not a global admin", currentUser.UserName));
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }
            var query = context.Hosts.AsQueryable();
            IQueryable<Host> hostObject = query as IQueryable<Host>;

            // GetAllHosts turns the Host query into HostModel objects; [EnableQuery] then applies
            // any OData options to this in-memory list.
            List<HostModel> allHosts = _host.GetAllHosts(hostObject);


            return Ok(allHosts);
        }

        [CookieAuthorize]
        [ODataRoute]
        public IHttpActionResult AddHost([FromBody] HostModel newHost)
        {
            // Model validation runs before the user checks, so a non-admin sending an invalid body
            // receives 400 with the model errors rather than 403.
            if (!ModelState.IsValid)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("OdataHost/AddHost");
                Log.WebAPI.Error("Invalid ModelState");
                // Every error message of every field is logged, one line each, before the 400 is
                // returned.
                foreach (var item in ModelState.Values)
                {
                    foreach (var error in item.Errors)
                    {
                        Log.WebAPI.Error(error.ErrorMessage);
                    }
                }
                return BadRequest(ModelState);
            }

            _host = new HostClass(new MPPAEntities());
            UserClass _users = new UserClass(new MPPAEntities());
            UserModel currentUser = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, currentUser);
            List<string> currentUserPermissions = _users.GetUserPermissions(currentUser.Id);
            if (!currentUser.IsGlobalAdmin)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error(string.Format("This user ({0}) is not a global admin", currentUser.UserName));
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }
            ResponseObject addHostResponse = new ResponseObject();

            // Success or failure of the add is carried inside the ResponseObject, not in the HTTP
            // status.
            addHostResponse = _host.AddHost(newHost);

            // Ok always sends 200, so clients must inspect the ResponseObject to learn whether the
            // host was added.
            return Ok(addHostResponse);
        }

        [CookieAuthorize]
        [ODataRoute("({hostGuid})")]
        [EnableQuery]
        public IHttpActionResult Delete([FromODataUri] Guid hostGuid)
        {
            // The host to delete is identified only by the GUID in the route, for example
            // Hosts(<guid>).
            _host = new HostClass(new MPPAEntities());
            UserClass _users = new UserClass(new MPPAEntities());
            UserModel currentUser = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, currentUser);
            List<string> currentUserPermissions = _users.GetUserPermissions(currentUser.Id);
            if (!currentUser.IsGlobalAdmin)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error(string.Format("This user ({0}) is not a global admin", currentUser.UserName));
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }
            // The outcome of the deletion is reported through the ResponseObject, again with HTTP
            // 200.
            ResponseObject deleteResult = _host.DeleteHost(hostGuid);

            return Ok(deleteResult);
        }

        [CookieAuthorize]
        [ODataRoute("({hostGuid})")]
        [EnableQuery]
        public IHttpActionResult Put([FromODataUri] Guid hostGuid, [FromBody] HostModel host)
        {
            // Same validation and logging as AddHost, labelled EditHost so log entries can be told
            // apart.
            if (!ModelState.IsValid)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("OdataHost/EditHost");
                Log.WebAPI.Error("Invalid ModelState");
                foreach (var item in ModelState.Values)
                {
                    foreach (var error in item.Errors)
                    {
                        Log.WebAPI.Error(error.ErrorMessage);
                    }
                }
                return BadRequest(ModelState);
            }

            _host = new HostClass(new MPPAEntities());
            UserClass _users = new UserClass(new MPPAEntities());
            UserModel currentUser = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, currentUser);
            List<string> currentUserPermissions = _users.GetUserPermissions(currentUser.Id);
            if (!currentUser.IsGlobalAdmin)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error(string.Format("This user ({0}) is not a global admin", currentUser.UserName));
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }
            // The GUID from the route picks the host to change and the body supplies the new
            // values; the two are passed to EditHost separately.
            ResponseObject edithostResponse = _host.EditHost(hostGuid, host);

            return Ok(edithostResponse);
        }
    }
}
