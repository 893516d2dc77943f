/*
 * Manages third-party records through OData: list, create, update and delete, each limited to
 * global administrators. Every action builds its own UserClass and ThirdPartyClass over fresh
 * MPPAEntities contexts and resolves the logged-in user. It then runs the session check and
 * refuses anyone whose IsGlobalAdmin is not true with a 403. Post and Put validate the bound
 * ThirdPartyModel first and answer 400 before any user lookup. Results from ThirdPartyClass go
 * back with 200.
 */
using System;
using System.Linq;
using System.Net;
using System.Web.Http;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Query;
using Microsoft.AspNet.OData.Routing;
using com.selvenex.services.mppa.api.App_Start;
using com.selvenex.services.mppa.businessLayer.Models;
using com.selvenex.services.mppa.businessLayer.Models.BusinessLogic;
using com.selvenex.services.mppa.businessLayer.Models.Models;
using com.selvenex.services.mppa.datamodel;
using com.selvenex.services.mppa.datamodel.UnitOfWork;
using com.selvenex.services.mppa.logger;
using Newtonsoft.Json;

namespace com.selvenex.services.mppa.api.Controllers
{
    [ODataRoutePrefix("ThirdParties")]
    public class OdataThirdPartyController : ODataController
    {
        /// <summary>
        /// Both fields are reassigned at the start of each action, so nothing is kept between
        /// requests.
        /// </summary>
        private UserClass _users;
        private ThirdPartyClass _thirdParty;


        [CookieAuthorize]
        [ODataRoute]
        public IHttpActionResult GetThirdParties(ODataQueryOptions<ThirdParty> options)
        {
            _users = new UserClass(new MPPAEntities());
            UserModel userLogged = _users.GetUserLoggedIn();

            Assets.Utils.CheckSessionValidity(_users, userLogged);

            // Only a flag equal to true passes. Anything else logs the user name and id and throws
            // a 403 HttpResponseException, which Web API returns as Forbidden.
            if (userLogged.IsGlobalAdmin != true)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("ThirdParties/GetThirdParties");
                Log.WebAPI.Error("Invalid permissions for user: " + userLogged.UserName + " - " + userLogged.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            // The list query runs on this context, which is also handed to ThirdPartyClass, while
            // UserClass above uses a separate one.
            var mppaEntities = new MPPAEntities();

            _thirdParty = new ThirdPartyClass(mppaEntities);

            // Client options are added here. $select and $expand are left out so the rows keep
            // their type for the cast below.
            var queryResults = options.ApplyTo(mppaEntities.ThirdParties.AsQueryable(), AllowedQueryOptions.Select | AllowedQueryOptions.Expand);

            var queryResultAsync = queryResults as IQueryable<ThirdParty>;

            var thirdParties = _thirdParty.GetThirdParties(queryResultAsync);

            return Ok(thirdParties);
        }

        [CookieAuthorize]
        [ODataRoute("({guid})")]
        public IHttpActionResult DeleteThirdParty([FromODataUri] Guid guid)
        {
            _users = new UserClass(new MPPAEntities());
            _thirdParty = new ThirdPartyClass(new MPPAEntities());

            UserModel userLogged = _users.GetUserLoggedIn();

            Assets.Utils.CheckSessionValidity(_users, userLogged);

            if (userLogged.IsGlobalAdmin != true)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("ThirdParties/GetThirdParties");
                Log.WebAPI.Error("Invalid permissions for user: " + userLogged.UserName + " - " + userLogged.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            // DeleteThirdParty's response is returned with 200 whatever it reports, so the caller
            // reads the body to learn the outcome.
            var response = _thirdParty.DeleteThirdParty(guid);

            return Ok(response);
        }

        [CookieAuthorize]
        [ODataRoute]
        public IHttpActionResult Post([FromBody]ThirdPartyModel thirdparty)
        {
            // Validation runs before the login lookup, so a malformed body yields 400 even for a
            // caller who is not a global administrator.
            if (!ModelState.IsValid)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("OdataThirdParty/Post");
                Log.WebAPI.Error("Invalid ModelState");
                // Every error of every model-state entry is logged on its own line. The whole
                // ModelState is then sent back as the 400 body.
                foreach (System.Web.Http.ModelBinding.ModelState modelState in ModelState.Values)
                {
                    foreach (System.Web.Http.ModelBinding.ModelError error in modelState.Errors)
                    {
                        Log.WebAPI.Error(error.ErrorMessage);
                    }
                }

                return BadRequest(ModelState);
            }

            _users = new UserClass(new MPPAEntities());
            _thirdParty = new ThirdPartyClass(new MPPAEntities());

            UserModel userLogged = _users.GetUserLoggedIn();

            Assets.Utils.CheckSessionValidity(_users, userLogged);

            if (userLogged.IsGlobalAdmin != true)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("ThirdParties/GetThirdParties");
                Log.WebAPI.Error("Invalid permissions for user: " + userLogged.UserName + " - " + userLogged.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            // AddThirdParty receives the validated model, and its ResponseObject goes back with
            // 200.
            var response = _thirdParty.AddThirdParty(thirdparty);

            return Ok(response);
        }

        [CookieAuthorize]
        [ODataRoute("({guid})")]
        public IHttpActionResult Put([FromODataUri] Guid guid, [FromBody]ThirdPartyModel thirdparty)
        {
            // Put keeps the same order as Post: model validation first, then the session check,
            // then the global-admin check.
            if (!ModelState.IsValid)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("OdataThirdParty/Put");
                Log.WebAPI.Error("Invalid ModelState");
                foreach (System.Web.Http.ModelBinding.ModelState modelState in ModelState.Values)
                {
                    foreach (System.Web.Http.ModelBinding.ModelError error in modelState.Errors)
                    {
                        Log.WebAPI.Error(error.ErrorMessage);
                    }
                }

                return BadRequest(ModelState);
            }

            _users = new UserClass(new MPPAEntities());
            _thirdParty = new ThirdPartyClass(new MPPAEntities());

            UserModel userLogged = _users.GetUserLoggedIn();

            Assets.Utils.CheckSessionValidity(_users, userLogged);

            if (userLogged.IsGlobalAdmin != true)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("ThirdParties/GetThirdParties");
                Log.WebAPI.Error("Invalid permissions for user: " + userLogged.UserName + " - " + userLogged.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            // The key comes from the URL, not from the model, and both are passed on to
            // UpdateThirdParty.
            var response = _thirdParty.UpdateThirdParty(guid, thirdparty);

            return Ok(response);
        }
    }
}
