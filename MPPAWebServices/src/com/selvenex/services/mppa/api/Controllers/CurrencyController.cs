/*
 * Handles an authorized GET that returns the currency list: it looks up the logged-in user, runs
 * the session check, then loads currencies through a separate entities context and returns them
 * with an OK result.
 */
using com.selvenex.services.mppa.api.App_Start;
using com.selvenex.services.mppa.businessLayer.Models.BusinessLogic;
using System.Web.Http;

namespace com.selvenex.services.mppa.api.Controllers
{
    public class CurrencyController : ApiController
    {
        private CurrencyClass _currencies;

        [CookieAuthorize]
        public IHttpActionResult Get()
        {
            UserClass userClass = new UserClass(new datamodel.MPPAEntities());
            var loggedUser = userClass.GetUserLoggedIn();
            // The session check runs before the currency query, so if it throws, no currencies are
            // loaded.
            Assets.Utils.CheckSessionValidity(userClass, loggedUser);
            _currencies = new CurrencyClass(new datamodel.MPPAEntities());
            var currencies = _currencies.GetCurrencies();

            return Ok(currencies);
        }
    }
}
