using System;
using System.Linq;
using System.Net.Http;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Http.Controllers;
using Microsoft.Owin.Security;
using MPPAWebServices;

namespace com.selvenex.services.mppa.api.App_Start
{
    /// <summary>
    /// What the authorization attributes share: reading the caller's token or credentials and setting
    /// the signed-in user that UserClass.GetUserLoggedIn and the controllers read.
    /// </summary>
    internal static class AuthorizationHelper
    {
        public const string CookieName = "ASP_COOKIE";

        /// <summary>
        /// The value of the request's ASP_COOKIE, or null.
        /// </summary>
        public static string GetToken(HttpActionContext actionContext)
        {
            var cookie = actionContext.Request.Headers.GetCookies(CookieName).FirstOrDefault();
            return cookie == null ? null : cookie[CookieName].Value;
        }

        /// <summary>
        /// The ticket of a token made by Startup.OAuthBearerOptions, or null when there is none or it is
        /// altered or expired.
        /// </summary>
        public static AuthenticationTicket GetTicket(string token)
        {
            return string.IsNullOrEmpty(token) ? null : Startup.OAuthBearerOptions.AccessTokenFormat.Unprotect(token);
        }

        /// <summary>
        /// The user name and password of an "Authorization: Basic" header, or null.
        /// </summary>
        public static string[] GetBasicCredentials(HttpActionContext actionContext)
        {
            var authorization = actionContext.Request.Headers.Authorization;
            if (authorization == null || authorization.Scheme != "Basic" || authorization.Parameter == null)
            {
                return null;
            }

            try
            {
                string credentials = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Parameter));
                int separator = credentials.IndexOf(':');
                return separator < 0 ? null : new[] { credentials.Substring(0, separator), credentials.Substring(separator + 1) };
            }
            catch (FormatException)
            {
                return null;
            }
        }

        public static void SetUser(HttpActionContext actionContext, IPrincipal principal)
        {
            actionContext.RequestContext.Principal = principal;
            Thread.CurrentPrincipal = principal;
            HttpContext.Current.User = principal;
        }
    }
}
