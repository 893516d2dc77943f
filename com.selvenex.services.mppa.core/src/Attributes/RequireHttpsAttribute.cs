/*
 * Web API authorization filter that rejects any request whose URI scheme is not https with a 403
 * response and passes secure requests on to the base filter.
 */
namespace com.selvenex.services.mppa.core.Attributes
{
    #region Using Directives

    using System;
    using System.Net;
    using System.Net.Http;
    using System.Web.Http.Controllers;
    using System.Web.Http.Filters;

    #endregion Using Directives

    public class RequireHttpsAttribute : AuthorizationFilterAttribute
    {
        public override void OnAuthorization(HttpActionContext actionContext)
        {
            if (actionContext.Request.RequestUri.Scheme != Uri.UriSchemeHttps)
            {
                // Setting Response short-circuits the pipeline, so the action never runs.
                actionContext.Response = new HttpResponseMessage(HttpStatusCode.Forbidden)
                {
                    ReasonPhrase = "HTTPS Required"
                };
            }
            else
            {
                base.OnAuthorization(actionContext);
            }
        }
    }
}
