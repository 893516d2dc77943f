/*
 * Serves payment endpoints under api/payment: callbacks that return fixed values, and management
 * of the logged-in user's stored card aliases. Deleting, listing and setting a default alias go
 * through CardAliasClass, while inserting, confirming and updating an alias call
 * MPPAServicesClient and wait on its tasks with .Result. AliasInsert, AliasAssertInsert,
 * AliasUpdate and SetAliasDefault each repeat the same guard: read a token from the Cookie header,
 * load the user's mobile session and throw 401 unless the tokens match and the session is
 * unexpired. Outcomes are otherwise reported in the body, as a ResponseStatusEnum name in Success
 * plus a message, not through the HTTP status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using com.selvenex.services.mppa.api.Assets;
using com.selvenex.services.mppa.api.MPPAServer;
using com.selvenex.services.mppa.businessLayer.Models;
using com.selvenex.services.mppa.businessLayer.Models.BusinessLogic;
using com.selvenex.services.mppa.businessLayer.Models.MPPAServer;
using com.selvenex.services.mppa.api.Models;
using com.selvenex.services.mppa.datamodel;
using com.selvenex.services.mppa.logger;
using log4net;
using log4net.Core;
using Microsoft.AspNet.Identity;
using com.selvenex.services.mppa.api.App_Start;
using System.Net;
using System.Net.Http;
using MPPAServicesClient = com.selvenex.services.mppa.api.MPPAServer.MPPAServicesClient;

namespace com.selvenex.services.mppa.api.Controllers
{
    /// <summary>
    /// Payment api controller <see cref="ApiController"/>
    /// </summary>
    [RoutePrefix("api/payment")]
    public class PaymentController : ApiController
    {
        #region Helper methods

        /// <summary>
        /// Callback for success payments
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("Success")]
        public string Success()
        {
            // Returns the constant "success" for any GET and does not read the request.
            return "success";
        }

        /// <summary>
        /// Callback for fail payments
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public string Fail()
        {
            // Returns the constant "fail" without inspecting the request.
            return "fail";
        }

        /// <summary>
        /// Callback for abort payments
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public string Abort()
        {
            // Returns the constant "abort" without inspecting the request.
            return "abort";
        }

        /// <summary>
        /// Callback for notify payments
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public async Task<HttpResponseMessage> Notify()
        {
            // Always answers 200 with an empty body; the request is not read.
            var response = new HttpResponseMessage();
            response.StatusCode = HttpStatusCode.OK;
            // Task.FromResult yields an already completed task, so the await finishes without real
            // asynchronous work.
            return await Task.FromResult(response);
        }

        /// <summary>
        /// Deletes a card alias from a user
        /// </summary>
        /// <param name="CardAliasModel"></param>
        /// <returns></returns>
        [HttpPost]
        [Route("AliasDelete")]
        [CookieAuthorize]
        public CardAliasResponse AliasDelete(AliasModel CardAliasModel)
        {
            // Filled on all three paths below, so callers tell success from failure by Success,
            // not by HTTP status.
            CardAliasResponse cardAliasResponse = new CardAliasResponse();
            try
            {
                CardAliasClass Ca = new CardAliasClass();
                // Only CookieAuthorize guards this action; unlike the other alias changes, it runs
                // no session-token check. A false result from AliasDelete becomes an Error body.
                bool res = Ca.AliasDelete(CardAliasModel.CardAlias);
                if(res)
                {
                    cardAliasResponse.Success = ResponseStatusEnum.Success.ToString();
                    cardAliasResponse.Message = "Card Alias was successfully deleted.";

                    return cardAliasResponse;
                }
                else
                {
                    cardAliasResponse.Success = ResponseStatusEnum.Error.ToString();
                    cardAliasResponse.Message = "Card alias has not been deleted.";
                    return cardAliasResponse;
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged; the caller still gets a normal response
                // carrying the Error status.
                Log.WebAPI.Error("Alias was not deleted. " + ex.Message);
                cardAliasResponse.Success = ResponseStatusEnum.Error.ToString();
                cardAliasResponse.Message = "Error at deleting the card alias.";

                return cardAliasResponse;
            }
        }

        /// <summary>
        /// Gets the alias by loggedin user
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [Route("CardAliasList")]
        [CookieAuthorize]
        public IQueryable<CardAliasModel> CardAliasList()
        {
            IQueryable<CardAliasModel> cardAliases;
            CardAliasClass cA = new CardAliasClass();

            try
            {
                // No user id is passed; CardAliasClass resolves whose aliases to return.
                cardAliases = cA.GetCardAliasByUserId();

                // Sorting descending on a bool puts true first, so [false, true, false] returns
                // the default alias at the head. This call sets no order among the rest.
                return cardAliases.AsQueryable().OrderByDescending(c => c.IsDefault);
            }
            catch (Exception)
            {
                // Any failure becomes an empty list, which callers cannot tell apart from a user
                // with no aliases.
                cardAliases = new List<CardAliasModel>().AsQueryable();
                return cardAliases;
            }
        }

        /// <summary>
        /// Inserts a Card Alias, used mostly when the card has been added correctly
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [Route("AliasInsert")]
        [CookieAuthorize]
        public AliasInsertResponseStatus AliasInsert()
        {
            // Takes the text between the first and second '=' and cuts it at the first ';' or ','.
            // For "a=x1; b=y", splitting on '=' gives "x1; b", so the token is "x1", the first
            // cookie's value.
            string token = HttpContext.Current.Request.Headers["Cookie"].Split('=')[1].Split(';', ',')[0];

            AliasInsertResponseStatus responseAlias = new AliasInsertResponseStatus();
            UserClass _user = new UserClass(new MPPAEntities());
            var loggedInUser = _user.GetUserLoggedIn();
            SessionModel session = _user.GetUserMobileSession(loggedInUser.Id);
            // Rejects the call when there is no session, when its token differs from the cookie
            // token, or when ExpirationTime is already past in local time.
            if(session == null || session.Token != token || session.ExpirationTime < DateTime.Now )
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Payment/AliasInsert");
                Log.WebAPI.Error("The session for the provided token has expired");
                throw new HttpResponseException(HttpStatusCode.Unauthorized);
            }

            if (loggedInUser != null)
            {
                MPPAServicesClient client = new MPPAServicesClient();
                // .Result on the next lines blocks this request thread until the service answers.
                var result = client.AliasInsertAsync(loggedInUser.Id);
                // Success, Message, Token and RedirectUrl are copied from the service reply as
                // they are, so its status text reaches the caller unchanged.
                responseAlias.Success = result.Result.Success;
                responseAlias.Message = result.Result.Message;
                responseAlias.Token = result.Result.Token;
                responseAlias.RedirectUrl = result.Result.RedirectUrl;
            }
            else
            {
                // Builds the "No user" Error body with no Token or RedirectUrl set.
                responseAlias.Success =  ResponseStatusEnum.Error.ToString();
                responseAlias.Message = "No user";
            }

            return responseAlias;
        }

        /// <summary>
        /// Passes the client-supplied token and IsDefault flag to the service, which adds the card
        /// alias for the logged-in user.
        /// </summary>
        [HttpPost]
        [Route("AliasAssertInsert")]
        [CookieAuthorize]
        public CardAliasResponse AliasAssertInsert([FromBody] AliasAssertInsertModel aliasModel)
        {
            string token = HttpContext.Current.Request.Headers["Cookie"].Split('=')[1].Split(';', ',')[0];
            CardAliasResponse response = new CardAliasResponse();
            UserClass _user = new UserClass(new MPPAEntities());
            var loggedInUser = _user.GetUserLoggedIn();
            SessionModel session = _user.GetUserMobileSession(loggedInUser.Id);
            if (session == null || session.Token != token || session.ExpirationTime < DateTime.Now)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Payment/AliasAssertInsert");
                Log.WebAPI.Error("The session for the provided token has expired");
                throw new HttpResponseException(HttpStatusCode.Unauthorized);
            }

            if (loggedInUser == null)
            {
                response.Success = ResponseStatusEnum.Error.ToString();
                response.Message = "No user";

                return response;
            }

            MPPAServicesClient client = new MPPAServicesClient();
            // Sends the logged-in user's id, not one taken from the request body, so the alias is
            // recorded for the session's own user.
            Task<ResponseStatus> result = client.AliasAssertInsertAsync(loggedInUser.Id, aliasModel.Token, aliasModel.IsDefault);
            // Any status other than Success maps to a fixed error message, and the service's own
            // message is not forwarded.
            if (result.Result.Status == ResponseStatusEnum.Success)
            {
                response.Success = ResponseStatusEnum.Success.ToString();
                response.Message = "Card Alias was successfully added.";
            }
            else
            {
                response.Success = ResponseStatusEnum.Error.ToString();
                response.Message = "Card alias has not been added.";
            }

            return response;
        }

        [HttpPost]
        [Route("AliasUpdate")]
        [CookieAuthorize]
        public CardAliasResponse AliasUpdate([FromBody] UpdateAliasModel Alias)
        {
            string token = HttpContext.Current.Request.Headers["Cookie"].Split('=')[1].Split(';', ',')[0];
            CardAliasResponse response = new CardAliasResponse();
            UserClass _user = new UserClass(new MPPAEntities());
            var loggedInUser = _user.GetUserLoggedIn();
            SessionModel session = _user.GetUserMobileSession(loggedInUser.Id);
            if (session == null || session.Token != token || session.ExpirationTime < DateTime.Now)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Payment/AliasUpdate");
                Log.WebAPI.Error("The session for the provided token has expired");
                throw new HttpResponseException(HttpStatusCode.Unauthorized);
            }

            if (loggedInUser != null)
            {
                MPPAServicesClient client = new MPPAServicesClient();
                // Passes the user's id together with the alias id and the new expiry month and
                // year; the result is read synchronously below.
                var result = client.AliasUpdateAsync(loggedInUser.Id, Alias.AliasId, Alias.ExpMonth, Alias.ExpYear);

                // Only the status is examined; a non-success reply produces a generic "not been
                // updated" message.
                if (result.Result.Status == ResponseStatusEnum.Success)
                {
                    response.Success = ResponseStatusEnum.Success.ToString();
                    response.Message = "Card Alias was successfully updated.";
                }
                else
                {
                    response.Success = ResponseStatusEnum.Error.ToString();
                    response.Message = "Card alias has not been updated.";
                }
            }
            else
            {
                response.Success = ResponseStatusEnum.Error.ToString();
                response.Message = "No user";
            }

            return response;
        }

        [HttpPost]
        [Route("AliasDefault")]
        [CookieAuthorize]
        public CardAliasResponse SetAliasDefault([FromBody] AliasModel Alias)
        {
            string token = HttpContext.Current.Request.Headers["Cookie"].Split('=')[1].Split(';', ',')[0];
            CardAliasResponse response = new CardAliasResponse();
            UserClass _user = new UserClass(new MPPAEntities());
            var loggedInUser = _user.GetUserLoggedIn();
            SessionModel session = _user.GetUserMobileSession(loggedInUser.Id);
            if (session == null || session.Token != token || session.ExpirationTime < DateTime.Now)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Payment/AliasSetDefault");
                Log.WebAPI.Error("The session for the provided token has expired");
                throw new HttpResponseException(HttpStatusCode.Unauthorized);
            }

            if (loggedInUser != null)
            {
                CardAliasClass Alias_Class = new CardAliasClass();
                // Only the alias value is passed, not the user id; the returned bool picks the
                // message below.
                var response_default = Alias_Class.SetDefaultAlias(Alias.CardAlias);
                if (response_default)
                {
                    response.Success = ResponseStatusEnum.Success.ToString();
                    response.Message = "Alias was added successfully as default.";
                }
                else
                {
                    response.Success = ResponseStatusEnum.Error.ToString(); 
                    response.Message = "Alias was not added as default.";
                }
            }
            else
            {
                // This message ends with a period, unlike the "No user" text in the other actions.
                response.Success = ResponseStatusEnum.Error.ToString();
                response.Message = "No user.";
            }

            return response;
        }
        #endregion
    }
}
