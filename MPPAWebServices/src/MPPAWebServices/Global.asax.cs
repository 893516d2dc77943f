using System.Web;
using System.Web.Http;

namespace MPPAWebServices
{
    /// <summary>
    /// The application's start: logging from Web.config, sign-in, then the Web API routes.
    /// </summary>
    public class WebApiApplication : HttpApplication
    {
        protected void Application_Start()
        {
            log4net.Config.XmlConfigurator.Configure();
            Startup.ConfigureAuth();
            GlobalConfiguration.Configure(WebApiConfig.Register);
        }
    }
}
