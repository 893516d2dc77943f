/*
 * Exposes card actions, each passing the real work to CardClass over a new MPPAEntities context
 * and returning its result. DeleteCards, UnassignUsers and LinkUsersToCards share one guard
 * sequence: fetch the logged-in user from UserClass, have Utils.CheckSessionValidity check the
 * session, then require the "Cards/View" permission, logging three error lines and answering 403
 * when it is absent. SetCardDefault checks the cookie token against the user's mobile session
 * itself, and GetCardsForUser relies only on CookieAuthorize.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using com.selvenex.services.mppa.api.App_Start;
using com.selvenex.services.mppa.api.Assets;
using com.selvenex.services.mppa.businessLayer.Models;
using com.selvenex.services.mppa.businessLayer.Models.BusinessLogic;
using com.selvenex.services.mppa.businessLayer.Models.Models;
using com.selvenex.services.mppa.datamodel;
using com.selvenex.services.mppa.logger;
using Newtonsoft.Json;
using SessionModel = com.selvenex.services.mppa.businessLayer.Models.SessionModel;

namespace com.selvenex.services.mppa.api.Controllers
{
    public class CardController : ApiController
    {
        /// <summary>
        /// Reassigned at the start of each action that uses it, so nothing carries over between
        /// requests.
        /// </summary>
        private CardClass _card;
        private UserClass _users;


        [HttpPost]
        [CookieAuthorize]
        public IHttpActionResult DeleteCards(List<GuidModel> CardGuids)
        {
            _card = new CardClass(new MPPAEntities());

            UserClass userClass = new UserClass(new MPPAEntities());
            UserModel loggedUser = userClass.GetUserLoggedIn();
            Utils.CheckSessionValidity(userClass, loggedUser);


            // The permission string checked is "Cards/View" in DeleteCards, UnassignUsers and
            // LinkUsersToCards alike, and the check runs before CardClass is called.
            var permissions = userClass.GetUserPermissions(loggedUser.Id);
            if (!permissions.Contains("Cards/View"))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Cards/DeleteCards");
                Log.WebAPI.Error("Invalid permissions for user: " + loggedUser.UserName + " - " + loggedUser.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }


            ResponseObject response = _card.DeleteCards(CardGuids);

            return Ok(response);
        }

        [HttpPost]
        [CookieAuthorize]
        public IHttpActionResult UnassignUsers(List<GuidModel> CardGuids)
        {
            _card = new CardClass(new MPPAEntities());
            UserClass userClass = new UserClass(new MPPAEntities());
            UserModel loggedUser = userClass.GetUserLoggedIn();
            Utils.CheckSessionValidity(userClass, loggedUser);


            var permissions = userClass.GetUserPermissions(loggedUser.Id);
            if (!permissions.Contains("Cards/View"))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Cards/UnassignUsers");
                Log.WebAPI.Error("Invalid permissions for user: " + loggedUser.UserName + " - " + loggedUser.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }


            ResponseObject response = _card.UnassignUsers(CardGuids);

            return Ok(response);
        }

        [HttpGet]
        [CookieAuthorize]
        public CardsModel GetCardsForUser()
        {
            // Any exception from CardClass is caught, and the action returns the still-null
            // cardObj instead of an error status.
            CardsModel cardObj = null;

            CardClass cardClass = new CardClass(new MPPAEntities());
            try
            {


                cardObj = cardClass.GetCardsForUser();

                return cardObj;

            }
            catch (System.Exception)
            {
                return cardObj;
            }

        }

        [HttpPost]
        [CookieAuthorize]
        public CardAliasResponse SetCardDefault([FromBody] GuidModel Guid)
        {
            // Reads the token from the first cookie only. "sid=abc; x=1" splits on "=" into "sid",
            // "abc; x" and "1", and the middle part cut at the first ";" or "," gives "abc". A
            // request with no Cookie header, or none containing "=", throws here.
            string cookie = HttpContext.Current.Request.Headers["Cookie"];
            var tokenSplit = cookie.Split('=');
            var token = tokenSplit[1].Split(';', ',')[0];
            CardAliasResponse response = new CardAliasResponse();

            UserClass userClass = new UserClass(new MPPAEntities());
            UserModel loggedUser = userClass.GetUserLoggedIn();
            SessionModel session = userClass.GetUserMobileSession(loggedUser.Id);


            // Answers 401 unless a mobile session exists, its token equals the cookie token
            // exactly and its ExpirationTime is still later than local time.
            if (session == null || session.Token != token || session.ExpirationTime < DateTime.Now)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Payment/AliasSetDefault");
                Log.WebAPI.Error("The session for the provided token has expired");
                throw new HttpResponseException(HttpStatusCode.Unauthorized);
            }


            if (loggedUser != null)
            {

                CardClass cardClass = new CardClass(new MPPAEntities());
                // The boolean from CardClass only picks the Success text, Ok or Error, with a
                // fixed message, and the response is returned normally either way.
                var isAdded = cardClass.SetCardDefault(Guid.ModelGuid);

                if (isAdded == true)
                {
                    response.Success = businessLayer.Models.MPPAServer.ResponseStatusEnum.Ok.ToString();
                    response.Message = "Card was added successfully as default.";
                }
                else
                {
                    response.Success = businessLayer.Models.MPPAServer.ResponseStatusEnum.Error.ToString();
                    response.Message = "Card was not added as default.";
                }
            }
            else
            {
                response.Success = businessLayer.Models.MPPAServer.ResponseStatusEnum.Error.ToString();
                response.Message = "No user.";
            }


            return response;

        }

        [HttpPost]
        [CookieAuthorize]
        public IHttpActionResult LinkUsersToCards(LinkUsersToCardsModel linkUsersToCards)
        {
            _card = new CardClass(new MPPAEntities());
            UserClass userClass = new UserClass(new MPPAEntities());
            UserModel loggedUser = userClass.GetUserLoggedIn();
            Utils.CheckSessionValidity(userClass, loggedUser);


            var permissions = userClass.GetUserPermissions(loggedUser.Id);
            if (!permissions.Contains("Cards/View"))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Cards/LinkUsersToCards");
                Log.WebAPI.Error("Invalid permissions for user: " + loggedUser.UserName + " - " + loggedUser.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }


            ResponseObject response = _card.LinkUsersToCards(linkUsersToCards.CardGuids, linkUsersToCards.UserGuids);

            return Ok(response);
        }

        /// <summary>
        /// Checks session validity only, with no permission lookup, and passes the whole
        /// UnassignCardModel to CardClass.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public IHttpActionResult UnassignCard(UnassignCardModel unassignCard)
        {
            _card = new CardClass(new MPPAEntities());
            UserClass userClass = new UserClass(new MPPAEntities());
            UserModel loggedUser = userClass.GetUserLoggedIn();
            Utils.CheckSessionValidity(userClass, loggedUser);


            ResponseObject response = _card.UnassignCard(unassignCard);

            return Ok(response);
        }
    }
}
