/*
 * Serves an OData GET under the CardsFilter prefix that returns cards as CardModel objects. It
 * first resolves the logged-in user, runs the session check and requires the "Cards/View"
 * permission. Users who are not global admins are then restricted to their own mandator's cards.
 * The client's OData query is applied with $select and $expand skipped, and the result is mapped
 * by CardClass.
 */
using System;
using System.Linq;
using System.Web.Http;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Query;
using Microsoft.AspNet.OData.Routing;
using com.selvenex.services.mppa.businessLayer.Models.BusinessLogic;
using com.selvenex.services.mppa.businessLayer.Models;
using datamodel = com.selvenex.services.mppa.datamodel;
using System.Collections.Generic;
using com.selvenex.services.mppa.api.App_Start;
using com.selvenex.services.mppa.api.Assets;
using com.selvenex.services.mppa.logger;
using System.Net;

namespace com.selvenex.services.mppa.core.WebApi.Controllers
{
    [ODataRoutePrefix("CardsFilter")]
    public class OdataCardFilterController : ODataController
    {
        /// <summary>
        /// Assigned anew on each call to GetCards, over the same context that builds the query it
        /// later maps.
        /// </summary>
        private CardClass _cards;

        [CookieAuthorize]
        [ODataRoute]
        public IHttpActionResult GetCards(ODataQueryOptions<datamodel.Card> options)
        {
            datamodel.MPPAEntities _entities = new datamodel.MPPAEntities();
            UserClass _users = new UserClass(new datamodel.MPPAEntities());
            UserModel _user = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, _user);
            System.Collections.Generic.List<string> _userPermission = _users.GetUserPermissions(_user.Id);
            // Without the permission, the request is logged and answered with 403 Forbidden before
            // any card data is queried.
            if (!_userPermission.Contains("Cards/View"))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("OdataCardFilter/GetCards");
                Log.WebAPI.Error("Invalid permissions for user: " + _user.UserName + " - " + _user.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }
            _cards = new CardClass(_entities);

            IQueryable<datamodel.Card> cards = _entities.Cards.AsQueryable();
            if (!_user.IsGlobalAdmin)
            {
                // The mandator filter is added before the client query options, so client-supplied
                // filters can only narrow this set.
                cards = cards.Where(c => c.MandatorGuid == _user.MandatorGuid);
            }
            // The flags name options for ApplyTo to skip, so $select and $expand are not applied.
            // This keeps the element type as Card; with a projection, the cast below would yield
            // null.
            IQueryable results = options.ApplyTo(cards, AllowedQueryOptions.Select | AllowedQueryOptions.Expand);
            IQueryable<datamodel.Card> query = results as IQueryable<datamodel.Card>;

            List<CardModel> _cardList = _cards.MapToCardModel(query);
            return Ok(_cardList);
        }
    }
}
