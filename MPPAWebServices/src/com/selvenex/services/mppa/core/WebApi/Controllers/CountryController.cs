/*
 * Serves the country list to the mandator add and edit screens. Both actions read the same data
 * from CountryClass.GetCountries and differ only in the permission they demand after the session
 * step. Adding needs "Mandators/Add", while editing accepts either "Mandators/Update" or
 * "Mandators/View". A user lacking the permission gets 403 Forbidden and a log entry naming the
 * action and the user.
 */
using com.selvenex.services.mppa.api.App_Start;
using com.selvenex.services.mppa.api.Assets;
using com.selvenex.services.mppa.businessLayer.Models.BusinessLogic;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Web.Http;

namespace com.selvenex.services.mppa.core.WebApi.Controllers
{
    public class CountryController : ApiController
    {
        private CountryClass _countries;

        [HttpGet]
        [CookieAuthorize]
        public List<businessLayer.Models.CountryModel> GetCountriesForAddMandator()
        {
            _countries = new CountryClass(new datamodel.MPPAEntities());
            var userClass = new UserClass(new datamodel.MPPAEntities());
            businessLayer.Models.UserModel user = userClass.GetUserLoggedIn();
            api.Assets.Utils.CheckSessionValidity(userClass, user);
            var userPermissions = userClass.GetUserPermissions(user.Id);
            // The country list is returned only inside this branch. The else branch always throws,
            // so a user without the permission never receives the list.
            if (userPermissions.Contains("Mandators/Add"))
            {
                return _countries.GetCountries();
            }
            else
            {
                logger.Log.WebAPI.Error("-----------------------------------------------");
                logger.Log.WebAPI.Error("Country/GetCountriesForAddMandator");
                logger.Log.WebAPI.Error("Invalid permissions for user: " + user.UserName + " - " + user.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }
        }

        /// <summary>
        /// This action has no verb attribute, so Web API's naming convention maps the Get-prefixed
        /// method to HTTP GET.
        /// </summary>
        [CookieAuthorize]
        public List<businessLayer.Models.CountryModel> GetCountriesForEditMandator()
        {
            _countries = new CountryClass(new datamodel.MPPAEntities());
            var userClass = new UserClass(new datamodel.MPPAEntities());
            businessLayer.Models.UserModel user = userClass.GetUserLoggedIn();
            api.Assets.Utils.CheckSessionValidity(userClass, user);
            var userPermissions = userClass.GetUserPermissions(user.Id);
            // View alone is enough, so read-only users of the edit screen can still load the
            // countries.
            if (userPermissions.Contains("Mandators/Update") || userPermissions.Contains("Mandators/View"))
            {
                return _countries.GetCountries();
            }
            else
            {
                logger.Log.WebAPI.Error("-----------------------------------------------");
                logger.Log.WebAPI.Error("Country/GetCountriesForEditMandator");
                logger.Log.WebAPI.Error("Invalid permissions for user: " + user.UserName + " - " + user.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }
        }
    }
}
