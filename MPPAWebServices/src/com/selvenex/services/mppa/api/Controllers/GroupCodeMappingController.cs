/*
 * Exposes three POST actions that add, delete and edit group code mappings. Each action builds a
 * new GroupCodeMappingClass and UserClass, each over its own new MPPAEntities, and fetches the
 * logged-in user before running a session check. It then requires the global-admin flag and a
 * specific permission string, throwing a 403 response if either is missing. Add and edit also
 * validate the bound model and return 400 if it is invalid. If every check passes, the action
 * returns the business call's result in a 200 response.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Net;
using System.Net.Http;
using System.Web.Http;

using System.Web.Http.ModelBinding;

using com.selvenex.services.mppa.businessLayer.Models;
using com.selvenex.services.mppa.businessLayer.Models.BusinessLogic;
using com.selvenex.services.mppa.datamodel;
using com.selvenex.services.mppa.logger;

using com.selvenex.services.mppa.api.Assets;
using com.selvenex.services.mppa.api.App_Start;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using log4net;

namespace com.selvenex.services.mppa.api.Controllers
{
    public class GroupCodeMappingController : ApiController
    {
        private UserClass _users;
        /// <summary>
        /// Reassigned at the start of each action, so it holds the business object for the current
        /// request only.
        /// </summary>
        private GroupCodeMappingClass _groupCodeMapping;

        [HttpPost]
        [CookieAuthorize]
        public IHttpActionResult AddGroupCodeMapping([FromBody] GroupCodeMappingModel groupCode)
        {

            _groupCodeMapping = new GroupCodeMappingClass(new MPPAEntities());

            //Check if user has rights
            UserClass guard = new UserClass(new MPPAEntities());
            // The result is cast to UserModel, and the checks below read its IsGlobalAdmin,
            // MandatorGuid, UserName and Id.
            UserModel user = (UserModel)guard.GetUserLoggedIn();
            Utils.CheckSessionValidity(guard, user);

            // Two gates must both pass: first the global-admin flag, then the named permission.
            // Failing either throws HttpResponseException, which Web API turns into a 403
            // response, so nothing after it runs.
            if (!user.IsGlobalAdmin)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("GroupCodeMapping/Add");
                Log.WebAPI.Error("Invalid user with mandatorGuid " + user.MandatorGuid + " (userName)" + user.UserName + " - (Id)" + user.Id);
                Log.WebAPI.Error("And this user is not a global administrator");
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            List<String> sPermissions = guard.GetUserPermissions(user.Id);

            // List Contains uses default string equality, which is exact and case-sensitive, so
            // the stored permission must read exactly "Group Code Mapping/Add".
            if (sPermissions.Contains("Group Code Mapping/Add") == false)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("OdataCard/Post");
                Log.WebAPI.Error("Invalid permissions for user: " + user.UserName + " - " + user.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            // Validation runs only after authorization, so a caller without rights gets 403 rather
            // than 400 even when the body is malformed.
            if (!ModelState.IsValid)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("GroupCodeMapping/AddGroupCodeMapping");
                Log.WebAPI.Error("Invalid ModelState");
                // Every error message from every field is logged before the whole ModelState goes
                // back in the 400 response.
                foreach (ModelState modelState in ModelState.Values)
                {
                    foreach (ModelError error in modelState.Errors)
                    {
                        Log.WebAPI.Error(error.ErrorMessage);
                    }
                }
                return BadRequest(ModelState);
            }

            // Whatever AddNewGroupCode returns becomes the body of the 200 response.
            return Ok(_groupCodeMapping.AddNewGroupCode(groupCode));
        }

        [HttpPost]
        [CookieAuthorize]
        public IHttpActionResult DeleteGroupCodeMapping([FromBody] GroupCodeGuid groupCodeGuid)
        {

            _groupCodeMapping = new GroupCodeMappingClass(new MPPAEntities());

            //Check if user has rights
            UserClass guard = new UserClass(new MPPAEntities());
            UserModel user = (UserModel)guard.GetUserLoggedIn();
            Utils.CheckSessionValidity(guard, user);

            if (!user.IsGlobalAdmin)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("GroupCodeMapping/Add");
                Log.WebAPI.Error("Invalid user with mandatorGuid " + user.MandatorGuid + " (userName)" + user.UserName + " - (Id)" + user.Id);
                Log.WebAPI.Error("And this user is not a global administrator");
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            List<String> sPermissions = guard.GetUserPermissions(user.Id);

            // Deletion needs its own permission, so a user granted only Add cannot delete
            // mappings.
            if (sPermissions.Contains("Group Code Mapping/Delete") == false)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("OdataCard/Post");
                Log.WebAPI.Error("Invalid permissions for user: " + user.UserName + " - " + user.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            // No ModelState check is made here; only the Guid property of the bound body is passed
            // to DeleteGroupCode.
            return Ok(_groupCodeMapping.DeleteGroupCode(groupCodeGuid.Guid));
        }

        [HttpPost]
        [CookieAuthorize]
        public IHttpActionResult EditGroupCodeMapping([FromBody] GroupCodeMappingModel groupCode)
        {

            _groupCodeMapping = new GroupCodeMappingClass(new MPPAEntities());

            //Check if user has rights
            UserClass guard = new UserClass(new MPPAEntities());
            UserModel user = (UserModel)guard.GetUserLoggedIn();
            Utils.CheckSessionValidity(guard, user);

            if (!user.IsGlobalAdmin)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("GroupCodeMapping/Add");
                Log.WebAPI.Error("Invalid user with mandatorGuid " + user.MandatorGuid + " (userName)" + user.UserName + " - (Id)" + user.Id);
                Log.WebAPI.Error("And this user is not a global administrator");
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            List<String> sPermissions = guard.GetUserPermissions(user.Id);

            // The edit action checks for the permission named "Update", not "Edit", so the stored
            // string must use that word.
            if (sPermissions.Contains("Group Code Mapping/Update") == false)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("OdataCard/Post");
                Log.WebAPI.Error("Invalid permissions for user: " + user.UserName + " - " + user.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            // This is the same ordering as in add: authorization first, then model validation.
            if (!ModelState.IsValid)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("GroupCodeMapping/EditGroupCodeMapping");
                Log.WebAPI.Error("Invalid ModelState");
                foreach (ModelState modelState in ModelState.Values)
                {
                    foreach (ModelError error in modelState.Errors)
                    {
                        Log.WebAPI.Error(error.ErrorMessage);
                    }
                }
                return BadRequest(ModelState);
            }

            // The mapping from the body, with any changes, goes to EditGroupCode, and its return
            // value becomes the 200 response body.
            return Ok(_groupCodeMapping.EditGroupCode(groupCode));
        }
    }
}
