using System;
using System.Linq;
using System.Security.Principal;
using System.Web.Http;
using System.Web.Http.Controllers;
using com.selvenex.services.mppa.datamodel;

namespace com.selvenex.services.mppa.api.App_Start
{
    /// <summary>
    /// For the TWINT web shop's calls: the ASP_COOKIE that TWINTController.SaveSessionToContext set
    /// must be the WebShopSessionID of a TWINTSessions row whose web-shop session has not expired.
    /// That session ID becomes the signed-in user's name; else 401.
    /// </summary>
    public class TWINTWebShopSessionAuthorizeAttribute : AuthorizeAttribute
    {
        protected override bool IsAuthorized(HttpActionContext actionContext)
        {
            string sessionId = AuthorizationHelper.GetToken(actionContext);
            if (string.IsNullOrEmpty(sessionId))
            {
                return false;
            }

            DateTime now = DateTime.UtcNow;
            using (MPPAEntities context = new MPPAEntities())
            {
                if (!context.TWINTSessions.Any(s => s.WebShopSessionID == sessionId && s.ExpirationWebShopTime >= now))
                {
                    return false;
                }
            }

            AuthorizationHelper.SetUser(actionContext, new GenericPrincipal(new GenericIdentity(sessionId, "TWINT"), null));
            return true;
        }
    }

    /// <summary>
    /// For the TWINT receipt page's calls: the ASP_COOKIE that TWINTController.SaveReceiptSessionToContext
    /// set must be the ReceiptSessionID of a TWINTSessions row whose receipt session has not expired.
    /// That session ID becomes the signed-in user's name; else 401.
    /// </summary>
    public class TWINTReceiptSessionAuthorizeAttribute : AuthorizeAttribute
    {
        protected override bool IsAuthorized(HttpActionContext actionContext)
        {
            string sessionId = AuthorizationHelper.GetToken(actionContext);
            if (string.IsNullOrEmpty(sessionId))
            {
                return false;
            }

            DateTime now = DateTime.UtcNow;
            using (MPPAEntities context = new MPPAEntities())
            {
                if (!context.TWINTSessions.Any(s => s.ReceiptSessionID == sessionId && s.ExpirationReceiptTime >= now))
                {
                    return false;
                }
            }

            AuthorizationHelper.SetUser(actionContext, new GenericPrincipal(new GenericIdentity(sessionId, "TWINT"), null));
            return true;
        }
    }
}
