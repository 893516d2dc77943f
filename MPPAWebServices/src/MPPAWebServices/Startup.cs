using System.Web.Configuration;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin.Security.DataHandler;
using Microsoft.Owin.Security.OAuth;

namespace MPPAWebServices
{
    public partial class Startup
    {
        /// <summary>
        /// The bearer token format: LogIn and SettingsForAdmin make tokens with it, the authorization
        /// attributes read them back. Tokens are signed with the appSetting TokenSigningKey.
        /// </summary>
        public static OAuthBearerAuthenticationOptions OAuthBearerOptions { get; private set; }

        /// <summary>
        /// Called once from Application_Start: sets the token format and the Identity managers that each
        /// request's GetOwinContext() hands out.
        /// </summary>
        public static void ConfigureAuth()
        {
            OwinContextExtensions.CreatePerOwinContext<ApplicationUserManager>(ApplicationUserManager.Create);
            OwinContextExtensions.CreatePerOwinContext<ApplicationSignInManager>(ApplicationSignInManager.Create);

            OAuthBearerOptions = new OAuthBearerAuthenticationOptions
            {
                AccessTokenFormat = new TicketDataFormat(WebConfigurationManager.AppSettings["TokenSigningKey"])
            };
        }
    }
}
