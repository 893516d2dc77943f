using System.Linq;
using System.Security.Claims;
using System.Security.Principal;
using System.Web.Http;
using System.Web.Http.Controllers;
using Microsoft.Owin.Security;
using com.selvenex.services.mppa.datamodel;

namespace com.selvenex.services.mppa.api.App_Start
{
    /// <summary>
    /// Lets a request through when it carries a token that LogIn handed out (cookie ASP_COOKIE),
    /// unaltered and unexpired; the user it names becomes the signed-in user. In the role form the token
    /// must be the one stored for that role: the RYD access token of SettingsForAdmins
    /// (SettingsForAdminController.GenerateAccessToken), the only role token the application makes.
    /// Otherwise the request is refused with 401.
    /// </summary>
    public class CookieAuthorizeAttribute : AuthorizeAttribute
    {
        public CookieAuthorizeAttribute()
        {
        }

        public CookieAuthorizeAttribute(string role)
        {
            Roles = role;
        }

        protected override bool IsAuthorized(HttpActionContext actionContext)
        {
            string token = AuthorizationHelper.GetToken(actionContext);
            AuthenticationTicket ticket = AuthorizationHelper.GetTicket(token);
            if (ticket == null)
            {
                return false;
            }

            if (string.IsNullOrEmpty(Roles))
            {
                if (ticket.Identity.Name == null)
                {
                    return false;
                }

                AuthorizationHelper.SetUser(actionContext, new ClaimsPrincipal(ticket.Identity));
                return true;
            }

            using (MPPAEntities context = new MPPAEntities())
            {
                if (!context.SettingsForAdmins.Any(s => s.Token == token))
                {
                    return false;
                }
            }

            AuthorizationHelper.SetUser(actionContext, new GenericPrincipal(ticket.Identity, new[] { Roles }));
            return true;
        }
    }

    /// <summary>
    /// For the calls of the mobile SDK (api/controllers/v2/...). Those that come before any sign-in
    /// (LogIn, LogInGuest, CheckCode, the forgotten-password calls) go on whatever ASP_COOKIE the client
    /// still sends; the others need a valid token, as in CookieAuthorize, and are refused with 401 otherwise.
    /// A valid token's user becomes the signed-in user.
    /// </summary>
    public class SDKCookieAuthorizeAttribute : AuthorizeAttribute
    {
        private static readonly string[] SignInActions = { "LogIn", "LogInGuest", "CheckCode", "SendForgotPasswordEmailWithCode", "ChangeForgotPassword" };

        protected override bool IsAuthorized(HttpActionContext actionContext)
        {
            AuthenticationTicket ticket = AuthorizationHelper.GetTicket(AuthorizationHelper.GetToken(actionContext));
            if (ticket == null || ticket.Identity.Name == null)
            {
                return SignInActions.Contains(actionContext.ActionDescriptor.ActionName);
            }

            AuthorizationHelper.SetUser(actionContext, new ClaimsPrincipal(ticket.Identity));
            return true;
        }
    }
}
