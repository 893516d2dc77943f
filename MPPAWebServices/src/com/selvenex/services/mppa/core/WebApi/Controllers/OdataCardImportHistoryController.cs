/*
 * Exposes two OData actions on card imports, both behind the session and permission check.
 * GetCardImportHistories requires "Mandators/View". It limits non-global-admin users to their
 * mandator's import histories, applies the client's OData query without $select and $expand, and
 * maps the rows through CardImportHistoryClass. GetMessageImport is a POST that requires
 * "Cards/View" and returns the import message details for the GUID sent in the body.
 */
using System.Linq;
using System.Web.Http;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Query;
using Microsoft.AspNet.OData.Routing;
using datamodel = com.selvenex.services.mppa.datamodel;
using com.selvenex.services.mppa.businessLayer.Models.BusinessLogic;
using com.selvenex.services.mppa.businessLayer.Models;
using System.Collections.Generic;
using com.selvenex.services.mppa.api.App_Start;
using System.Net;
using com.selvenex.services.mppa.logger;
using com.selvenex.services.mppa.api.Assets;

namespace com.selvenex.services.mppa.core.WebApi.Controllers
{
    /// <summary>
    /// With no route prefix, each action's ODataRoute template is its full route name.
    /// </summary>
    public class OdataCardImportHistoryController : ODataController
    {
        /// <summary>
        /// Reassigned at the start of each action, so neither action depends on state left by the
        /// other.
        /// </summary>
        private CardImportHistoryClass _cardImportHistory;

        [CookieAuthorize]
        [ODataRoute("CardImportHistories")]
        public IHttpActionResult GetCardImportHistories(ODataQueryOptions<datamodel.CardImportHistory> options)
        {
            // One context is shared by the history class, the user lookup and the query, so the
            // mapping at the end runs against the same context that built the query.
            datamodel.MPPAEntities _entities = new datamodel.MPPAEntities();
            _cardImportHistory = new CardImportHistoryClass(_entities);
            UserClass _users = new UserClass(_entities);
            UserModel _user = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, _user);
            System.Collections.Generic.List<string> _userPermission = _users.GetUserPermissions(_user.Id);
            // This action checks the "Mandators/View" permission, not "Cards/View". Users lacking
            // it are logged and get 403.
            if (!_userPermission.Contains("Mandators/View"))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("OdataCardImportHistory/GetCardImportHistories");
                Log.WebAPI.Error("Invalid permissions for user: " + _user.UserName + " - " + _user.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }
            
            IQueryable<datamodel.CardImportHistory> histories = _entities.CardImportHistories.AsQueryable();
            if (!_user.IsGlobalAdmin)
            {
                // Applied before the client options so that a client $filter cannot reach other
                // mandators' histories.
                histories = histories.Where(h => h.MandatorGuid == _user.MandatorGuid);
            }
            // Select and Expand are passed as options to ignore, so the result stays IQueryable of
            // CardImportHistory and the cast below succeeds.
            IQueryable results = options.ApplyTo(histories, AllowedQueryOptions.Select | AllowedQueryOptions.Expand);
            IQueryable<datamodel.CardImportHistory> query = results as IQueryable<datamodel.CardImportHistory>;

            List<CardImportHistoryModel> _cardImportHistoryList = _cardImportHistory.GetCardImportHistories(query);
            return Ok(_cardImportHistoryList);
        }

        /// <summary>
        /// A POST on the CardImportDetails route that takes the GUID in the request body rather
        /// than from the URL.
        /// </summary>
        [CookieAuthorize]
        [ODataRoute("CardImportDetails")]
        [EnableQuery]
        [HttpPost]
        public IHttpActionResult GetMessageImport(GuidModel GuidModel)
        {
            _cardImportHistory = new CardImportHistoryClass(new datamodel.MPPAEntities());
            UserClass _users = new UserClass(new datamodel.MPPAEntities());
            UserModel _user = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, _user);
            System.Collections.Generic.List<string> _userPermission = _users.GetUserPermissions(_user.Id);
            // Gated on "Cards/View", unlike the history listing above. Users without it are logged
            // and answered with 403.
            if (!_userPermission.Contains("Cards/View"))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("OdataCardImportHistory/GetCardImportHistories");
                Log.WebAPI.Error("Invalid permissions for user: " + _user.UserName + " - " + _user.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }
            // The lookup takes only the ModelGuid from the posted model and does not apply the
            // mandator restriction used by the listing.
            MandatorDetailsModel results = _cardImportHistory.GetCardImportMessage(GuidModel.ModelGuid);

            return Ok(results);
        }
    }
}
