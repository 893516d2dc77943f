/*
 * Serves CardSystemTypes: a paged list of all card system types, and the system type belonging to
 * a given card. Both actions require only a logged-in user whose session passes
 * Utils.CheckSessionValidity. No permission string or mandator comparison is applied, unlike the
 * other card controllers.
 */
using com.selvenex.services.mppa.businessLayer.Models;
using com.selvenex.services.mppa.businessLayer.Models.BusinessLogic;
using System;
using System.Linq;
using System.Web.Http;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Query;
using Microsoft.AspNet.OData.Routing;
using com.selvenex.services.mppa.api.App_Start;
using com.selvenex.services.mppa.api.Assets;

namespace com.selvenex.services.mppa.core.WebApi.Controllers
{
    [ODataRoutePrefix("CardSystemTypes")]
    public class OdataCardSystemTypeController : ODataController
    {
        private CardClass _cards;

        [CookieAuthorize]
        [ODataRoute]
        [EnableQuery(PageSize=5, AllowedQueryOptions = AllowedQueryOptions.All)]
        public IHttpActionResult GetCardSystemTypes()
        {
            _cards = new CardClass(new datamodel.MPPAEntities());
            UserClass _users = new UserClass(new datamodel.MPPAEntities());
            UserModel _user = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, _user);

            // Wrapped with AsQueryable so EnableQuery can compose the client's options onto the
            // returned sequence.
            IQueryable<CardSystemTypeModel> _cardSystemTypesList = _cards.GetCardSystemTypes().AsQueryable();
            return Ok(_cardSystemTypesList);
        }

        [CookieAuthorize]
        [ODataRoute("({key})")]
        [EnableQuery]
        public CardSystemTypeModel GetCardSystemTypeByCardGuid([FromODataUri] Guid key)
        {
            _cards = new CardClass(new datamodel.MPPAEntities());
            UserClass _users = new UserClass(new datamodel.MPPAEntities());
            UserModel _user = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, _user);

            CardSystemTypeModel _cardSystemType = _cards.GetCardSystemTypeByCardGuid(key);
            return _cardSystemType;
        }
    }
}
