/*
 * Serves admin-only settings endpoints: reading the stored settings row and its access token,
 * regenerating that token, and updating integration credentials and logos. Every action follows
 * the same sequence. It builds a settings business object and a user object on new entity
 * contexts, resolves the logged-in user, runs the session check, and rejects users who are not
 * global admins with 403 before any read or write. Tokens come from GenerateAccessToken, which
 * protects an empty bearer ticket with the application's bearer token format, and are stored
 * through SaveRydAccessToken.
 */
using com.selvenex.services.mppa.api.App_Start;
using com.selvenex.services.mppa.businessLayer.Models.BusinessLogic;
using com.selvenex.services.mppa.businessLayer.Models;
using com.selvenex.services.mppa.datamodel;
using com.selvenex.services.mppa.logger;
using System.Linq;
using System.Net;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Web;
using System.Web.Http;
using static MPPAWebServices.Startup;
using Microsoft.Owin.Security;

namespace com.selvenex.services.mppa.api.Controllers
{
    public class SettingsForAdminController:ApiController
    {
        /// <summary>
        /// Assigned afresh at the start of every action that uses it; no action reads it before
        /// assigning it.
        /// </summary>
        private SettingsForAdminClass _settings;

        [HttpGet]
        [CookieAuthorize]
        public IHttpActionResult GetSettings()
        {
            // The settings object, the user object and the later direct query each get their own
            // MPPAEntities context.
            _settings = new SettingsForAdminClass(new MPPAEntities());
            var users = new UserClass(new MPPAEntities());
            var userModel = users.GetUserLoggedIn();
            // Runs before the role check, so IsGlobalAdmin is only read once the session check has
            // returned without throwing.
            Assets.Utils.CheckSessionValidity(users, userModel);

            //Check if user is globalad
            if (!userModel.IsGlobalAdmin)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Settings/GetRydToken");
                Log.WebAPI.Error("This user is not a global administrator");
                // Throwing HttpResponseException ends the request with 403 before any settings are
                // read.
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            MPPAEntities ctx = new MPPAEntities();
            // Only the first settings row is used. With no row, the method returns an empty model
            // and generates no token.
            SettingsForAdmin settings = ctx.SettingsForAdmins.FirstOrDefault();
            SettingsForAdminModel response = new SettingsForAdminModel();
            if(settings != null)
            {
                if(!string.IsNullOrEmpty(settings.Token))
                {
                    response.Token = settings.Token;
                }
                else
                {
                    // When the stored token is empty, a new one is generated and saved. The model
                    // returned by the save replaces the empty response, so the fields copied below
                    // are added to that saved result.
                    string tokenKey = GenerateAccessToken();
                    response = _settings.SaveRydAccessToken(tokenKey);
                }

                // A status left unset by either branch is reported as Inactive, so a response
                // built from an existing row always carries a status.
                if(response.Status == null)
                {
                    response.Status = StatusEnum.Inactive.ToString();
                }
                // These values come from the row read through ctx before any token save, not from
                // the save result.
                response.CarEWalletUsername = settings.CarEWalletUsername;
                response.CarEWalletPassword = settings.CarEWalletPassword;
                response.SmartLabUserName = settings.SmartLabUserName;
                response.SmartLabPassword = settings.SmartLabPassword;
                response.TWINTUsername = settings.TWINTUsername;
                response.TWINTPassword = settings.TWINTPassword;
                response.SmartlabLogo = settings.SmartlabLogo;
                response.HubjectLogo = settings.HubjectLogo;
            }
            return Ok(response);
        }

        [HttpGet]
        [CookieAuthorize]
        public IHttpActionResult RecreateRydToken()
        {
            // Unlike GetSettings, this replaces any existing token without checking it first. The
            // model returned by the save is sent back as it is.
            _settings = new SettingsForAdminClass(new MPPAEntities());
            var users = new UserClass(new MPPAEntities());
            var userModel = users.GetUserLoggedIn();
            Assets.Utils.CheckSessionValidity(users, userModel);

            //Check if user is globalad
            if (!userModel.IsGlobalAdmin)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Settings/GetRydToken");
                Log.WebAPI.Error("This user is not a global administrator");
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }


            //Generate AccessTokenKey 
            string accessToken = GenerateAccessToken();
            //Save accessTokenKey
            SettingsForAdminModel response = _settings.SaveRydAccessToken(accessToken);
            return Ok(response);
        }

        [HttpPost]
        [CookieAuthorize]
        public IHttpActionResult UpdateCarEWallet(SettingsForAdminModel setting)
        {
            _settings = new SettingsForAdminClass(new MPPAEntities());
            var users = new UserClass(new MPPAEntities());
            var userModel = users.GetUserLoggedIn();
            Assets.Utils.CheckSessionValidity(users, userModel);

            //Check if user is globalad
            if (!userModel.IsGlobalAdmin)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Settings/GetRydToken");
                Log.WebAPI.Error("This user is not a global administrator");
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            // The posted model is handed to the business layer unchanged, and its ResponseObject
            // is returned with HTTP 200 whatever it contains.
            ResponseObject response = _settings.UpdateCarEWallet(setting);

            return Ok(response);

        }

        [HttpPost]
        [CookieAuthorize]
        public IHttpActionResult UpdateSmartlabDetails(SettingsForAdminModel smartlabDetails)
        {
            _settings = new SettingsForAdminClass(new MPPAEntities());
            var users = new UserClass(new MPPAEntities());
            var userModel = users.GetUserLoggedIn();
            Assets.Utils.CheckSessionValidity(users, userModel);

            //Check if user is globalad
            if (!userModel.IsGlobalAdmin)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Settings/UpdateSmartlabDetails");
                Log.WebAPI.Error("This user is not a global administrator");
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            // Only the session and role checks come before this write. The Smartlab fields are
            // passed on as posted.
            ResponseObject response = _settings.UpdateSmartlabDetails(smartlabDetails);

            return Ok(response);

        }

        [HttpPost]
        [CookieAuthorize]
        public IHttpActionResult UpdateTwintDetails(SettingsForAdminModel twintDetails)
        {
            _settings = new SettingsForAdminClass(new MPPAEntities());
            var users = new UserClass(new MPPAEntities());
            var userModel = users.GetUserLoggedIn();
            Assets.Utils.CheckSessionValidity(users, userModel);

            //Check if user is globalad
            if (!userModel.IsGlobalAdmin)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Settings/UpdateTwintDetails");
                Log.WebAPI.Error("This user is not a global administrator");
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            // Same flow as the other update actions, writing the TWINT details through
            // UpdateTwintDetails and returning its result with 200.
            ResponseObject response = _settings.UpdateTwintDetails(twintDetails);

            return Ok(response);

        }

        /// <summary>
        /// Static and independent of the request, so it can be called from any action without
        /// controller state.
        /// </summary>
        public static string GenerateAccessToken()
        {
            // The identity has the Bearer authentication type but no claims, and the properties
            // stay at their defaults, so the token carries no user information.
            var identity = new ClaimsIdentity("Bearer");
            var props = new AuthenticationProperties();
            var ticket = new AuthenticationTicket(identity, props);
            // Protect serializes and protects the ticket with the AccessTokenFormat held by the
            // application's bearer options. The resulting string is therefore in the format that
            // bearer authentication configured with those options reads.
            string protectedTicket = OAuthBearerOptions.AccessTokenFormat.Protect(ticket);
            return protectedTicket;
        }


        [HttpPost]
        [CookieAuthorize]
        public IHttpActionResult UpdateHujectDetails(SettingsForAdminModel hubjectDetails)
        {
            _settings = new SettingsForAdminClass(new MPPAEntities());
            var users = new UserClass(new MPPAEntities());
            var userModel = users.GetUserLoggedIn();
            Assets.Utils.CheckSessionValidity(users, userModel);

            //Check if user is globalad
            if (!userModel.IsGlobalAdmin)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Settings/UpdateSmartlabDetails");
                Log.WebAPI.Error("This user is not a global administrator");
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            // Writes the Hubject details through UpdateHubjectDetails and returns its
            // ResponseObject with 200.
            ResponseObject response = _settings.UpdateHubjectDetails(hubjectDetails);

            return Ok(response);

        }


    }
}
