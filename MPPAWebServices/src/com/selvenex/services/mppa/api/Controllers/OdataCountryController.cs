/*
 * Serves the OData "Countries" collection: after confirming the caller's session through UserClass
 * and Utils.CheckSessionValidity, it returns every country from CountryClass.
 */
using com.selvenex.services.mppa.api.App_Start;
using com.selvenex.services.mppa.api.Assets;
using com.selvenex.services.mppa.businessLayer.Models;
using com.selvenex.services.mppa.businessLayer.Models.BusinessLogic;
using com.selvenex.services.mppa.datamodel;
using System.Collections.Generic;
using System.Web;
using System.Web.Http;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Query;
using Microsoft.AspNet.OData.Routing;
using log4net;

namespace com.selvenex.services.mppa.api.Controllers
{
    [ODataRoutePrefix("Countries")]
    public class OdataCountryController : ODataController
    {
        CountryClass _country;

        [CookieAuthorize]
        [ODataRoute]
        public IHttpActionResult GetCountries()
        {
            _country = new CountryClass(new MPPAEntities());
            UserClass _users = new UserClass(new MPPAEntities());
            UserModel currentUser = _users.GetUserLoggedIn();

            // The session check runs before the countries are loaded, so whatever it does with an
            // invalid session happens before any data is read.
            Utils.CheckSessionValidity(_users, currentUser);

            List<CountryModel> countries = _country.GetCountries();

            return Ok(countries);
        }

    }
}
