/*
 * Exposes HTTP endpoints under api/controllers/v2/payment for a signed-in user's saved card
 * aliases: listing, deleting, starting and completing an insert, updating the expiry, and choosing
 * a default. Listing, deleting and setting the default go through CardAliasClass, while insert,
 * assert-insert and update are forwarded to the MPPAServicesClient proxy keyed by the logged-in
 * user's Id. The four methods that read the Cookie header repeat one check: they load the user and
 * the user's mobile session through UserClass, compare the stored token with the cookie value and
 * its expiry with the local clock, and answer 401 on a mismatch. AliasInsert hands back a Token
 * and RedirectUrl from the service, and AliasAssertInsert sends a Token and an IsDefault flag to
 * it. Outcomes are reported through a Success string built from ResponseStatusEnum and a readable
 * Message, not through HTTP status codes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using com.selvenex.services.mppa.api.App_Start;
using com.selvenex.services.mppa.api.MPPAServer;
using com.selvenex.services.mppa.businessLayer.Models;
using com.selvenex.services.mppa.businessLayer.Models.BusinessLogic;
using com.selvenex.services.mppa.businessLayer.Models.MPPAServer;
using com.selvenex.services.mppa.datamodel;
using com.selvenex.services.mppa.logger;
using System.Net.Http;
using System.Web.Http;
using System.Web;
using System.Runtime.Serialization.Json;
using MPPAServicesClient = com.selvenex.services.mppa.api.MPPAServer.MPPAServicesClient;

namespace com.selvenex.services.mppa.api.Controllers
{
    /// <summary>
    /// Every action carries SDKCookieAuthorize, which is applied before its body runs. The class
    /// has no fields, so each request builds its own helpers, data context and service client.
    /// </summary>
    public class PaymentV2Controller : ApiController
    {
        /// <summary>
        /// WebAPI for listing the card alias
        /// </summary>
        /// <returns></returns>
        /// METODO GET CARD ALIAS LIST
        [Route("api/controllers/v2/payment/CardAliasList")]
        [HttpGet]
        [SDKCookieAuthorize]
        public IQueryable<CardAliasModel> CardAliasList()
        {
            // Declared outside the try so that both the normal path and the catch can assign it.
            IQueryable<CardAliasModel> query;
            CardAliasClass cardAliasClass = new CardAliasClass();

            try
            {
                query = cardAliasClass.GetCardAliasByUserId();

                // OrderByDescending on a bool key puts aliases with IsDefault true ahead of those
                // with false.
                return query.AsQueryable().OrderByDescending(c => c.IsDefault);
            }
            catch (Exception)
            {
                // Any exception thrown while fetching is swallowed without logging, so the caller
                // gets an empty list, exactly as for a user with no aliases.
                query = new List<CardAliasModel>().AsQueryable();
                return query;
            }
        }

        /// <summary>
        /// WebAPI for deleting the card alias
        /// </summary>
        /// <param name="CardAliasModel"></param>
        /// <returns></returns>
        /// METODO DELETE CARD ALIAS
        [Route("api/controllers/v2/payment/AliasDelete")]
        [HttpPost]
        [SDKCookieAuthorize]
        public CardAliasResponse AliasDelete(AliasModel CardAliasModel)
        {
            var result = new CardAliasResponse();
            try
            {
                CardAliasClass cardAliasClass = new CardAliasClass();
                // The alias string from the body is passed on unchanged. A false return and a
                // thrown exception both end as Error; they differ only in Message, and only the
                // exception is logged. A missing body also lands in the catch, because reading
                // CardAlias from null throws.
                bool delRes = cardAliasClass.AliasDelete(CardAliasModel.CardAlias);
                if (delRes)
                {
                    result.Success = ResponseStatusEnum.Success.ToString();
                    result.Message = "Card Alias was successfully deleted.";
                    return result;
                }
                else
                {
                    result.Success = ResponseStatusEnum.Error.ToString();
                    result.Message = "Card alias has not been deleted.";
                    return result;
                }
            }
            catch (Exception ex)
            {
                Log.WebAPI.Error("Alias was not deleted. " + ex.Message);
                result.Success = ResponseStatusEnum.Error.ToString();
                result.Message = "Error at deleting the card alias.";
                return result;
            }
        }

        /// <summary>
        /// WebAPI for inserting a card alias
        /// </summary>
        ///
        /// METODO ALIAS INSERT
        [HttpPost]
        [Route("api/controllers/v2/payment/AliasInsert")]
        [SDKCookieAuthorize]
        public AliasInsertResponseStatus AliasInsert()
        {
            // Keeps the text after the first '=' in the Cookie header, up to the next ';'. For
            // example, "sid=abc123; lang=en" yields "abc123". Only the first cookie's value is
            // used, and a header without '=' makes the [1] index throw.
            var session = HttpContext.Current.Request.Headers["Cookie"]
                                .Split('=')[1]
                                .Split(';')[0];

            AliasInsertResponseStatus result = new AliasInsertResponseStatus();

            UserClass userClass = new UserClass(new MPPAEntities());

            UserModel user = userClass.GetUserLoggedIn();
            // The session is looked up by the Id of the user returned by GetUserLoggedIn, so it is
            // that user's stored mobile session that gets compared with the cookie.
            SessionModel userSession = userClass.GetUserMobileSession(user.Id);

            // Rejects the request when no session is stored, when the stored token differs from
            // the cookie value, or when the expiry is earlier than DateTime.Now, which is local
            // server time.
            if (userSession == null || userSession.Token != session || userSession.ExpirationTime < DateTime.Now)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Payment/AliasInsert");
                Log.WebAPI.Error("The session for the given token has expired");

                // Throwing HttpResponseException makes Web API answer with a bare 401 instead of
                // returning the result object.
                throw new HttpResponseException(HttpStatusCode.Unauthorized);
            }

            if (user != null)
            {
                var cliente = new MPPAServicesClient();                               
                // The call is asynchronous, but reading Result blocks the request thread until the
                // service replies. A faulted task surfaces as an AggregateException when Result is
                // read, and this method does not catch it.
                var res = cliente.AliasInsertAsync(user.Id);

                // Success, Message, Token and RedirectUrl are copied unchanged from the service
                // reply. Success is therefore whatever string the service sends.
                result.Success = res.Result.Success;
                result.Message = res.Result.Message;                

                result.Token = res.Result.Token;
                result.RedirectUrl = res.Result.RedirectUrl;                
            }
            else
            {                
                result.Success = ResponseStatusEnum.Error.ToString();
                result.Message = "No user";
            }

            return result;
        }

        /// <summary>
        /// WebAPI for saving card alias
        /// </summary>
        ///
        /// METODO ALIAS ASSERT INSERT
        [HttpPost]
        [Route("api/controllers/v2/payment/AliasAssertInsert")]
        [SDKCookieAuthorize]
        public CardAliasResponse AliasAssertInsert([FromBody] AliasAssertInsertModel aliasModel)
        {
            // Uses the same cookie parsing and session check as AliasInsert, so it fails in the
            // same way on a malformed header.
            var session = HttpContext.Current.Request.Headers["Cookie"]
                                .Split('=')[1]
                                .Split(';')[0];

            var result = new CardAliasResponse();

            UserClass userClass = new UserClass(new MPPAEntities());
            UserModel user = userClass.GetUserLoggedIn();
            SessionModel userSession = userClass.GetUserMobileSession(user.Id);

            if (userSession == null || userSession.Token != session || userSession.ExpirationTime < DateTime.Now)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Payment/AliasAssertInsert");
                Log.WebAPI.Error("The session for the given token has expired");

                throw new HttpResponseException(HttpStatusCode.Unauthorized);
            }

            if (user != null)
            {
                var client = new MPPAServicesClient();
                // The token and the IsDefault flag from the body are forwarded together with the
                // user Id. As in AliasInsert, Result blocks until the service answers.
                var res = client.AliasAssertInsertAsync(user.Id, aliasModel.Token, aliasModel.IsDefault);

                // Only a Success status counts. Any other status value becomes the generic "not
                // added" message, and the service's own message is not passed back.
                if (res.Result.Status == ResponseStatusEnum.Success)
                {
                    result.Success = ResponseStatusEnum.Success.ToString();
                    result.Message = "Card Alias was successfully added.";
                }
                else
                {
                    result.Success = ResponseStatusEnum.Error.ToString();
                    result.Message = "Card alias has not been added.";
                }
            }
            else
            {
                result.Success = ResponseStatusEnum.Error.ToString();
                result.Message = "No user";
            }
            return result;
        }

        /// <summary>
        /// Updates the the Card alias of a client
        /// </summary>
        /// <param name="Alias">model uses to update the card alias</param>
        /// <returns></returns>
        /// METODO ALIAS UPDATE
        [Route("api/controllers/v2/payment/AliasUpdate")]
        [HttpPost]
        [SDKCookieAuthorize]
        public CardAliasResponse AliasUpdate([FromBody] UpdateAliasModel Alias)
        {
            // Uses the same cookie parsing and session check as AliasInsert.
            var session = HttpContext.Current.Request.Headers["Cookie"]
                      .Split('=')[1]
                      .Split(';')[0];

            var result = new CardAliasResponse();

            UserClass userClass = new UserClass(new MPPAEntities());
            UserModel user = userClass.GetUserLoggedIn();

            SessionModel userSession = userClass.GetUserMobileSession(user.Id);

            if (userSession == null || userSession.Token != session || userSession.ExpirationTime < DateTime.Now)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Payment/AliasUpdate");
                Log.WebAPI.Error("The session for the given token has expired");

                throw new HttpResponseException(HttpStatusCode.Unauthorized);
            }

            if (user != null)
            {
                var client = new MPPAServicesClient();
                // AliasId, ExpMonth and ExpYear from the body are passed straight to the service;
                // no range check is done here.
                var res = client.AliasUpdateAsync(user.Id, Alias.AliasId, Alias.ExpMonth, Alias.ExpYear);
                // The service status is collapsed to Success or Error with fixed messages, just as
                // in AliasAssertInsert.
                if (res.Result.Status == ResponseStatusEnum.Success)
                {
                    result.Success = ResponseStatusEnum.Success.ToString();
                    result.Message = "Card Alias was successfully updated.";
                }
                else
                {
                    result.Success = ResponseStatusEnum.Error.ToString();
                    result.Message = "Card alias has not been updated.";
                }
            }
            else
            {
                result.Success = ResponseStatusEnum.Error.ToString();
                result.Message = "No user";
            }

            return result;
        }

        /// <summary>        
        /// Sets the card alias selected as default card
        /// </summary>
        /// <param name="Alias">model with the card alias selected as default</param>
        /// <returns></returns>
        /// METODO ALIAS DEFAULT
        [Route("api/controllers/v2/payment/AliasDefault")]
        [HttpPost]
        [SDKCookieAuthorize]
        public CardAliasResponse SetAliasDefault([FromBody] AliasModel Alias)
        {
            // Uses the same cookie parsing and session check as AliasInsert; the response here is
            // named res rather than result.
            var session = HttpContext.Current.Request.Headers["Cookie"]
                                .Split('=')[1]
                                .Split(';')[0];
            var res = new CardAliasResponse();
            UserClass userClass = new UserClass(new MPPAEntities());
            UserModel user = userClass.GetUserLoggedIn();
            SessionModel userSession = userClass.GetUserMobileSession(user.Id);

            if (userSession == null || userSession.Token != session || userSession.ExpirationTime < DateTime.Now)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Payment/AliasSetDefault");
                Log.WebAPI.Error("The session for the given token has expired");

                throw new HttpResponseException(HttpStatusCode.Unauthorized);
            }

            if (user != null)
            {
                CardAliasClass cardAlias = new CardAliasClass();
                // Unlike insert and update, the default is set through CardAliasClass using only
                // the alias string, not the user Id.
                bool chkAlias = cardAlias.SetDefaultAlias(Alias.CardAlias);
                if (chkAlias)
                {
                    res.Success = ResponseStatusEnum.Success.ToString();
                    res.Message = "Alias was added successfully as default.";
                }
                else
                {
                    res.Success = ResponseStatusEnum.Error.ToString();
                    res.Message = "Alias was not added as default.";
                }
            }
            else
            {
                res.Success = ResponseStatusEnum.Error.ToString();
                res.Message = "No user.";
            }
            return res;
        }
    }

    /// <summary>
    /// A request body holding a single alias string, read by both AliasDelete and SetAliasDefault.
    /// </summary>
    public class AliasModel
    {
        public string CardAlias { get; set; }
    }

    public class UserCardAliasModel
    {
        public Guid UserId { get; set; }
    }

    /// <summary>
    /// The request body for AliasAssertInsert. Token is sent to the service as is, and IsDefault
    /// asks for the new alias to become the default.
    /// </summary>
    public class AliasAssertInsertModel
    {
        public string Token { get; set; }
        public bool IsDefault { get; set; }
    }
}
