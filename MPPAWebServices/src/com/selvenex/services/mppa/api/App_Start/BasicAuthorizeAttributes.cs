using System.Linq;
using System.Security.Principal;
using System.Web.Http;
using System.Web.Http.Controllers;
using com.selvenex.services.mppa.datamodel;

namespace com.selvenex.services.mppa.api.App_Start
{
    /// <summary>
    /// For an integrator's calls (ThirdPartyController): the "Authorization: Basic" user name and
    /// password must be those of a row of ThirdParties, which becomes the signed-in user; else 401.
    /// </summary>
    public class ThirdPartyAuthorizationAttribute : AuthorizeAttribute
    {
        protected override bool IsAuthorized(HttpActionContext actionContext)
        {
            string[] credentials = AuthorizationHelper.GetBasicCredentials(actionContext);
            if (credentials == null)
            {
                return false;
            }

            string username = credentials[0], password = credentials[1];
            using (MPPAEntities context = new MPPAEntities())
            {
                if (!context.ThirdParties.Any(t => t.Username == username && t.Password == password))
                {
                    return false;
                }
            }

            AuthorizationHelper.SetUser(actionContext, new GenericPrincipal(new GenericIdentity(username, "Basic"), null));
            return true;
        }
    }

    /// <summary>
    /// For Car eWallet's calls (CarEWalletController.GetStations): the "Authorization: Basic" user
    /// name and password must be the Car eWallet ones of SettingsForAdmins; else 401.
    /// </summary>
    public class UsernamePasswordAuthorizeAttribute : AuthorizeAttribute
    {
        protected override bool IsAuthorized(HttpActionContext actionContext)
        {
            SettingsForAdmin settings;
            using (MPPAEntities context = new MPPAEntities())
            {
                settings = context.SettingsForAdmins.FirstOrDefault();
            }

            return settings != null && BasicCredentialsMatch(actionContext, settings.CarEWalletUsername, settings.CarEWalletPassword);
        }

        /// <summary>
        /// Whether the request's Basic credentials are the given, set ones; if so that user is signed in.
        /// </summary>
        internal static bool BasicCredentialsMatch(HttpActionContext actionContext, string username, string password)
        {
            string[] credentials = AuthorizationHelper.GetBasicCredentials(actionContext);
            if (credentials == null || string.IsNullOrEmpty(username) || credentials[0] != username || credentials[1] != password)
            {
                return false;
            }

            AuthorizationHelper.SetUser(actionContext, new GenericPrincipal(new GenericIdentity(username, "Basic"), null));
            return true;
        }
    }

    /// <summary>
    /// For TWINT's check-in notice (TWINTController.CheckinNotify): the "Authorization: Basic" user
    /// name and password must be the TWINT ones of SettingsForAdmins; else 401.
    /// </summary>
    public class TWINTAuthorizationAttribute : AuthorizeAttribute
    {
        protected override bool IsAuthorized(HttpActionContext actionContext)
        {
            SettingsForAdmin settings;
            using (MPPAEntities context = new MPPAEntities())
            {
                settings = context.SettingsForAdmins.FirstOrDefault();
            }

            return settings != null && UsernamePasswordAuthorizeAttribute.BasicCredentialsMatch(actionContext, settings.TWINTUsername, settings.TWINTPassword);
        }
    }
}
