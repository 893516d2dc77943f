/*
 * Exposes station terminal endpoints: listing a station's terminals and applying a new terminal
 * order. Both actions resolve the logged-in user, run the session check, and then require the
 * "Stations/View" permission. Reordering also requires a global admin and checks that first. Data
 * work is delegated to TerminalClass, which receives either the station guid or the posted order
 * model.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using com.selvenex.services.mppa.api.Assets;
using com.selvenex.services.mppa.api.App_Start;

using com.selvenex.services.mppa.businessLayer.Models.BusinessLogic;
using com.selvenex.services.mppa.businessLayer.Models;
using com.selvenex.services.mppa.datamodel;
using com.selvenex.services.mppa.businessLayer.Models.Models;

namespace com.selvenex.services.mppa.api.Controllers
{
    public class TerminalController: ApiController
    {

        /// <summary>
        /// Assigned at the start of each action before use.
        /// </summary>
        private TerminalClass _terminal;
        private UserClass _users;

        [HttpPost]
        [CookieAuthorize]
        public IQueryable<TerminalModel> GetTerminals([FromBody] GuidModel StationGuid)
        {
            // Here the terminal and user objects use separate contexts, whereas OrderTerminals
            // shares one between them.
            _terminal = new TerminalClass(new MPPAEntities());
            _users = new UserClass(new MPPAEntities());

            //Validate Request
            var userModel = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, userModel);

            // Permissions are looked up by user id and matched by exact string. A user lacking
            // "Stations/View" gets 403, and no terminals are queried.
            var permissions = _users.GetUserPermissions(userModel.Id);
            if (!permissions.Contains("Stations/View"))
            {
                logger.Log.WebAPI.Error("-----------------------------------------------");
                logger.Log.WebAPI.Error("Station/GetAllTerminals");
                logger.Log.WebAPI.Error("Invalid permissions for user: " + userModel.UserName + "- " + userModel.Id);

                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            // The terminal list for the posted station guid is wrapped with AsQueryable to fit the
            // declared return type.
            return _terminal.GetTerminals(StationGuid.ModelGuid).AsQueryable();
        }

        [HttpPost]
        [CookieAuthorize]
        public IHttpActionResult OrderTerminals([FromBody] OrderTerminalsModel terminals)
        {
            // One context is shared by the user and terminal objects, so both work against the
            // same tracked entities.
            MPPAEntities ctx = new MPPAEntities();
            _users = new UserClass(ctx);
            _terminal = new TerminalClass(ctx);

            

            var userModel = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, userModel);

            //Check if user is globalad
            if (!userModel.IsGlobalAdmin)
            {
                logger.Log.WebAPI.Error("-----------------------------------------------");
                logger.Log.WebAPI.Error("Stations/ReorderTerminals");
                logger.Log.WebAPI.Error("The user: " + userModel.UserName + " (userName)- " + userModel.Id + " is not a global admin");
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            // Checked after the admin test, so a global admin still needs "Stations/View" to
            // reorder terminals.
            var permissions = _users.GetUserPermissions(userModel.Id);
            if (!permissions.Contains("Stations/View"))
            {
                logger.Log.WebAPI.Error("-----------------------------------------------");
                logger.Log.WebAPI.Error("Stations/ReorderTerminals");
                logger.Log.WebAPI.Error("Invalid permissions for user: " + userModel.UserName + " - " + userModel.Id);

                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            // The ordering model is passed to the business layer as posted, and its result is
            // returned with 200 whatever it contains.
            ResponseObject result = _terminal.OrderTerminals(terminals);

            return Ok(result);
        }

    }
}
