using System;
using System.Net;
using System.Web;
using System.Web.Http;
using com.selvenex.services.mppa.businessLayer.Models;
using com.selvenex.services.mppa.businessLayer.Models.BusinessLogic;
using com.selvenex.services.mppa.logger;

namespace com.selvenex.services.mppa.api.Assets
{
    /// <summary>
    /// Session checks run by the actions after their authorization attribute: the request's ASP_COOKIE
    /// must be the token of the signed-in user's stored session (saved by LogIn), not yet expired;
    /// otherwise the request ends with 401 Unauthorized.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// The token must be that of the user's website session or of the user's mobile session.
        /// </summary>
        public static void CheckSessionValidity(UserClass users, UserModel user)
        {
            string token = GetToken();
            if (!IsValid(users.GetUserWebSiteSession(user.Id), token) && !IsValid(users.GetUserMobileSession(user.Id), token))
            {
                Refuse("Utils/CheckSessionValidity", token);
            }
        }

        /// <summary>
        /// The token must be that of the user's mobile session.
        /// </summary>
        public static void CheckMobileSessionValidity(UserClass users, UserModel user)
        {
            string token = GetToken();
            if (!IsValid(users.GetUserMobileSession(user.Id), token))
            {
                Refuse("Utils/CheckMobileSessionValidity", token);
            }
        }

        /// <summary>
        /// The token must be that of the user's mobile session, the one the SDK signs in with.
        /// </summary>
        public static void CheckSDKMobileSessionValidity(UserClass users, UserModel user)
        {
            string token = GetToken();
            if (!IsValid(users.GetUserMobileSession(user.Id), token))
            {
                Refuse("Utils/CheckSDKMobileSessionValidity", token);
            }
        }

        private static string GetToken()
        {
            HttpCookie cookie = HttpContext.Current.Request.Cookies["ASP_COOKIE"];
            return cookie == null ? null : cookie.Value;
        }

        private static bool IsValid(SessionModel session, string token)
        {
            return session != null && token != null && session.Token == token && session.ExpirationTime >= DateTime.Now;
        }

        private static void Refuse(string caller, string token)
        {
            Log.WebAPI.Error(@"-----------------------------------------------");
            Log.WebAPI.Error(caller);
            Log.WebAPI.Error(@"The session for token " + token + " has expired");
            throw new HttpResponseException(HttpStatusCode.Unauthorized);
        }
    }
}
