/*
 * Exposes HTTP endpoints that create, read, update and delete card layouts, card types and card
 * layout settings. Each action builds a new business object over its own new MPPAEntities context,
 * resolves the logged-in user through a second UserClass context, and passes that user to
 * Utils.CheckSessionValidity. Most actions then look up the user's permission strings and require
 * one of "Card layouts/Add", "/View", "/Update" or "/Delete" before handing the request body to
 * the business object. All three resource kinds share these four permission strings. A refused
 * permission is logged as a separator line, the route name and the user, then answered with 403.
 */
using com.selvenex.services.mppa.api.App_Start;
using com.selvenex.services.mppa.api.Assets;
using com.selvenex.services.mppa.businessLayer.Models.BusinessLogic;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Web.Http;
using System.Web.Http.Filters;
using System.Web.Http.ModelBinding;

namespace com.selvenex.services.mppa.core.WebApi.Controllers
{
    /// <summary>
    /// Every action follows the same order: build the business object and UserClass, get the
    /// logged-in user, check the session, check the permission, then delegate. The permission
    /// lookup reads user.Id, so it has to come after the user has been resolved.
    /// </summary>
    public class CardLayoutController : ApiController
    {
        /// <summary>
        /// Assigned at the start of each card-layout action before it is used, so no value is
        /// carried from one action to the next inside the same request.
        /// </summary>
        private CardLayoutClass _cardLayouts;
        /// <summary>
        /// Set at the top of GetCardTypes, AddCardType, EditCardType and DeleteCardType and used
        /// only inside that same call.
        /// </summary>
        private businessLayer.Models.CardTypeClass _cardTypes;
        /// <summary>
        /// Set at the top of each card-layout-settings action, in the same way as the other two
        /// fields.
        /// </summary>
        private CardLayoutSettingClass _cardLayoutSettings;

        /// <summary>
        /// Creates a layout from the posted model and answers 200 with the JObject that
        /// CreateCardLayout returns.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public IHttpActionResult AddCardLayout([FromBody] businessLayer.Models.CardLayoutModel cardModel)
        {
            // Validation runs before any database context or user lookup is created, so a
            // malformed body is rejected without touching the session or the permissions.
            if (!ModelState.IsValid)
            {
                logger.Log.WebAPI.Error("-----------------------------------------------");
                logger.Log.WebAPI.Error("CardLayout/AddCardLayout");
                logger.Log.WebAPI.Error("Invalid ModelState");
                // Every error message in every ModelState entry is logged on its own line, so one
                // bad request can write several log entries after the three header lines.
                foreach (ModelState modelState in ModelState.Values)
                    foreach (ModelError error in modelState.Errors)
                        logger.Log.WebAPI.Error(error.ErrorMessage);

                // Sends a 400 response whose body carries the ModelState errors.
                return BadRequest(ModelState);
            }

            // The layout object and the user object each get their own MPPAEntities instance
            // rather than sharing one context.
            _cardLayouts = new CardLayoutClass(new datamodel.MPPAEntities());
            var userClass = new UserClass(new datamodel.MPPAEntities());
            businessLayer.Models.UserModel user = userClass.GetUserLoggedIn();
            api.Assets.Utils.CheckSessionValidity(userClass, user);

            // The result must contain the exact string "Card layouts/Add". Holding only "Card
            // layouts/View", for example, still fails this check.
            var userPermissions = userClass.GetUserPermissions(user.Id);
            if (!userPermissions.Contains("Card layouts/Add"))
            {
                logger.Log.WebAPI.Error("-----------------------------------------------");
                logger.Log.WebAPI.Error("CardLayout/AddCardLayout");
                logger.Log.WebAPI.Error("Invalid permissions for user: " + user.UserName + " - " + user.Id);
                // Throwing rather than returning lets Web API turn the exception into a 403
                // response, and CreateCardLayout is never reached.
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }
            // Ok<JObject> wraps whatever the business layer reports in a 200 response, so the HTTP
            // status shows only that the call passed the checks and not whether the create itself
            // worked.
            return Ok<JObject>(_cardLayouts.CreateCardLayout(cardModel));
        }

        /// <summary>
        /// Uses POST with the Guid read from the request body, and needs "Card layouts/View". No
        /// ModelState check is made before the lookup.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public businessLayer.Models.CardLayoutModel GetCardLayout([FromBody] Guid cardLayoutGuid)
        {
            _cardLayouts = new CardLayoutClass(new datamodel.MPPAEntities());
            var userClass = new UserClass(new datamodel.MPPAEntities());
            businessLayer.Models.UserModel user = userClass.GetUserLoggedIn();
            api.Assets.Utils.CheckSessionValidity(userClass, user);

            var userPermissions = userClass.GetUserPermissions(user.Id);
            if (!userPermissions.Contains("Card layouts/View"))
            {
                logger.Log.WebAPI.Error("-----------------------------------------------");
                logger.Log.WebAPI.Error("CardLayout/GetCardLayout");
                logger.Log.WebAPI.Error("Invalid permissions for user: " + user.UserName + " - " + user.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }
            // The model from RetrieveCardLayout is returned directly and serialized by Web API,
            // with no IHttpActionResult wrapper.
            return _cardLayouts.RetrieveCardLayout(cardLayoutGuid);
        }

        /// <summary>
        /// Mirrors AddCardLayout, with ModelState validation first and then the session check, but
        /// it requires "Card layouts/Update".
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public IHttpActionResult EditCardLayout([FromBody] businessLayer.Models.CardLayoutModel cardModel)
        {
            // As in AddCardLayout, this check comes before any context is created, so an invalid
            // body never reaches EditCardLayout.
            if (!ModelState.IsValid)
            {
                logger.Log.WebAPI.Error("-----------------------------------------------");
                logger.Log.WebAPI.Error("CardLayout/EditCardLayout");
                logger.Log.WebAPI.Error("Invalid ModelState");

                foreach (ModelState modelState in ModelState.Values)
                    foreach (ModelError error in modelState.Errors)
                        logger.Log.WebAPI.Error(error.ErrorMessage);

                return BadRequest(ModelState);
            }

            _cardLayouts = new CardLayoutClass(new datamodel.MPPAEntities());
            var userClass = new UserClass(new datamodel.MPPAEntities());
            businessLayer.Models.UserModel user = userClass.GetUserLoggedIn();
            api.Assets.Utils.CheckSessionValidity(userClass, user);

            var userPermissions = userClass.GetUserPermissions(user.Id);
            // The update permission is separate from the add permission, so a user who can create
            // layouts may still get 403 here.
            if (!userPermissions.Contains("Card layouts/Update"))
            {
                logger.Log.WebAPI.Error("-----------------------------------------------");
                logger.Log.WebAPI.Error("CardLayout/EditCardLayout");
                logger.Log.WebAPI.Error("Invalid permissions for user: " + user.UserName + " - " + user.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            // Like the add action, this returns 200 with the business layer's JObject, whatever
            // that object reports.
            return Ok<JObject>(_cardLayouts.EditCardLayout(cardModel));
        }

        /// <summary>
        /// Marked HttpPost, not HttpDelete as the card type and settings deletes are, and it takes
        /// the layout Guid from the body. Needs "Card layouts/Delete".
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public JObject DeleteCardLayout([FromBody] Guid cardLayoutGuid)
        {
            _cardLayouts = new CardLayoutClass(new datamodel.MPPAEntities());
            var userClass = new UserClass(new datamodel.MPPAEntities());
            businessLayer.Models.UserModel user = userClass.GetUserLoggedIn();
            api.Assets.Utils.CheckSessionValidity(userClass, user);

            var userPermissions = userClass.GetUserPermissions(user.Id);
            if (!userPermissions.Contains("Card layouts/Delete"))
            {
                logger.Log.WebAPI.Error("-----------------------------------------------");
                logger.Log.WebAPI.Error("CardLayout/DeleteCardLayout");
                logger.Log.WebAPI.Error("Invalid permissions for user: " + user.UserName + " - " + user.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            // The JObject from RemoveCardLayout is returned as is, so it carries the outcome of
            // the removal to the client.
            return _cardLayouts.RemoveCardLayout(cardLayoutGuid);
        }

        /// <summary>
        /// Checks only the session, with no permission string, so any logged-in user with a valid
        /// session gets the full list that GetCardLayouts() returns.
        /// </summary>
        [HttpGet]
        [CookieAuthorize]
        public List<businessLayer.Models.CardLayoutModel> GetCardLayouts([FromBody] Guid cardLayoutGuid)
        {
            _cardLayouts = new CardLayoutClass(new datamodel.MPPAEntities());
            var userClass = new UserClass(new datamodel.MPPAEntities());
            businessLayer.Models.UserModel user = userClass.GetUserLoggedIn();
            api.Assets.Utils.CheckSessionValidity(userClass, user);

            return _cardLayouts.GetCardLayouts();
        }

        /// <summary>
        /// Like GetCardLayouts, it checks only the session and no permission before returning every
        /// card type from the business layer.
        /// </summary>
        [HttpGet]
        [CookieAuthorize]
        public List<businessLayer.Models.CardTypeModel> GetCardTypes()
        {
            _cardTypes = new businessLayer.Models.CardTypeClass(new datamodel.MPPAEntities());
            var userClass = new UserClass(new datamodel.MPPAEntities());
            businessLayer.Models.UserModel user = userClass.GetUserLoggedIn();
            api.Assets.Utils.CheckSessionValidity(userClass, user);

            return _cardTypes.GetCardTypes();
        }

        /// <summary>
        /// Card types are guarded by the card-layout permissions, so "Card layouts/Add" also
        /// controls whether a new type can be added.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public JObject AddCardType([FromBody] businessLayer.Models.CardTypeModel cardType)
        {
            _cardTypes = new businessLayer.Models.CardTypeClass(new datamodel.MPPAEntities());
            var userClass = new UserClass(new datamodel.MPPAEntities());
            businessLayer.Models.UserModel user = userClass.GetUserLoggedIn();
            api.Assets.Utils.CheckSessionValidity(userClass, user);

            var userPermissions = userClass.GetUserPermissions(user.Id);
            if (!userPermissions.Contains("Card layouts/Add"))
            {
                logger.Log.WebAPI.Error("-----------------------------------------------");
                logger.Log.WebAPI.Error("CardLayout/AddCardType");
                logger.Log.WebAPI.Error("Invalid permissions for user: " + user.UserName + " - " + user.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            // The posted CardTypeModel goes to AddCardType without a ModelState check, and its
            // JObject result is returned directly.
            return _cardTypes.AddCardType(cardType);
        }

        /// <summary>
        /// Requires "Card layouts/Update", the same permission string that EditCardLayout checks.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public JObject EditCardType([FromBody] businessLayer.Models.CardTypeModel cardType)
        {
            _cardTypes = new businessLayer.Models.CardTypeClass(new datamodel.MPPAEntities());
            var userClass = new UserClass(new datamodel.MPPAEntities());
            businessLayer.Models.UserModel user = userClass.GetUserLoggedIn();
            api.Assets.Utils.CheckSessionValidity(userClass, user);

            var userPermissions = userClass.GetUserPermissions(user.Id);
            if (!userPermissions.Contains("Card layouts/Update"))
            {
                logger.Log.WebAPI.Error("-----------------------------------------------");
                logger.Log.WebAPI.Error("CardLayout/EditCardType");
                logger.Log.WebAPI.Error("Invalid permissions for user: " + user.UserName + " - " + user.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            // Returns the JObject from EditCardType unchanged.
            return _cardTypes.EditCardType(cardType);
        }

        /// <summary>
        /// Marked HttpDelete, with the Guid bound from the body, so callers must send a request
        /// body with the DELETE. Needs "Card layouts/Delete".
        /// </summary>
        [HttpDelete]
        [CookieAuthorize]
        public JObject DeleteCardType([FromBody] Guid cardGuid)
        {
            _cardTypes = new businessLayer.Models.CardTypeClass(new datamodel.MPPAEntities());
            var userClass = new UserClass(new datamodel.MPPAEntities());
            businessLayer.Models.UserModel user = userClass.GetUserLoggedIn();
            api.Assets.Utils.CheckSessionValidity(userClass, user);
            var userPermissions = userClass.GetUserPermissions(user.Id);
            if (!userPermissions.Contains("Card layouts/Delete"))
            {
                logger.Log.WebAPI.Error("-----------------------------------------------");
                logger.Log.WebAPI.Error("CardLayout/DeleteCardType");
                logger.Log.WebAPI.Error("Invalid permissions for user: " + user.UserName + " - " + user.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            // The JObject from DeleteCardType becomes the response body.
            return _cardTypes.DeleteCardType(cardGuid);
        }

        /// <summary>
        /// Adding settings checks "Card layouts/Add". ModelState is not inspected, so the model
        /// reaches AddCardLayoutSettings as it was bound.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public JObject AddCardLayoutSettings([FromBody] businessLayer.Models.CardLayoutSettingsModel cardLayoutSettingModel)
        {
            _cardLayoutSettings = new CardLayoutSettingClass(new datamodel.MPPAEntities());
            var userClass = new UserClass(new datamodel.MPPAEntities());
            businessLayer.Models.UserModel user = userClass.GetUserLoggedIn();
            api.Assets.Utils.CheckSessionValidity(userClass, user);

            var userPermissions = userClass.GetUserPermissions(user.Id);
            if (!userPermissions.Contains("Card layouts/Add"))
            {
                logger.Log.WebAPI.Error("-----------------------------------------------");
                logger.Log.WebAPI.Error("CardLayout/AddCardLayoutSettings");
                logger.Log.WebAPI.Error("Invalid permissions for user: " + user.UserName + " - " + user.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            // The business layer's JObject is returned as the response body, with no wrapping.
            JObject result = _cardLayoutSettings.AddCardLayoutSettings(cardLayoutSettingModel);
            return result;
        }

        /// <summary>
        /// Checks only the session, with no permission string, and returns every settings record
        /// from GetCardLayoutSettings.
        /// </summary>
        [HttpGet]
        [CookieAuthorize]
        public List<businessLayer.Models.CardLayoutSettingsModel> GetCardLayoutSettings()
        {
            _cardLayoutSettings = new CardLayoutSettingClass(new datamodel.MPPAEntities());
            var userClass = new UserClass(new datamodel.MPPAEntities());
            businessLayer.Models.UserModel user = userClass.GetUserLoggedIn();
            api.Assets.Utils.CheckSessionValidity(userClass, user);

            List<businessLayer.Models.CardLayoutSettingsModel> result = _cardLayoutSettings.GetCardLayoutSettings();
            return result;
        }

        /// <summary>
        /// Requires "Card layouts/Update" and passes the bound model straight to
        /// EditCardLayoutSettings without a ModelState check.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public JObject EditCardLayoutSettings([FromBody]businessLayer.Models.CardLayoutSettingsModel cardLayoutSettingModel)
        {
            _cardLayoutSettings = new CardLayoutSettingClass(new datamodel.MPPAEntities());
            var userClass = new UserClass(new datamodel.MPPAEntities());
            businessLayer.Models.UserModel user = userClass.GetUserLoggedIn();
            api.Assets.Utils.CheckSessionValidity(userClass, user);

            var userPermissions = userClass.GetUserPermissions(user.Id);
            if (!userPermissions.Contains("Card layouts/Update"))
            {
                logger.Log.WebAPI.Error("-----------------------------------------------");
                logger.Log.WebAPI.Error("CardLayout/EditCardLayoutSettings");
                logger.Log.WebAPI.Error("Invalid permissions for user: " + user.UserName + " - " + user.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            JObject result = _cardLayoutSettings.EditCardLayoutSettings(cardLayoutSettingModel);
            return result;
        }

        /// <summary>
        /// Marked HttpDelete, with the settings Guid read from the request body, and needs "Card
        /// layouts/Delete".
        /// </summary>
        [HttpDelete]
        [CookieAuthorize]
        public JObject DeleteCardLayoutSettings([FromBody] Guid cardLayoutSettingGuid)
        {
            _cardLayoutSettings = new CardLayoutSettingClass(new datamodel.MPPAEntities());
            var userClass = new UserClass(new datamodel.MPPAEntities());
            businessLayer.Models.UserModel user = userClass.GetUserLoggedIn();
            api.Assets.Utils.CheckSessionValidity(userClass, user);

            var userPermissions = userClass.GetUserPermissions(user.Id);
            if (!userPermissions.Contains("Card layouts/Delete"))
            {
                logger.Log.WebAPI.Error("-----------------------------------------------");
                logger.Log.WebAPI.Error("CardLayout/DeleteCardLayoutSettings");
                logger.Log.WebAPI.Error("Invalid permissions for user: " + user.UserName + " - " + user.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            // The removal result comes back as the JObject from DeleteCardLayoutSettings.
            JObject result = _cardLayoutSettings.DeleteCardLayoutSettings(cardLayoutSettingGuid);
            return result;
        }
    }
}
