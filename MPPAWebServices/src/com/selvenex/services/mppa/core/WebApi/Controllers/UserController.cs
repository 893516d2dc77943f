/*
 * Serves the Web API endpoints for user accounts, roles, role permissions, passwords, registration
 * and a few mandator lookups. Each one hands the real work to UserClass, AspNetRoleClass or
 * MandatorClass over a new MPPAEntities context. Most protected actions combine the same checks:
 * load the caller with GetUserLoggedIn, validate the session, require the caller's MandatorGuid to
 * match the target's unless the caller is a global administrator, and require a permission string
 * from GetUserPermissions before the business call. Actions that add, edit or delete a user by
 * role also require the target role to be among those GetRoles returns for the caller. A refused
 * check is logged through Log.WebAPI and raised as an HttpResponseException, while the contact and
 * registration actions have no CookieAuthorize attribute and report results inside a
 * ResponseObject.
 */
using com.selvenex.services.mppa.api.App_Start;
using com.selvenex.services.mppa.businessLayer.Models;
using com.selvenex.services.mppa.businessLayer.Models.BusinessLogic;
using com.selvenex.services.mppa.datamodel;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.EntityFramework;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using com.selvenex.services.mppa.logger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Http;
using System.Web.Security;
using com.selvenex.services.mppa.api.Assets;

namespace com.selvenex.services.mppa.core.WebApi.Controllers
{
    /// <summary>
    /// Web API creates a controller instance for each request, and each action assigns the fields
    /// it uses before reading them, so no state carries over from one action to the next.
    /// </summary>
    public class UserController : ApiController
    {
        /// <summary>
        /// _users, _mandators and _roles are overwritten at the start of each action that uses
        /// them. Within one action, the guards and the final business call share that action's
        /// instance.
        /// </summary>
        UserClass _users;
        MandatorClass _mandators;
        AspNetRoleClass _roles;
        #region GET METHODS

        /// <summary>
        /// Returns the profile for userId only when the caller holds Users/View and, unless a
        /// global administrator, shares that user's mandator. The permission check runs before the
        /// lookup, so a caller without Users/View gets 403 even for an id that does not exist.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public UserModel GetUserInfo([FromBody] string userId)
        {
            _users = new UserClass(new MPPAEntities());

            UserModel userLoggedIn = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, userLoggedIn);

            // Permission strings take the form Area/Action, and List.Contains compares them
            // exactly and case-sensitively, so "users/view" would not satisfy this check.
            List<string> permissions = _users.GetUserPermissions(userLoggedIn.Id);
            if (!(permissions.Contains("Users/View")))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("User/GetUserInfo");
                Log.WebAPI.Error("Invalid permissions for user: " + userLoggedIn.UserName + " - " + userLoggedIn.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            UserModel userInfo = _users.GetUserInfo(userId);
            // An unknown id gives a null userInfo. This skips the mandator comparison, and null is
            // returned rather than refused.
            if (!userLoggedIn.IsGlobalAdmin && userInfo != null && userInfo.MandatorGuid != userLoggedIn.MandatorGuid)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("User/GetUserInfo");
                Log.WebAPI.Error("Invalid mandatorGuid " + userInfo.MandatorGuid + " for user: (userName)" + userLoggedIn.UserName + " - (Id)" + userLoggedIn.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }
            return userInfo;
        }

        /// <summary>
        /// Unlike GetUserInfo, this action asks no permission when callers look up their own user
        /// name. The checks apply only when the user found is someone other than the caller.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public UserModel GetUserInfoByUsername([FromBody] string userName)
        {
            _users = new UserClass(new MPPAEntities());

            UserModel userLoggedIn = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, userLoggedIn);

            UserModel userInfo = _users.GetUserInfoByUsername(userName);
            if (userInfo != null && userInfo.Id != userLoggedIn.Id)
            {
                List<string> permissions = _users.GetUserPermissions(userLoggedIn.Id);
                // One combined condition: a missing Users/View, or a different mandator for a
                // non-admin, gives the same 403 and the same log text. Example: a caller in
                // mandator A with Users/View who asks for a user in B is refused, while the same
                // caller asking for a user in A passes.
                if (!(permissions.Contains("Users/View")) || (!userLoggedIn.IsGlobalAdmin && userInfo.MandatorGuid != userLoggedIn.MandatorGuid))
                {
                    Log.WebAPI.Error("-----------------------------------------------");
                    Log.WebAPI.Error("User/GetUserInfoByUsername");
                    Log.WebAPI.Error("Invalid permissions for user: " + userLoggedIn.UserName + " - " + userLoggedIn.Id);
                    throw new HttpResponseException(HttpStatusCode.Forbidden);
                }
            }
            return userInfo;
        }

        /// <summary>
        /// The body's MandatorGuid must equal the caller's unless the caller is a global admin.
        /// This runs before the Users/View test, so a request for a foreign mandator is refused on
        /// mandator grounds even when the permission is also missing.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public List<UserModel> GetUsersByMandatorGuid([FromBody] UserMandatorModel userMandator)
        {
            _users = new UserClass(new MPPAEntities());

            UserModel userLoggedIn = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, userLoggedIn);

            if (!userLoggedIn.IsGlobalAdmin)
            {
                if (userLoggedIn.MandatorGuid != userMandator.MandatorGuid)
                {
                    Log.WebAPI.Error("-----------------------------------------------");
                    Log.WebAPI.Error("User/GetUsersByMandatorGuid");
                    Log.WebAPI.Error("Invalid mandatorGuid " + userMandator.MandatorGuid + " for user: (userName)" + userLoggedIn.UserName + " - (Id)" + userLoggedIn.Id);
                    Log.WebAPI.Error("This user belongs to (GUID)" + userLoggedIn.MandatorGuid + " - (Name)" + userLoggedIn.MandatorName + " mandator");
                    Log.WebAPI.Error("And is not a global administrator");
                    throw new HttpResponseException(HttpStatusCode.Forbidden);
                }
            }

            List<string> permissions = _users.GetUserPermissions(userLoggedIn.Id);
            if (!(permissions.Contains("Users/View")))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("User/GetUsersByMandatorGuid");
                Log.WebAPI.Error("Invalid permissions for user: " + userLoggedIn.UserName + " - " + userLoggedIn.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            return _users.GetUsersByMandatorGuid(userMandator);
        }

        /// <summary>
        /// Same guard order as GetUsersByMandatorGuid, but the required permission is Cards/View
        /// rather than Users/View, and the list comes from GetUsersByMandatorGuidWithoutCard.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public List<UserModel> GetUsersByMandatorGuidWithoutCard([FromBody] UserMandatorModel userMandator)
        {
            _users = new UserClass(new MPPAEntities());

            UserModel userLoggedIn = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, userLoggedIn);

            if (!userLoggedIn.IsGlobalAdmin)
            {
                if (userLoggedIn.MandatorGuid != userMandator.MandatorGuid)
                {
                    Log.WebAPI.Error("-----------------------------------------------");
                    Log.WebAPI.Error("User/GetUsersByMandatorGuidWithoutCard");
                    Log.WebAPI.Error("Invalid mandatorGuid " + userMandator.MandatorGuid + " for user: (userName)" + userLoggedIn.UserName + " - (Id)" + userLoggedIn.Id);
                    Log.WebAPI.Error("This user belongs to (GUID)" + userLoggedIn.MandatorGuid + " - (Name)" + userLoggedIn.MandatorName + " mandator");
                    Log.WebAPI.Error("And is not a global administrator");
                    throw new HttpResponseException(HttpStatusCode.Forbidden);
                }
            }

            List<string> permissions = _users.GetUserPermissions(userLoggedIn.Id);
            if (!(permissions.Contains("Cards/View")))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("USer/GetUsersByMandatorGuidWithoutCard");
                Log.WebAPI.Error("Invalid permissions for user: " + userLoggedIn.UserName + " - " + userLoggedIn.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            return _users.GetUsersByMandatorGuidWithoutCard(userMandator);
        }

        /// <summary>
        /// Passes the caller-supplied guid straight to UserClass. Apart from the CookieAuthorize
        /// attribute, no session, mandator or permission check runs in this action.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public List<string> GetUserPermissions([FromBody] string userGuid)
        {
            _users = new UserClass(new MPPAEntities());

            return _users.GetUserPermissions(userGuid);
        }

        /// <summary>
        /// Web API reads at most one parameter from the body, so mandatorGuid comes from the body
        /// and isMobile, a simple type, binds from the query string. No session or permission check
        /// runs here.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public List<string> GetUserFunctions([FromBody] Guid mandatorGuid, Boolean isMobile)
        {
            _users = new UserClass(new MPPAEntities());

            return _users.GetUserFunctions(mandatorGuid, isMobile);
        }

        /// <summary>
        /// Requires Users/View, then returns every user only to a global administrator. Any other
        /// caller who holds the permission receives null instead of an error status.
        /// </summary>
        [HttpGet]
        [CookieAuthorize]
        public List<UserModel> GetAllUsers()
        {
            _users = new UserClass(new MPPAEntities());

            UserModel userLoggedIn = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, userLoggedIn);

            List<string> permissions = _users.GetUserPermissions(userLoggedIn.Id);
            if (!(permissions.Contains("Users/View")))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("User/GetAllUsers");
                Log.WebAPI.Error("Invalid permissions for user: " + userLoggedIn.UserName + " - " + userLoggedIn.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            if (userLoggedIn.IsGlobalAdmin)
                return _users.GetAllUsers();
            else
                return null;
        }

        /// <summary>
        /// Checks for global administrator before CheckSessionValidity, the reverse of most actions
        /// here. A non-admin is refused with 403 before session validation runs, and an admin still
        /// needs Cards/View.
        /// </summary>
        [HttpGet]
        [CookieAuthorize]
        public List<UserModel> GetAllUsersWithoutCard()
        {
            _users = new UserClass(new MPPAEntities());

            UserModel userLoggedIn = _users.GetUserLoggedIn();

            // GetUserLoggedIn's result is used here before any session check, so this test depends
            // on it returning a user.
            if (!userLoggedIn.IsGlobalAdmin)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("User/GetAllUsersWithoutCard");
                Log.WebAPI.Error("User is not global admin: " + userLoggedIn.UserName + " - " + userLoggedIn.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            Utils.CheckSessionValidity(_users, userLoggedIn);

            List<string> permissions = _users.GetUserPermissions(userLoggedIn.Id);
            if (!(permissions.Contains("Cards/View")))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("User/GetAllUsersWithoutCard");
                Log.WebAPI.Error("Invalid permissions for user: " + userLoggedIn.UserName + " - " + userLoggedIn.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            return _users.GetAllUsersWithoutCard();
        }

        #endregion

        #region POST METHODS

        /// <summary>
        /// Updates an existing user's details. The checks run in this order: model validation, role
        /// restriction (only when the user already exists), session validity, mandator match, then
        /// Users/Update. Only the last refusal answers 401; the others answer 403.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public IHttpActionResult EditUserDetails([FromBody] UserModel userModel)
        {
            // Every model error is logged one line at a time before the 400 reply, so the log
            // shows exactly which fields failed. The other actions that validate ModelState log it
            // the same way.
            if (!ModelState.IsValid)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("User/EditUserDetails");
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

            _users = new UserClass(new MPPAEntities());

            UserModel userLoggedIn = _users.GetUserLoggedIn();

            _roles = new AspNetRoleClass(new MPPAEntities());

            // Loads the stored user so the later checks can compare against its current mandator,
            // not only the mandator the body claims.
            UserModel finalUser = _users.GetUserInfo(userModel.Id);

            // When userModel.Id matches no stored user, the role check is skipped entirely and the
            // mandator check below reduces to the body's MandatorGuid.
            if (finalUser != null) { 
                TypeMethod typeMethod = new TypeMethod() { AddOrRegisterUser = false };
                // AddOrRegisterUser = false is the flag value that every role guard in this
                // controller passes to GetRoles when building the caller's manageable-role list.
                // The requested RoleGuid must equal one of those Ids, and the foreach enumerates
                // the IQueryable, which runs its query.
                IQueryable<AspNetRoleModel> restrictedRoles = _roles.GetRoles(userLoggedIn, typeMethod);
                bool flag = false;

                foreach (var item in restrictedRoles)
                {
                    if (item.Id.Equals(userModel.RoleGuid))
                    {
                        flag = true;
                    }
                }
                if (!flag)
                {
                    Log.WebAPI.Error("-----------------------------------------------");
                    Log.WebAPI.Error("User/EditUserDetails");
                    // These log lines name the caller's own RoleName, not the RoleGuid that was
                    // refused.
                    Log.WebAPI.Error("Invalid role " + userLoggedIn.RoleName + " for user: (userName)" + userLoggedIn.UserName + " - (Id)" + userLoggedIn.Id);
                    Log.WebAPI.Error("This user belongs to (GUID)" + userLoggedIn.MandatorGuid + " - (Name)" + userLoggedIn.MandatorName + " mandator");
                    Log.WebAPI.Error("Does not have privileges to edit user with role " + userLoggedIn.RoleName);
                    throw new HttpResponseException(HttpStatusCode.Forbidden);
                }
            }


            Utils.CheckSessionValidity(_users, userLoggedIn);

            if (!userLoggedIn.IsGlobalAdmin)
            {
                // For non-admins, both the body's MandatorGuid and the stored user's MandatorGuid
                // must equal the caller's. Example: a caller in A editing a stored A user whose
                // body says B fails the first clause, and editing a stored B user fails the second
                // even when the body says A.
                if (userLoggedIn.MandatorGuid != userModel.MandatorGuid || (finalUser != null && finalUser.MandatorGuid != userLoggedIn.MandatorGuid))
                {
                    Log.WebAPI.Error("-----------------------------------------------");
                    Log.WebAPI.Error("User/EditUserDetails");
                    Log.WebAPI.Error("Invalid mandatorGuid " + userModel.MandatorGuid + " for user: (userName)" + userLoggedIn.UserName + " - (Id)" + userLoggedIn.Id);
                    Log.WebAPI.Error("This user belongs to (GUID)" + userLoggedIn.MandatorGuid + " - (Name)" + userLoggedIn.MandatorName + " mandator");
                    Log.WebAPI.Error("And is not a global administrator");
                    throw new HttpResponseException(HttpStatusCode.Forbidden);
                }
            }

            List<string> permissions = _users.GetUserPermissions(userLoggedIn.Id);
            // This is the only permission refusal in the controller that answers 401 Unauthorized
            // instead of 403 Forbidden.
            if (!(permissions.Contains("Users/Update")))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("User/EditUserDetails");
                Log.WebAPI.Error("Invalid permissions for user: " + userLoggedIn.UserName + " - " + userLoggedIn.Id);
                throw new HttpResponseException(HttpStatusCode.Unauthorized);
            }

            return Ok( _users.EditUserDetails(userModel));
        }

        /// <summary>
        /// Guards in the same style as EditUserDetails but for the customer path. The role is
        /// always checked, against the role loaded by RoleGuid; the mandator comparison uses only
        /// the body; and the permission required is Users/Add. The final write is the same
        /// UserClass.EditUserDetails call.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public IHttpActionResult EditRegisterCustomerDetails([FromBody] UserModel userModel)
        {
            if (!ModelState.IsValid)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("User/EditRegisterCustomerDetails");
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

            _users = new UserClass(new MPPAEntities());
            _roles = new AspNetRoleClass(new MPPAEntities());

            UserModel userLoggedIn = _users.GetUserLoggedIn();
            // The role is resolved from RoleGuid and its Id is compared in the loop below, with no
            // null test in between, so this path relies on RoleGuid naming an existing role.
            AspNetRoleModel role = _roles.GetRoleByGuid(userModel.RoleGuid);

            TypeMethod typeMethod = new TypeMethod() { AddOrRegisterUser = false};
            IQueryable<AspNetRoleModel> restrictedRoles = _roles.GetRoles(userLoggedIn, typeMethod);
            bool flag = false;

            foreach (var item in restrictedRoles)
            {
                if (item.Id.Equals(role.Id)) flag = true;
            }
            if (!flag)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("User/EditRegisterCustomerDetails");
                Log.WebAPI.Error("Invalid role " + userLoggedIn.RoleName + " for user: (userName)" + userLoggedIn.UserName + " - (Id)" + userLoggedIn.Id);
                Log.WebAPI.Error("This user belongs to (GUID)" + userLoggedIn.MandatorGuid + " - (Name)" + userLoggedIn.MandatorName + " mandator");
                Log.WebAPI.Error("Does not have privileges to create user with role " + userLoggedIn.RoleName);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            Utils.CheckSessionValidity(_users, userLoggedIn);

            if (!userLoggedIn.IsGlobalAdmin)
            {
                if (userLoggedIn.MandatorGuid != userModel.MandatorGuid)
                {
                    Log.WebAPI.Error("-----------------------------------------------");
                    Log.WebAPI.Error("User/EditRegisterCustomerDetails");
                    Log.WebAPI.Error("Invalid mandatorGuid " + userModel.MandatorGuid + " for user: (userName)" + userLoggedIn.UserName + " - (Id)" + userLoggedIn.Id);
                    Log.WebAPI.Error("This user belongs to (GUID)" + userLoggedIn.MandatorGuid + " - (Name)" + userLoggedIn.MandatorName + " mandator");
                    Log.WebAPI.Error("And is not a global administrator");
                    throw new HttpResponseException(HttpStatusCode.Forbidden);
                }
            }

            List<string> permissions = _users.GetUserPermissions(userLoggedIn.Id);
            if (!(permissions.Contains("Users/Add")))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("User/EditRegisterCustomerDetails");
                Log.WebAPI.Error("Invalid permissions for user: " + userLoggedIn.UserName + " - " + userLoggedIn.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            // The same business method as EditUserDetails performs the write. Only the guards
            // before it differ.
            return Ok(_users.EditUserDetails(userModel));
        }

        /// <summary>
        /// Creates a user without a password after the same four guards as
        /// EditRegisterCustomerDetails: the role is in the caller's manageable list, the session is
        /// valid, the mandator matches for non-admins, and the caller holds Users/Add.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public IHttpActionResult AddNewUserWithoutPassword([FromBody]UserWithoutPasswordModel userModel)
        {
            if (!ModelState.IsValid)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                // The log entries of this action are labelled User/AddNewUser, not with the
                // action's own name.
                Log.WebAPI.Error("User/AddNewUser");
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

            _users = new UserClass(new MPPAEntities());
            _roles = new AspNetRoleClass(new MPPAEntities());

            UserModel userLoggedIn = _users.GetUserLoggedIn();
            AspNetRoleModel role = _roles.GetRoleByGuid(userModel.RoleGuid);

            TypeMethod typeMethod = new TypeMethod() { AddOrRegisterUser = false };
            IQueryable<AspNetRoleModel> restrictedRoles = _roles.GetRoles(userLoggedIn, typeMethod);

            bool flag = false;
            foreach (var item in restrictedRoles)
            {
                if (item.Id.Equals(role.Id)) flag = true;
            }
            if (!flag)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("User/AddNewUser");
                Log.WebAPI.Error("Invalid role " + userLoggedIn.RoleName + " for user: (userName)" + userLoggedIn.UserName + " - (Id)" + userLoggedIn.Id);
                Log.WebAPI.Error("This user belongs to (GUID)" + userLoggedIn.MandatorGuid + " - (Name)" + userLoggedIn.MandatorName + " mandator");
                Log.WebAPI.Error("Does not have privileges to create user with role " + userLoggedIn.RoleName);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }


            Utils.CheckSessionValidity(_users, userLoggedIn);

            if (!userLoggedIn.IsGlobalAdmin)
            {
                if (userLoggedIn.MandatorGuid != userModel.MandatorGuid)
                {
                    Log.WebAPI.Error("-----------------------------------------------");
                    Log.WebAPI.Error("User/AddNewUser");
                    Log.WebAPI.Error("Invalid mandatorGuid " + userModel.MandatorGuid + " for user: (userName)" + userLoggedIn.UserName + " - (Id)" + userLoggedIn.Id);
                    Log.WebAPI.Error("This user belongs to (GUID)" + userLoggedIn.MandatorGuid + " - (Name)" + userLoggedIn.MandatorName + " mandator");
                    Log.WebAPI.Error("And is not a global administrator");
                    throw new HttpResponseException(HttpStatusCode.Forbidden);
                }
            }

            List<string> permissions = _users.GetUserPermissions(userLoggedIn.Id);
            if (!(permissions.Contains("Users/Add")))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("User/AddNewUser");
                Log.WebAPI.Error("Invalid permissions for user: " + userLoggedIn.UserName + " - " + userLoggedIn.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }
            

            // Reached only after every guard passes. Whatever UserClass returns, including an
            // unsuccessful result, is wrapped in 200 OK.
            return Ok(_users.AddNewUserWithoutPassword(userModel));
        }

        /// <summary>
        /// Deletes a user by id when the mandator matches (unless the caller is an admin), the
        /// target's role is among the caller's manageable roles, and the caller holds Users/Delete.
        /// A null id does not raise an error status; it returns a JObject describing the failure.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public JObject DeleteUser([FromBody] string userId)
        {
            if (userId != null)
            {
                _users = new UserClass(new MPPAEntities());
                UserModel userLoggedIn = _users.GetUserLoggedIn();
                // The target is loaded before session validation so the mandator and role checks
                // below can read it. Those checks read its fields directly, so they depend on
                // userId naming an existing user.
                UserModel userToDelete = _users.GetUserInfo(userId);

                Utils.CheckSessionValidity(_users, userLoggedIn);

                if (!userLoggedIn.IsGlobalAdmin)
                {
                    if (userLoggedIn.MandatorGuid != userToDelete.MandatorGuid)
                    {
                        Log.WebAPI.Error("-----------------------------------------------");
                        Log.WebAPI.Error("User/DeleteUser");
                        Log.WebAPI.Error("Invalid mandatorGuid " + userLoggedIn.MandatorGuid + " for user: (userName)" + userLoggedIn.UserName + " - (Id)" + userLoggedIn.Id);
                        Log.WebAPI.Error("User to delete belongs to (GUID)" + userToDelete.MandatorGuid + " - (Name)" + userToDelete.MandatorName + " mandator");
                        Log.WebAPI.Error("And is not a global administrator");
                        throw new HttpResponseException(HttpStatusCode.Forbidden);
                    }
                }

                _roles = new AspNetRoleClass(new MPPAEntities());
                // A separate AspNetRoleClass context resolves the target's role from its RoleGuid.
                AspNetRoleModel userRole = _roles.GetRoleByGuid(userToDelete.RoleGuid);

                TypeMethod typeMethod = new TypeMethod() { AddOrRegisterUser = false};
                IQueryable<AspNetRoleModel> restrictedRoles = _roles.GetRoles(userLoggedIn, typeMethod);
                bool flag = false;

                // If the target's role cannot be resolved, the role restriction is skipped and
                // only the Users/Delete check remains.
                if (userRole != null)
                {
                    foreach (var item in restrictedRoles)
                    {
                        // Roles are matched here by name containment, not by Id as in the edit and
                        // add actions. The target passes when any manageable role's Name contains
                        // the target role's Name, which includes an exact match.
                        if (item.Name.Contains(userRole.Name)) flag = true;
                    }
                    if (!flag)
                    {
                        Log.WebAPI.Error("-----------------------------------------------");
                        Log.WebAPI.Error("User/DeleteUser");
                        Log.WebAPI.Error("Invalid role " + userLoggedIn.RoleName + " for user: (userName)" + userLoggedIn.UserName + " - (Id)" + userLoggedIn.Id);
                        Log.WebAPI.Error("This user belongs to (GUID)" + userLoggedIn.MandatorGuid + " - (Name)" + userLoggedIn.MandatorName + " mandator");
                        Log.WebAPI.Error("Does not have priviledge to delete user with role " + userLoggedIn.RoleName);
                        throw new HttpResponseException(HttpStatusCode.Forbidden);
                    }
                }

                List<string> permissions = _users.GetUserPermissions(userLoggedIn.Id);
                if (!(permissions.Contains("Users/Delete")))
                {
                    Log.WebAPI.Error("-----------------------------------------------");
                    Log.WebAPI.Error("User/DeleteUser");
                    Log.WebAPI.Error("Invalid permissions for user: " + userLoggedIn.UserName + " - " + userLoggedIn.Id);
                    throw new HttpResponseException(HttpStatusCode.Forbidden);
                }

                return _users.DeleteUser(userId);
            }
            else
            {
                // success holds the string "false", not a JSON boolean, and exception is an empty
                // string. This is the same three-key shape that FirstEditPassword and EditPassword
                // use for a wrong old password.
                JObject ret = new JObject();
                ret.Add(new JProperty("success", "false"));
                ret.Add(new JProperty("message", "UserId is null"));
                ret.Add(new JProperty("exception", ""));

                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("User/DeleteUser");
                Log.WebAPI.Error("Invalid UserID: " + userId);
                return ret;
            }
        }

        /// <summary>
        /// Deletes a user from the task-list side. It has the same null-id reply and mandator check
        /// as DeleteUser, but requires TaskList/Delete instead of Users/Delete, applies no role
        /// restriction, and proceeds only for a user whose PendingRegistration flag is set.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public JObject DeleteUserR([FromBody] string userId)
        {
            if (userId != null)
            {
                _users = new UserClass(new MPPAEntities());
                UserModel userLoggedIn = _users.GetUserLoggedIn();
                UserModel userToDelete = _users.GetUserInfo(userId);

                Utils.CheckSessionValidity(_users, userLoggedIn);

                if (!userLoggedIn.IsGlobalAdmin)
                {
                    if (userLoggedIn.MandatorGuid != userToDelete.MandatorGuid)
                    {
                        Log.WebAPI.Error("-----------------------------------------------");
                        Log.WebAPI.Error("User/DeleteUser");
                        Log.WebAPI.Error("Invalid mandatorGuid " + userLoggedIn.MandatorGuid + " for user: (userName)" + userLoggedIn.UserName + " - (Id)" + userLoggedIn.Id);
                        Log.WebAPI.Error("User to delete belongs to (GUID)" + userToDelete.MandatorGuid + " - (Name)" + userToDelete.MandatorName + " mandator");
                        Log.WebAPI.Error("And is not a global administrator");
                        throw new HttpResponseException(HttpStatusCode.Forbidden);
                    }
                }

                List<string> permissions = _users.GetUserPermissions(userLoggedIn.Id);

                if (!(permissions.Contains("TaskList/Delete")))
                {
                    Log.WebAPI.Error("-----------------------------------------------");
                    Log.WebAPI.Error("User/DeleteUser");
                    Log.WebAPI.Error("Invalid permsions for user: " + userLoggedIn.UserName + " - " + userLoggedIn.Id);
                    throw new HttpResponseException(HttpStatusCode.Forbidden);
                }

                // The task list holds pending registrations; other users are deleted through DeleteUser.
                if (!new MPPAEntities().AspNetUsers.Any(u => u.Id == userId && u.PendingRegistration))
                {
                    // Only this refusal is labelled User/DeleteUserR. The other log entries in
                    // this action reuse the User/DeleteUser label.
                    Log.WebAPI.Error("-----------------------------------------------");
                    Log.WebAPI.Error("User/DeleteUserR");
                    Log.WebAPI.Error("User " + userId + " is not a pending registration");
                    throw new HttpResponseException(HttpStatusCode.Forbidden);
                }

                // The removal is the same UserClass.DeleteUser call that DeleteUser ends with. The
                // two differ only in their guards.
                return _users.DeleteUser(userId);
            }
            else
            {
                JObject ret = new JObject();
                ret.Add(new JProperty("success", "false"));
                ret.Add(new JProperty("message", "UserId is null"));
                ret.Add(new JProperty("exception", ""));

                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("User/DeleteUser");
                Log.WebAPI.Error("Invalid UserID: " + userId);
                return ret;
            }
        }

        /// <summary>
        /// Changes the caller's own password after confirming the old one. A wrong old password
        /// yields 200 OK with a JObject whose message is wrong.oldpassword, so clients must read
        /// the body to detect failure.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public IHttpActionResult FirstEditPassword([FromBody] FirstPasswordChangeModel passwordModel)
        {
            if (!ModelState.IsValid)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("User/FirstEditPassword");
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

            // Removes every run of whitespace, not only leading or trailing: " new pass 1 "
            // becomes "newpass1". OldPassword is left untouched and checked exactly as sent.
            passwordModel.NewPassword = Regex.Replace(passwordModel.NewPassword, @"\s+", "");
            passwordModel.ConfirmPassword = Regex.Replace(passwordModel.ConfirmPassword, @"\s+", "");

            _users = new UserClass(new MPPAEntities());

            // The user name checked against OldPassword comes from the request principal, not from
            // the body, so this action can verify only the caller's own account.
            System.Security.Principal.IPrincipal userToEdit = HttpContext.Current.User;

            UserModel userLoggedIn = _users.GetUserLoggedIn();

            Utils.CheckSessionValidity(_users, userLoggedIn);

            // The parameterless UserStore constructor uses the default ASP.NET Identity
            // IdentityDbContext, a context separate from the MPPAEntities above. Find returns null
            // when the name is unknown or the password does not verify.
            UserManager<IdentityUser> userManager = new UserManager<IdentityUser>(new UserStore<IdentityUser>());
            var actualUser = userManager.Find(userToEdit.Identity.Name, passwordModel.OldPassword);

            if (actualUser == null)
            {
                JObject retCreateUser = new JObject();
                retCreateUser.Add(new JProperty("success", "false"));
                retCreateUser.Add(new JProperty("message", "wrong.oldpassword"));
                retCreateUser.Add(new JProperty("exception", ""));

                return Ok(retCreateUser);
            }

            // The old-password check has already passed, so the stripped NewPassword and
            // ConfirmPassword go on to FirstEditPassword unchanged from here.
            return Ok(_users.FirstEditPassword(passwordModel));
        }

        /// <summary>
        /// Same old-password verification as FirstEditPassword, except that the session is
        /// validated before the principal is read. The write goes through
        /// EditPasswordForUserLoggedIn.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public IHttpActionResult EditPassword([FromBody] PasswordChangeModel passwordModel)
        {
            if (!ModelState.IsValid)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("User/EditPassword");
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

            passwordModel.NewPassword = Regex.Replace(passwordModel.NewPassword, @"\s+", "");
            passwordModel.ConfirmPassword = Regex.Replace(passwordModel.ConfirmPassword, @"\s+", "");

            _users = new UserClass(new MPPAEntities());

            UserModel userLoggedIn = _users.GetUserLoggedIn();

            Utils.CheckSessionValidity(_users, userLoggedIn);

            System.Security.Principal.IPrincipal userToEdit = HttpContext.Current.User;

            UserManager<IdentityUser> userManager = new UserManager<IdentityUser>(new UserStore<IdentityUser>());
            var actualUser = userManager.Find(userToEdit.Identity.Name, passwordModel.OldPassword);

            if (actualUser == null)
            {
                JObject retCreateUser = new JObject();
                retCreateUser.Add(new JProperty("success", "false"));
                retCreateUser.Add(new JProperty("message", "wrong.oldpassword"));
                retCreateUser.Add(new JProperty("exception", ""));

                return Ok(retCreateUser);
            }

            return Ok(_users.EditPasswordForUserLoggedIn(passwordModel));
        }

        /// <summary>
        /// Variant for callers that expect a ResponseObject. Failures come back as Success = false
        /// with the code INVALID_MODEL or WRONG_PASSWORD, instead of 400 or a JObject.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public ResponseObject EditPasswordWithoutEmail([FromBody] PasswordChangeModel passwordModel)
        {
            if (!ModelState.IsValid)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("User/EditPasswordWithoutEmail");
                Log.WebAPI.Error("Invalid ModelState");
                foreach (var item in ModelState.Values)
                {
                    foreach (var error in item.Errors)
                    {
                        Log.WebAPI.Error(error.ErrorMessage);
                    }
                }
                return new ResponseObject { Success = false, Message = "INVALID_MODEL" };
            }

            passwordModel.NewPassword = Regex.Replace(passwordModel.NewPassword, @"\s+", "");
            passwordModel.ConfirmPassword = Regex.Replace(passwordModel.ConfirmPassword, @"\s+", "");

            _users = new UserClass(new MPPAEntities());

            UserModel userLoggedIn = _users.GetUserLoggedIn();

            // Validates the session through CheckMobileSessionValidity. The otherwise identical
            // EditPasswordWithoutEmailForWeb uses CheckSessionValidity.
            Utils.CheckMobileSessionValidity(_users, userLoggedIn);

            System.Security.Principal.IPrincipal userToEdit = HttpContext.Current.User;

            UserManager<IdentityUser> userManager = new UserManager<IdentityUser>(new UserStore<IdentityUser>());
            var actualUser = userManager.Find(userToEdit.Identity.Name, passwordModel.OldPassword);

            if (actualUser == null)
            {
                return new ResponseObject { Success = false, Message = "WRONG_PASSWORD" };
            }

            // Both this action and EditPasswordWithoutEmailForWeb end in the same
            // EditPasswordForUserLoggedInWithoutEmail call, whose ResponseObject is returned
            // directly.
            return _users.EditPasswordForUserLoggedInWithoutEmail(passwordModel);
        }

        /// <summary>
        /// Identical to EditPasswordWithoutEmail except that the web session check replaces the
        /// mobile one.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public ResponseObject EditPasswordWithoutEmailForWeb([FromBody] PasswordChangeModel passwordModel)
        {
            if (!ModelState.IsValid)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                // The log label still reads User/EditPasswordWithoutEmail, so entries from both
                // variants look the same in the log.
                Log.WebAPI.Error("User/EditPasswordWithoutEmail");
                Log.WebAPI.Error("Invalid ModelState");
                foreach (var item in ModelState.Values)
                {
                    foreach (var error in item.Errors)
                    {
                        Log.WebAPI.Error(error.ErrorMessage);
                    }
                }
                return new ResponseObject { Success = false, Message = "INVALID_MODEL" };
            }

            passwordModel.NewPassword = Regex.Replace(passwordModel.NewPassword, @"\s+", "");
            passwordModel.ConfirmPassword = Regex.Replace(passwordModel.ConfirmPassword, @"\s+", "");

            _users = new UserClass(new MPPAEntities());

            UserModel userLoggedIn = _users.GetUserLoggedIn();

            Utils.CheckSessionValidity(_users, userLoggedIn);

            System.Security.Principal.IPrincipal userToEdit = HttpContext.Current.User;

            UserManager<IdentityUser> userManager = new UserManager<IdentityUser>(new UserStore<IdentityUser>());
            var actualUser = userManager.Find(userToEdit.Identity.Name, passwordModel.OldPassword);

            if (actualUser == null)
            {
                return new ResponseObject { Success = false, Message = "WRONG_PASSWORD" };
            }

            return _users.EditPasswordForUserLoggedInWithoutEmail(passwordModel);
        }

        /// <summary>
        /// Sets another user's password without knowing the old one. The guards are a mandator
        /// match with the target for non-admins, plus Users/Update.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public IHttpActionResult AdminEditPassword([FromBody] AdminPasswordChangeModel passwordModel)
        {
            if (!ModelState.IsValid)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("User/AdminEditPassword");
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

            // AdminPasswordChangeModel calls its fields Password and ConfirmPassword; whitespace
            // is stripped from both, as in the self-service actions.
            passwordModel.Password = Regex.Replace(passwordModel.Password, @"\s+", "");
            passwordModel.ConfirmPassword = Regex.Replace(passwordModel.ConfirmPassword, @"\s+", "");

            _users = new UserClass(new MPPAEntities());

            UserModel userLoggedIn = _users.GetUserLoggedIn();
            // The target is looked up by UserGuid before the session check, and the non-admin
            // mandator comparison reads its MandatorGuid directly.
            UserModel userToBeChanged = _users.GetUserInfo(passwordModel.UserGuid);

            Utils.CheckSessionValidity(_users, userLoggedIn);

            if (!userLoggedIn.IsGlobalAdmin)
            {
                if (userLoggedIn.MandatorGuid != userToBeChanged.MandatorGuid)
                {
                    Log.WebAPI.Error("-----------------------------------------------");
                    Log.WebAPI.Error("User/AdminEditPassword");
                    Log.WebAPI.Error("Invalid mandatorGuid " + userLoggedIn.MandatorGuid + " for user: (userName)" + userLoggedIn.UserName + " - (Id)" + userLoggedIn.Id);
                    Log.WebAPI.Error("User to change password belongs to (GUID)" + userToBeChanged.MandatorGuid + " - (Name)" + userToBeChanged.MandatorName + " mandator");
                    Log.WebAPI.Error("And is not a global administrator");
                    throw new HttpResponseException(HttpStatusCode.Forbidden);
                }
            }

            List<string> permissions = _users.GetUserPermissions(userLoggedIn.Id);
            if (!(permissions.Contains("Users/Update")))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("User/AdminEditPassword");
                Log.WebAPI.Error("Invalid permsions for user: " + userLoggedIn.UserName + " - " + userLoggedIn.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            // EditPassword receives the whole model, including UserGuid, so the target comes from
            // the body rather than from the principal.
            return Ok(_users.EditPassword(passwordModel));
        }

        /// <summary>
        /// HasMobileAccess, UserIsActive, IsValidMobileApplication and UserExists are thin GET
        /// wrappers. Their parameters bind from the query string, and only the CookieAuthorize
        /// attribute guards them.
        /// </summary>
        [HttpGet]
        [CookieAuthorize]
        public bool HasMobileAccess(string username)
        {
            _users = new UserClass(new MPPAEntities());

            return _users.HasMobileAccess(username);
        }

        [HttpGet]
        [CookieAuthorize]
        public bool UserIsActive(string username)
        {
            _users = new UserClass(new MPPAEntities());

            return _users.UserIsActive(username);
        }

        /// <summary>
        /// Both mobileApplicationId and mandatorGuid come from the query string and are forwarded
        /// unchanged to IsValidMobileApplicationId.
        /// </summary>
        [HttpGet]
        [CookieAuthorize]
        public bool IsValidMobileApplication(string mobileApplicationId, Guid mandatorGuid)
        {
            _users = new UserClass(new MPPAEntities());

            return _users.IsValidMobileApplicationId(mobileApplicationId, mandatorGuid);
        }

        [HttpGet]
        [CookieAuthorize]
        public bool UserExists(string username)
        {
            _users = new UserClass(new MPPAEntities());

            return _users.UserExists(username);
        }

        /// <summary>
        /// A global administrator gets every mandator sorted by Name. Any other caller gets a
        /// one-element list holding the mandator found for their own user id.
        /// </summary>
        [HttpGet]
        [CookieAuthorize]
        public List<MandatorModel> GetMandators()
        {
            _mandators = new MandatorClass(new MPPAEntities());
            _users = new UserClass(new MPPAEntities());

            UserModel userLoggedIn = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, userLoggedIn);

            if (!userLoggedIn.IsGlobalAdmin)
            {
                MandatorModel userMandator = _mandators.GetMandatorByUserId(userLoggedIn.Id);

                List<MandatorModel> lstUserMandator = new List<MandatorModel>();
                lstUserMandator.Add(userMandator);

                return lstUserMandator.OrderBy(m => m.Name).ToList();
            }
            else
                return _mandators.GetMandators().OrderBy(m => m.Name).ToList();
        }

        /// <summary>
        /// TypeMethod is a complex type, so Web API binds it from the body. It goes to
        /// AspNetRoleClass.GetRoles with the caller, and the IQueryable result is enumerated when
        /// the response is serialized.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public IQueryable<AspNetRoleModel> GetRoles(TypeMethod TypeMethod)
        {
            _roles = new AspNetRoleClass(new MPPAEntities());
            _users = new UserClass(new MPPAEntities());

            UserModel userLoggedIn = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, userLoggedIn);

            return _roles.GetRoles(userLoggedIn, TypeMethod);
        }

        #region CRUD NEW ROLE PERMISSION

        /// <summary>
        /// Creates a role after model validation, a session check and User permissions/Add. A
        /// global administrator's role goes to AddNewRole as posted; any other caller's role is
        /// first given a HigherThanRoleId and goes through AddNewRoleIfNotGlobalAdmin.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public IHttpActionResult AddRole([FromBody]AspNetRoleModel newRole)
        {
            if (!ModelState.IsValid)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("User/AddRole");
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

            _roles = new AspNetRoleClass(new MPPAEntities());
            _users = new UserClass(new MPPAEntities());

            UserModel userLoggedIn = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, userLoggedIn);

            List<string> permissions = _users.GetUserPermissions(userLoggedIn.Id);
            if (!(permissions.Contains("User permissions/Add")))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("User/AddRole");
                Log.WebAPI.Error("Invalid permissions for user: " + userLoggedIn.UserName + " - " + userLoggedIn.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            if (!userLoggedIn.IsGlobalAdmin)
            {
                TypeMethod typeMethod = new TypeMethod() { AddOrRegisterUser = false };
                IQueryable<AspNetRoleModel> restrictedRoles = _roles.GetRoles(userLoggedIn, typeMethod);

                // HigherThanRoleId takes the Id of the last role in the caller's manageable list,
                // so that list's order decides which role is chosen. Example: if GetRoles returns
                // [R1, R2, R3], the new role gets R3's Id.
                newRole.HigherThanRoleId = restrictedRoles.LastOrDefault().Id;
                return Ok(_roles.AddNewRoleIfNotGlobalAdmin(newRole));
            }
            else
                return Ok(_roles.AddNewRole(newRole));
        }

        /// <summary>
        /// The only HttpPut in this controller. After User permissions/Update, a non-admin's change
        /// goes through UpdateRoleIfNotGlobalAdmin and an admin's through UpdateRole. No role-range
        /// check runs in this action itself.
        /// </summary>
        [HttpPut]
        [CookieAuthorize]
        public IHttpActionResult UpdateRole([FromBody]AspNetRoleModel updateRole)
        {
            if (!ModelState.IsValid)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("User/UpdateRole");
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

            _roles = new AspNetRoleClass(new MPPAEntities());
            _users = new UserClass(new MPPAEntities());

            UserModel userLoggedIn = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, userLoggedIn);

            List<string> permissions = _users.GetUserPermissions(userLoggedIn.Id);
            if (!(permissions.Contains("User permissions/Update")))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("User/UpdateRole");
                Log.WebAPI.Error("Invalid permissions for user: " + userLoggedIn.UserName + " - " + userLoggedIn.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            if (!userLoggedIn.IsGlobalAdmin)
            {
                return Ok(_roles.UpdateRoleIfNotGlobalAdmin(updateRole));
            }
            else
                return Ok(_roles.UpdateRole(updateRole));
        }

        /// <summary>
        /// The only guard in this action besides the session check is User permissions/Delete. The
        /// roleId is passed to DeleteRole unchanged.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public JObject DeleteRole([FromBody]string roleId)
        {
            _roles = new AspNetRoleClass(new MPPAEntities());
            _users = new UserClass(new MPPAEntities());

            UserModel userLoggedIn = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, userLoggedIn);

            List<string> permissions = _users.GetUserPermissions(userLoggedIn.Id);
            if (!(permissions.Contains("User permissions/Delete")))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("User/DeleteRole");
                Log.WebAPI.Error("Invalid permissions for user: " + userLoggedIn.UserName + " - " + userLoggedIn.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            return _roles.DeleteRole(roleId);
        }

        /// <summary>
        /// Takes raw JSON and re-reads it as RolePermissionFrontModel by writing the JObject back
        /// to text and deserializing it with Newtonsoft. This conversion runs before the session
        /// and permission checks, so a body whose values do not fit the model throws before any
        /// check.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public JObject EditRole([FromBody]JObject rolePermissionModel)
        {
            RolePermissionFrontModel deserializedRole = JsonConvert.DeserializeObject<RolePermissionFrontModel>(rolePermissionModel.ToString());

            _roles = new AspNetRoleClass(new MPPAEntities());
            _users = new UserClass(new MPPAEntities());

            UserModel userLoggedIn = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, userLoggedIn);

            List<string> permissions = _users.GetUserPermissions(userLoggedIn.Id);
            if (!(permissions.Contains("User permissions/Update")))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("User/EditRole");
                Log.WebAPI.Error("Invalid permissions for user: " + userLoggedIn.UserName + " - " + userLoggedIn.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            return _roles.EditRolePermission(deserializedRole);
        }

        #endregion

        #region PERMISSION JUNCTION F-KEY CRUD

        /// <summary>
        /// Either User permissions/Add or User permissions/Update is enough. The || inside the
        /// negation refuses the call only when both are missing.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public JObject AddRolePermission([FromBody]RolePermissionModel rolePermissionModel)
        {
            _roles = new AspNetRoleClass(new MPPAEntities());
            _users = new UserClass(new MPPAEntities());

            UserModel userLoggedIn = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, userLoggedIn);

            List<string> permissions = _users.GetUserPermissions(userLoggedIn.Id);
            if (!(permissions.Contains("User permissions/Add") || permissions.Contains("User permissions/Update")))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("User/AddRolePermission");
                Log.WebAPI.Error("Invalid permissions for user: " + userLoggedIn.UserName + " - " + userLoggedIn.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            return _roles.AddRolePermission(rolePermissionModel);
        }

        /// <summary>
        /// Accepts User permissions/Update or User permissions/Delete. DeleteRolePermissionByRoleId
        /// below applies the same rule but passes a role id instead of a guid.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public JObject DeleteRolePermission([FromBody]Guid rolePermissionGuid)
        {
            _roles = new AspNetRoleClass(new MPPAEntities());
            _users = new UserClass(new MPPAEntities());

            UserModel userLoggedIn = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, userLoggedIn);

            List<string> permissions = _users.GetUserPermissions(userLoggedIn.Id);
            if (!(permissions.Contains("User permissions/Update") || permissions.Contains("User permissions/Delete")))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("User/DeleteRolePermission");
                Log.WebAPI.Error("Invalid permissions for user: " + userLoggedIn.UserName + " - " + userLoggedIn.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            return _roles.DeleteRolePermissionByGuid(rolePermissionGuid);
        }

        [HttpPost]
        [CookieAuthorize]
        public JObject DeleteRolePermissionByRoleId([FromBody]string roleId)
        {
            _roles = new AspNetRoleClass(new MPPAEntities());
            _users = new UserClass(new MPPAEntities());

            UserModel userLoggedIn = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, userLoggedIn);

            List<string> permissions = _users.GetUserPermissions(userLoggedIn.Id);
            if (!(permissions.Contains("User permissions/Update") || permissions.Contains("User permissions/Delete")))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("User/DeleteRolePermissionByRoleId");
                Log.WebAPI.Error("Invalid permissions for user: " + userLoggedIn.UserName + " - " + userLoggedIn.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            return _roles.DeleteRolePermissionByRoleId(roleId);
        }

        /// <summary>
        /// Reading a role's permissions requires User permissions/View. The
        /// PermissionsWithGlobalAdmin result comes straight from GetPermissionsForRoleId.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public PermissionsWithGlobalAdmin GetRolePermissionsByRoleId([FromBody]string roleId)
        {
            _roles = new AspNetRoleClass(new MPPAEntities());
            _users = new UserClass(new MPPAEntities());

            UserModel userLoggedIn = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, userLoggedIn);

            List<string> permissions = _users.GetUserPermissions(userLoggedIn.Id);
            if (!(permissions.Contains("User permissions/View")))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("User/GetRolePermissionsByRoleId");
                Log.WebAPI.Error("Invalid permisions for user: " + userLoggedIn.UserName + " - " + userLoggedIn.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            return _roles.GetPermissionsForRoleId(roleId);
        }

        #endregion

        #endregion

        #region CONTACT/REGISTER USER

        /// <summary>
        /// Open endpoint with no CookieAuthorize. The mandator is found from the
        /// MobileApplicationId in the contact form, and when one exists the email is sent through
        /// it.
        /// </summary>
        [HttpPost]
        public ResponseObject SendContactEmail(ContactModel contactModel)
        {
            _mandators = new MandatorClass(new MPPAEntities());

            MandatorModel mandator = _mandators.GetMandatorByApplicationId(contactModel.MobileApplicationId);

            if (mandator != null)
            {
                try
                {
                    _mandators.SendContactEmail(mandator, contactModel);
                }
                catch (Exception e)
                {
                    // Any exception from sending becomes Success = false with the message NO_EMAIL
                    // and the full exception text in Exception. Only e.Message goes to the log.
                    ResponseObject ret = new ResponseObject()
                    {
                        Success = false,
                        Message = "NO_EMAIL",
                        Exception = e.ToString()
                    };

                    Log.WebAPI.Error("-----------------------------------------------");
                    Log.WebAPI.Error("User/SendContactEmail");
                    Log.WebAPI.Error("There is an error in sending the email.");
                    Log.WebAPI.Error("Message:" + e.Message);
                    return ret;
                }
            }
            else
            {
                // With no mandator, the contact is still saved with an empty second argument, and
                // the reply is the same EMAIL_SENT success as for a sent email. Only the log
                // records the difference.
                _mandators.SaveContactEmail(contactModel, string.Empty);
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("User/SendContactEmail");
                Log.WebAPI.Error(string.Format("User {0} {1} with email {2} has no contacts available", contactModel.FirstName, contactModel.LastName, contactModel.Email));
            }

            ResponseObject retSuccess = new ResponseObject()
            {
                Success = true,
                Message = "EMAIL_SENT",
                Exception = string.Empty
            };

            return retSuccess;
        }

        /// <summary>
        /// The registration actions below carry no CookieAuthorize. This one and RegisterCustomer
        /// also skip ModelState validation and forward the body directly.
        /// </summary>
        [HttpPost]
        public ResponseObject RegisterCustomerByEmail([FromBody]RegisterCustomerByEmailModel customer)
        {
            _users = new UserClass(new MPPAEntities());
            return _users.RegisterCustomerByEmail(customer);
        }

        /// <summary>
        /// An invalid model is reported as Success = false with INVALID_MODEL rather than as a 400
        /// response.
        /// </summary>
        [HttpPost]
        public ResponseObject RegisterCustomerWithPasswordByEmail([FromBody]RegisterCustomerWithPasswordByEmailModel customer)
        {
            if (!ModelState.IsValid)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("User/RegisterCustomerWithPasswordByEmail");
                Log.WebAPI.Error("Invalid ModelState");
                foreach (var item in ModelState.Values)
                {
                    foreach (var error in item.Errors)
                    {
                        Log.WebAPI.Error(error.ErrorMessage);
                    }
                }
                return new ResponseObject { Success = false, Message = "INVALID_MODEL" };
            }

            _users = new UserClass(new MPPAEntities());
            return _users.RegisterCustomerWithPasswordByEmail(customer);
        }

        [HttpPost]
        public ResponseObject RegisterNoMandator([FromBody]RegisterCustomerNoMandator customer)
        {
            if (!ModelState.IsValid)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                // Logged under User/RegisterCustomerWithPasswordByEmail even though the action is
                // RegisterNoMandator.
                Log.WebAPI.Error("User/RegisterCustomerWithPasswordByEmail");
                Log.WebAPI.Error("Invalid ModelState");
                foreach (var item in ModelState.Values)
                {
                    foreach (var error in item.Errors)
                    {
                        Log.WebAPI.Error(error.ErrorMessage);
                    }
                }
                return new ResponseObject { Success = false, Message = "INVALID_MODEL" };
            }

            _users = new UserClass(new MPPAEntities());
            return _users.RegisterCustomerNoMandator(customer);
        }

        /// <summary>
        /// Only userModel.Id is read from the posted user. The rest of the body is ignored.
        /// </summary>
        [HttpPost]
        public ResponseObject ActivateUserNoMandator([FromBody]UserModel userModel)
        {
            _users = new UserClass(new MPPAEntities());
            return _users.ActivateUserNoMandator(userModel.Id);
        }

        [HttpPost]
        public ResponseObject RegisterCustomer([FromBody]RegisterCustomerPasswordModel customer)
        {
            _users = new UserClass(new MPPAEntities());
            return _users.RegisterCustomer(customer);
        }
        #endregion

        /// <summary>
        /// A single MPPAEntities instance is shared by MandatorClass and UserClass here, unlike the
        /// other actions. Cards/View is required, and the details are fetched by the posted
        /// GuidModel.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public IHttpActionResult GetMandatorDetails([FromBody]GuidModel GuidModel)
        {
            var contextDB = new MPPAEntities();
            MandatorClass mandateClass = new MandatorClass(contextDB);
            UserClass usersClass = new UserClass(contextDB);
            UserModel userLoggedIn = usersClass.GetUserLoggedIn();
            Utils.CheckSessionValidity(usersClass, userLoggedIn);
            List<string> permissions = usersClass.GetUserPermissions(userLoggedIn.Id);
            if (!(permissions.Contains("Cards/View")))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                // The log label reads OdataMandator/GetMandators, not the name of this action.
                Log.WebAPI.Error("OdataMandator/GetMandators");
                Log.WebAPI.Error("Invalid permissions for user: " + userLoggedIn.UserName + " - " + userLoggedIn.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }
            MandatorDetailsModel mandatorDetails = mandateClass.GetMandatorDetails(GuidModel);
            return Ok(mandatorDetails);
        }
 
        /// <summary>
        /// Requires Reports/View. For non-admins, the requested ModelGuid must also equal the
        /// caller's mandator before GetCustomerNameByMandator is queried.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public IQueryable<CustomerModel>GetCustomerNameByMandatorGuid(GuidModel guidModel)
        {
            UserClass usersClass = new UserClass(new MPPAEntities());
            UserModel userLoggedIn = usersClass.GetUserLoggedIn();
            Utils.CheckSessionValidity(usersClass, userLoggedIn);
            List<string> permissions = usersClass.GetUserPermissions(userLoggedIn.Id);
            if (!(permissions.Contains("Reports/View")))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("OdataMandator/GetMandators");
                Log.WebAPI.Error("Invalid permissions for user: " + userLoggedIn.UserName + " - " + userLoggedIn.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }
            if (!userLoggedIn.IsGlobalAdmin && userLoggedIn.MandatorGuid != guidModel.ModelGuid)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("User/GetCustomerNameByMandatorGuid");
                Log.WebAPI.Error("Invalid mandatorGuid " + guidModel.ModelGuid + " for user: (userName)" + userLoggedIn.UserName + " - (Id)" + userLoggedIn.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }
            return usersClass.GetCustomerNameByMandator(guidModel.ModelGuid);
        }

        /// <summary>
        /// Returns only the calling user's cards, after the mobile session check. The card owner is
        /// always the logged-in user's Id, never a parameter.
        /// </summary>
        [HttpGet]
        [CookieAuthorize]
        public List<CardModel> GetUserCards()
        {
            _users = new UserClass(new MPPAEntities());

            UserModel userLoggedIn = _users.GetUserLoggedIn();

            Utils.CheckMobileSessionValidity(_users, userLoggedIn);

            // Any exception from GetUserCards is logged with its message and turned into 404 Not
            // Found, whatever its cause.
            try
            {
                return _users.GetUserCards(userLoggedIn.Id);
            }
            catch (Exception e)
            {
                Log.WebAPI.Error("Error getting user cards. " + e.Message);
                throw new HttpResponseException(HttpStatusCode.NotFound);
            }
        }

        /// <summary>
        /// Open endpoint with no CookieAuthorize. Whatever string GetApplicationName returns,
        /// including null, is sent with 200 OK.
        /// </summary>
        [HttpPost]
        public IHttpActionResult GetApplicationName(MandatorName MandatorName)
        {
            _mandators = new MandatorClass(new MPPAEntities());

            string ApplicationName = _mandators.GetApplicationName(MandatorName);
            return Ok(ApplicationName);
        }

        /// <summary>
        /// Requires Users/Update. A non-admin must also find every user in the list inside their
        /// own mandator.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public IHttpActionResult ManageMobileAccess(List<ManageUserModel> ManageUserModels)
        {
            _users = new UserClass(new MPPAEntities());

            UserModel userLoggedIn = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, userLoggedIn);

            List<string> permissions = _users.GetUserPermissions(userLoggedIn.Id);
            MPPAEntities db = new MPPAEntities();
            // The outer Any runs over the in-memory list and issues one database query per entry
            // through a separate MPPAEntities instance. Example: a caller in A sends ids u1 (in A)
            // and u2 (in B); u2 has no matching row, so Any returns true and the call is refused
            // with 403. A null list skips the mandator test.
            if (!permissions.Contains("Users/Update") || (!userLoggedIn.IsGlobalAdmin && ManageUserModels != null
                && ManageUserModels.Any(m => !db.AspNetUsers.Any(u => u.Id == m.ModelId && u.MandatorGuid == userLoggedIn.MandatorGuid))))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("User/ManageMobileAccess");
                Log.WebAPI.Error("Invalid permissions or mandator for user: " + userLoggedIn.UserName + " - " + userLoggedIn.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            ResponseObject ret = _users.ManageMobileAccess(ManageUserModels);

            return Ok(ret);
        }

        [HttpPost]
        [CookieAuthorize]
        public IHttpActionResult AssignCardsToUser(AssignCardModel assignCardModel)
        {
            _users = new UserClass(new MPPAEntities());

            UserModel userLoggedIn = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, userLoggedIn);

            List<string> permissions = _users.GetUserPermissions(userLoggedIn.Id);
            MPPAEntities db = new MPPAEntities();
            // For non-admins, two conditions must hold: the target user exists in the caller's
            // mandator, and every guid in SelectedCards names a card of that mandator. An empty
            // SelectedCards passes the card test and leaves only the user test, and each card guid
            // costs one query.
            if (!permissions.Contains("Users/Update") || (!userLoggedIn.IsGlobalAdmin
                && (!db.AspNetUsers.Any(u => u.Id == assignCardModel.UserGuid && u.MandatorGuid == userLoggedIn.MandatorGuid)
                    || assignCardModel.SelectedCards.Any(g => !db.Cards.Any(c => c.Guid == g && c.MandatorGuid == userLoggedIn.MandatorGuid)))))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("User/AssignCardsToUser");
                Log.WebAPI.Error("Invalid permissions or mandator for user: " + userLoggedIn.UserName + " - " + userLoggedIn.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            ResponseObject ret = _users.AssignCardsToUser(assignCardModel);

            return Ok(ret);
        }

    }
}
