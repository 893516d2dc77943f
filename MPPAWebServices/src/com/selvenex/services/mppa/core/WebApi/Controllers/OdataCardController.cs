/*
 * Serves the OData Cards entity set: reading one card by key, creating, updating and deleting.
 * Each action builds its own CardClass and UserClass, resolves the logged-in user and calls
 * Utils.CheckSessionValidity. It then requires a named permission string. Unless the user is a
 * global admin, it also requires the user's MandatorGuid to equal the card's. Every refusal writes
 * a block of lines to Log.WebAPI and throws HttpResponseException with 403 Forbidden, while an
 * invalid request body returns 400 with the ModelState.
 */
using System;
using System.Net;
using System.Web.Http;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Routing;
using com.selvenex.services.mppa.businessLayer.Models;
using com.selvenex.services.mppa.businessLayer.Models.BusinessLogic;
using com.selvenex.services.mppa.logger;
using com.selvenex.services.mppa.api.App_Start;
using com.selvenex.services.mppa.api.Assets;

namespace com.selvenex.services.mppa.core.WebApi.Controllers
{
    [ODataRoutePrefix("Cards")]
    public class OdataCardController : ODataController
    {
        /// <summary>
        /// Reassigned at the start of every action and only read within that same call, so nothing
        /// carries over between requests.
        /// </summary>
        private CardClass _cards;

        [CookieAuthorize]
        [ODataRoute("({key})")]
        [EnableQuery]
        public IHttpActionResult GetCard([FromODataUri] Guid key)
        {
            // Card and user lookups each get a separate new MPPAEntities instance rather than
            // sharing one context.
            _cards = new CardClass(new datamodel.MPPAEntities());
            UserClass _users = new UserClass(new datamodel.MPPAEntities());
            UserModel _user = _users.GetUserLoggedIn();
            // Runs before _user.Id is used for the permission lookup and before any card data is
            // read.
            Utils.CheckSessionValidity(_users, _user);
            System.Collections.Generic.List<string> _userPermission = _users.GetUserPermissions(_user.Id);
            // Permission names are matched by List.Contains with ordinal, case-sensitive string
            // equality, so "cards/view" would not grant "Cards/View".
            if (!_userPermission.Contains("Cards/View")) {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("OdataCard/GetCard");
                Log.WebAPI.Error("Invalid permissions for user: " + _user.UserName + " - " + _user.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            // The card is loaded only after Cards/View passes, so a user without that permission
            // gets 403 even for a key that matches no card.
            CardModel _card = _cards.GetCard(key);
            // Global admins skip the tenant comparison and may read any mandator's card; a null
            // card also skips it and reaches Ok with no content.
            if (!_user.IsGlobalAdmin && _card != null)
            {
                // Example: a non-admin of mandator A requesting a card stored under mandator B is
                // refused with 403 here.
                if (_user.MandatorGuid != _card.MandatorGuid)
                {
                    Log.WebAPI.Error("-----------------------------------------------");
                    Log.WebAPI.Error("OdataCard/GetCard");
                    Log.WebAPI.Error("Invalid user with mandatorGuid " + _user.MandatorGuid + " (userName)" + _user.UserName + " - (Id)" + _user.Id);
                    Log.WebAPI.Error("Card belongs to (GUID)" + _card.MandatorGuid + " - (Name)" + _card.MandatorName + " mandator");
                    Log.WebAPI.Error("And this user is not a global administrator");
                    throw new HttpResponseException(HttpStatusCode.Forbidden);
                }
            }
            return Ok(_card);
        }

        [CookieAuthorize]
        [ODataRoute]
        public IHttpActionResult Post([FromBody] CardModel card)
        {
            // Validation runs before any database or user lookup, and every error message of every
            // field is logged before the 400 is returned.
            if (!ModelState.IsValid)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("OdataCard/Post");
                Log.WebAPI.Error("Invalid ModelState");
                foreach (var modelErrors in ModelState.Values)
                    foreach (var error in modelErrors.Errors)
                        Log.WebAPI.Error(error.ErrorMessage);
                return BadRequest(ModelState);
            }

            _cards = new CardClass(new datamodel.MPPAEntities());
            UserClass _users = new UserClass(new datamodel.MPPAEntities());
            UserModel _user = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, _user);
            System.Collections.Generic.List<string> _userPermission = _users.GetUserPermissions(_user.Id);

            // No stored card exists yet, so the tenant is taken from the MandatorGuid in the
            // request body; this check comes before Cards/Add, so a mismatch yields 403 whatever
            // the user's permissions.
            if (!_user.IsGlobalAdmin)
            {
                if (_user.MandatorGuid != card.MandatorGuid)
                {
                    Log.WebAPI.Error("-----------------------------------------------");
                    Log.WebAPI.Error("OdataCard/Post");
                    Log.WebAPI.Error("Invalid mandatorGuid " + card.MandatorGuid + " for user: (userName)" + _user.UserName + " - (Id)" + _user.Id);
                    Log.WebAPI.Error("Card belongs to (GUID)" + _user.MandatorGuid + " - (Name)" + _user.MandatorName + " mandator");
                    Log.WebAPI.Error("And is not a global administrator");
                    throw new HttpResponseException(HttpStatusCode.Forbidden);
                }
            }

            if (!_userPermission.Contains("Cards/Add")) {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("OdataCard/Post");
                Log.WebAPI.Error("Invalid permissions for user: " + _user.UserName + " - " + _user.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            // The ResponseObject from AddCard is passed through as the 200 body without inspecting
            // what it reports.
            ResponseObject _card = _cards.AddCard(card);
            return Ok(_card);
        }

        [CookieAuthorize]
        [ODataRoute("({cardGuid})")]
        public IHttpActionResult Put([FromODataUri] Guid cardGuid, [FromBody] CardModel card)
        {
            if (!ModelState.IsValid)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("OdataCard/Put");
                Log.WebAPI.Error("Invalid ModelState");
                foreach (var modelErrors in ModelState.Values)
                    foreach (var error in modelErrors.Errors)
                        Log.WebAPI.Error(error.ErrorMessage);
                return BadRequest(ModelState);
            }

            _cards = new CardClass(new datamodel.MPPAEntities());
            UserClass _users = new UserClass(new datamodel.MPPAEntities());
            UserModel _user = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, _user);

            // Two comparisons: the body's MandatorGuid, and below, the stored card's. Together
            // they stop a non-admin from overwriting another mandator's card by putting their own
            // GUID in the body.
            if (!_user.IsGlobalAdmin)
            {
                if (_user.MandatorGuid != card.MandatorGuid)
                {
                    Log.WebAPI.Error("-----------------------------------------------");
                    Log.WebAPI.Error("OdataCard/Put");
                    Log.WebAPI.Error("Invalid mandatorGuid " + card.MandatorGuid + " for user: (userName)" + _user.UserName + " - (Id)" + _user.Id);
                    Log.WebAPI.Error("Card belongs to (GUID)" + _user.MandatorGuid + " - (Name)" + _user.MandatorName + " mandator");
                    Log.WebAPI.Error("And is not a global administrator");
                    throw new HttpResponseException(HttpStatusCode.Forbidden);
                }

                // Loaded by the URL key, not by anything in the body; when no card is found this
                // comparison is skipped and the outcome is left to EditCard.
                CardModel _storedCard = _cards.GetCard(cardGuid);
                if (_storedCard != null && _user.MandatorGuid != _storedCard.MandatorGuid)
                {
                    Log.WebAPI.Error("-----------------------------------------------");
                    Log.WebAPI.Error("OdataCard/Put");
                    Log.WebAPI.Error("Invalid user with mandatorGuid " + _user.MandatorGuid + " (userName)" + _user.UserName + " - (Id)" + _user.Id);
                    Log.WebAPI.Error("Card belongs to (GUID)" + _storedCard.MandatorGuid + " - (Name)" + _storedCard.MandatorName + " mandator");
                    Log.WebAPI.Error("And this user is not a global administrator");
                    throw new HttpResponseException(HttpStatusCode.Forbidden);
                }
            }
            // Fetched after the tenant checks, so for Put a mandator mismatch is reported before
            // Cards/Update is consulted.
            System.Collections.Generic.List<string> _userPermission = _users.GetUserPermissions(_user.Id);

            if (!_userPermission.Contains("Cards/Update"))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("OdataCard/Put");
                Log.WebAPI.Error("Invalid permissions for user: " + _user.UserName + " - " + _user.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            // The URL key and the body are passed separately; EditCard decides which card is
            // changed from cardGuid.
            ResponseObject _card = _cards.EditCard(cardGuid, card);
            return Ok(_card);
        }

        [CookieAuthorize]
        [ODataRoute("({cardGuid})")]
        public ResponseObject Delete([FromODataUri] Guid cardGuid)
        {
            _cards = new CardClass(new datamodel.MPPAEntities());
            UserClass _users = new UserClass(new datamodel.MPPAEntities());
            UserModel _user = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, _user);

            System.Collections.Generic.List<string> _userPermission = _users.GetUserPermissions(_user.Id);
            // Loaded before the permission check; the result is used only in the mandator
            // comparison below.
            CardModel _card = _cards.GetCard(cardGuid);
            if (!_userPermission.Contains("Cards/Delete")) {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("OdataCard/Delete");
                Log.WebAPI.Error("Invalid permissions for user: " + _user.UserName + " - " + _user.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            if (!_user.IsGlobalAdmin)
            {
                if (_user.MandatorGuid != _card.MandatorGuid)
                {
                    Log.WebAPI.Error("-----------------------------------------------");
                    Log.WebAPI.Error("OdataCard/Delete");
                    Log.WebAPI.Error("Invalid user with mandatorGuid " + _user.MandatorGuid + " (userName)" + _user.UserName + " - (Id)" + _user.Id);
                    Log.WebAPI.Error("Card belongs to (GUID)" + _card.MandatorGuid + " - (Name)" + _card.MandatorName + " mandator");
                    Log.WebAPI.Error("And this user is not a global administrator");
                    throw new HttpResponseException(HttpStatusCode.Forbidden);
                }
            }
            // DeleteCard's ResponseObject is returned unchanged.
            ResponseObject _deleteResult = _cards.DeleteCard(cardGuid);
            return _deleteResult;
        }
    }
}
