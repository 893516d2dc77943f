/*
 * Serves the OData "GroupCodeMapping" collection, only to callers who are both global
 * administrators and hold the "Group Code Mapping/View" permission. Each failed gate writes a
 * block of error log lines and ends the request with 403 Forbidden. The returned list comes from
 * GroupCodeMappingClass, and [EnableQuery] lets OData apply the request's query options to that
 * result before it is serialised.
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
    [ODataRoutePrefix("GroupCodeMapping")]
    public class OdataGroupCodeMappingController : ODataController
    {
        UserClass _users;
        GroupCodeMappingClass _groupCodeMapping;

        [CookieAuthorize]
        [ODataRoute]
        [EnableQuery]
        public IHttpActionResult GetGroupCode(ODataQueryOptions<GroupCodeMapping> options)
        {
            _users = new UserClass(new MPPAEntities());
            UserModel CurrentUser = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, CurrentUser);
            // Two gates, in order: global admin status first, then the named permission; a caller
            // must pass both.
            if (!CurrentUser.IsGlobalAdmin)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("GroupCodeMapping/Get");
                Log.WebAPI.Error("Invalid user with mandatorGuid " + CurrentUser.MandatorGuid + " (userName)" + CurrentUser.UserName + " - (Id)" + CurrentUser.Id);
                Log.WebAPI.Error("And this user is not a global administrator");
                // HttpResponseException with Forbidden becomes a 403 response without further
                // processing of the action.
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }
            List<string> CurrentUserPermissions = _users.GetUserPermissions(CurrentUser.Id);
            // List.Contains compares whole strings exactly, so the permission name must match
            // "Group Code Mapping/View" character for character.
            if (!CurrentUserPermissions.Contains("Group Code Mapping/View"))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("OdataCard/Post");
                Log.WebAPI.Error("Invalid permissions for user: " + CurrentUser.UserName + " - " + CurrentUser.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }
            _groupCodeMapping = new GroupCodeMappingClass(new MPPAEntities());

            MPPAEntities context = new MPPAEntities();
            var query = options.ApplyTo(context.GroupCodeMappings.AsQueryable());
            IQueryable<GroupCodeMapping> groupCodeMappings = query as IQueryable<GroupCodeMapping>;
            // This list is what the caller receives, and [EnableQuery] filters or pages it in
            // memory.
            var test = _groupCodeMapping.GetGroupCodeMapping();

            return Ok(test);
        }

    }

}
