/*
 * Serves mandator records over OData: listing all mandators, fetching one by key, adding one and
 * editing one. Each action resolves the logged-in user through UserClass, checks the session, then
 * checks a permission string. A missing permission is logged and answered with 403. Users who are
 * not global admins only ever see or change the mandator whose Guid matches their own
 * MandatorGuid. After an add or edit, the card import service is asked to refresh its file
 * watchers, and a failure there is logged without failing the request.
 */
using com.selvenex.services.mppa.api.App_Start;
using com.selvenex.services.mppa.api.Assets;
using com.selvenex.services.mppa.api.CardImportService;
using com.selvenex.services.mppa.businessLayer.Models;
using com.selvenex.services.mppa.businessLayer.Models.BusinessLogic;
using com.selvenex.services.mppa.datamodel;
using com.selvenex.services.mppa.logger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Web.Http;
using System.Web.Http.ModelBinding;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Query;
using Microsoft.AspNet.OData.Routing;

namespace com.selvenex.services.mppa.core.WebApi.Controllers
{
    [ODataRoutePrefix("Mandators")]
    public class OdataMandatorController : ODataController
    {
        /// <summary>
        /// Assigned anew at the start of every action before any use, so no action relies on a
        /// value left by another call.
        /// </summary>
        private MandatorClass _mandators;

        [CookieAuthorize]
        [ODataRoute]
        public IHttpActionResult GetMandators(ODataQueryOptions<Mandator> options)
        {
            // Kept in a local because the global-admin branch queries entities.Mandators directly,
            // on the same context that MandatorClass receives.
            var entities = new MPPAEntities();
            _mandators = new MandatorClass(entities);
            // UserClass gets its own separate context, independent of the one used for mandator
            // queries.
            var userLogic = new UserClass(new MPPAEntities());
            var userLoggedIn = userLogic.GetUserLoggedIn();
            // Runs before userLoggedIn.Id is used to load permissions.
            Utils.CheckSessionValidity(userLogic, userLoggedIn);
            var permissions = userLogic.GetUserPermissions(userLoggedIn.Id);

            if (!permissions.Contains("Mandators/View"))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("OdataMandator/GetMandators");
                Log.WebAPI.Error("Invalid permissions for user: " + userLoggedIn.UserName + " - " + userLoggedIn.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            // A non-global admin gets a one-element list holding only their own mandator. The
            // OData options are not applied in this branch, so any $filter or paging in the
            // request has no effect here.
            if (!userLoggedIn.IsGlobalAdmin)
            {
                var returnMandatorList = new List<MandatorModel>();
                var singleMandator = _mandators.GetMandator(userLoggedIn.MandatorGuid);
                returnMandatorList.Add(singleMandator);
                return Ok(returnMandatorList.AsQueryable());
            }
            else
            {
                // Select and Expand are passed as the options to skip, so $filter, $orderby, $top
                // and $skip still apply. Because of that, the element type stays Mandator rather
                // than a projected wrapper, which the cast on the next line depends on.
                var query = options.ApplyTo(entities.Mandators.AsQueryable(), AllowedQueryOptions.Select | AllowedQueryOptions.Expand);
                // The as-cast yields null if the applied query no longer has Mandator elements.
                var mandatorQuery = query as IQueryable<Mandator>;
                var mandatorResult = _mandators.MapToMandatorModel(mandatorQuery);
                return Ok(mandatorResult);
            }
        }

        [CookieAuthorize]
        [ODataRoute]
        public IHttpActionResult AddMandator([FromBody] MandatorModel newMandator)
        {
            // Validation runs before the session and permission checks, so a malformed body gets
            // 400 with every model error logged before any user lookup.
            if (!ModelState.IsValid)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("OdataMandator/AddMandator");
                Log.WebAPI.Error("Invalid ModelState");
                foreach (var item in ModelState.Values)
                    foreach (var item2 in item.Errors)
                        Log.WebAPI.Error(item2.ErrorMessage);

                return BadRequest(ModelState);
            }

            _mandators = new MandatorClass(new MPPAEntities());
            var userLogic = new UserClass(new MPPAEntities());
            var userLoggedIn = userLogic.GetUserLoggedIn();
            Utils.CheckSessionValidity(userLogic, userLoggedIn);
            var permissions = userLogic.GetUserPermissions(userLoggedIn.Id);

            if (!permissions.Contains("Mandators/Add"))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("OdataMandator/AddMandator");
                Log.WebAPI.Error("Invalid permissions for user: " + userLoggedIn.UserName + " - " + userLoggedIn.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            // Replaced by the result of AddMandator. The initial empty object is returned only if
            // that call returns it.
            var response = new ResponseObject();

            // Any exception from AddMandator is turned into a 403 response. The exception's own
            // message is not logged.
            try
            {
                response = _mandators.AddMandator(newMandator);
            }
            catch (Exception)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("OdataMandator/AddMandator");
                Log.WebAPI.Error("Invalid email bodies");
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            try
            {
                // Runs only after the mandator was stored. The returned task is not awaited, so
                // the info line below records that the call was started rather than that it
                // finished.
                var client = new CardImportServiceClient();
                client.UpdateCardImportFileWatchersAsync();
                Log.FileImport.Info("-----------------------------------------------");
                Log.FileImport.Info("The director was created");
            }
            catch (Exception ex)
            {
                Log.FileImport.Info("-----------------------------------------------");
                Log.FileImport.Info("OdataMandator/AddMandator");
                Log.FileImport.Info("MPPAService could not be found. The director for the inserted mandator was not created!");
                Log.FileImport.Info(ex.Message);
            }

            return Ok(response);
        }

        [HttpPut]
        [CookieAuthorize]
        [ODataRoute]
        public IHttpActionResult EditMandator([FromBody] MandatorModel mandatorModel)
        {
            if (!ModelState.IsValid)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("OdataMandator/EditMandator");
                Log.WebAPI.Error("Invalid ModelState");
                foreach (var item in ModelState.Values)
                    foreach (var item2 in item.Errors)
                        Log.WebAPI.Error(item2.ErrorMessage);

                return BadRequest(ModelState);
            }

            // As in AddMandator, the model is validated before the user is looked up.
            _mandators = new MandatorClass(new MPPAEntities());
            var userLogic = new UserClass(new MPPAEntities());
            var userLoggedIn = userLogic.GetUserLoggedIn();
            Utils.CheckSessionValidity(userLogic, userLoggedIn);
            var permissions = userLogic.GetUserPermissions(userLoggedIn.Id);

            if (!permissions.Contains("Mandators/Update"))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("OdataMandator/EditMandator");
                Log.WebAPI.Error("Invalid permissions for user: " + userLoggedIn.UserName + " - " + userLoggedIn.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            // A non-global admin may only edit the mandator whose Guid equals their own
            // MandatorGuid. The Guid is taken from the request body. For example, a user with
            // MandatorGuid A sending a body with Guid B gets 403.
            if (!userLoggedIn.IsGlobalAdmin)
            {
                if (userLoggedIn.MandatorGuid != mandatorModel.Guid)
                {
                    Log.WebAPI.Error("-----------------------------------------------");
                    Log.WebAPI.Error("OdataMandator/EditMandator");
                    Log.WebAPI.Error("Invalid user with mandatorGuid " + userLoggedIn.MandatorGuid + " (userName)" + userLoggedIn.UserName + " - (Id)" + userLoggedIn.Id);
                    Log.WebAPI.Error("Requested mandator (GUID)" + mandatorModel.Guid);
                    Log.WebAPI.Error("And this user is not a global administrator");
                    throw new HttpResponseException(HttpStatusCode.Forbidden);
                }
            }

            // Looked up before EditMandator is called, and used only in the log message after the
            // watcher refresh.
            var path = _mandators.GetMandatorCardImportServerPath(mandatorModel.Guid);

            var response = new ResponseObject();
            // Unlike AddMandator, exceptions from EditMandator are not caught here and propagate
            // out of the action.
            response = _mandators.EditMandator(mandatorModel);
            try
            {
                var client = new CardImportServiceClient();
                // The synchronous call is used here, so failures of the call itself reach the
                // catch below.
                client.UpdateCardImportFileWatchers();
                Log.FileImport.Info("-----------------------------------------------");
                Log.FileImport.Info("Path changed to " + path);
            }
            catch (Exception ex)
            {
                Log.FileImport.Info("-----------------------------------------------");
                Log.FileImport.Info("OdataMandator/EditMandator");
                Log.FileImport.Info("MPPAService could not be found. The path to mandator files is not updated.");
                Log.FileImport.Info(ex.Message);
            }

            return Ok(response);
        }

        /// <summary>
        /// Returns one mandator by key. EnableQuery applies any OData query options in the request
        /// to the returned object.
        /// </summary>
        [CookieAuthorize]
        [ODataRoute("({key})")]
        [EnableQuery]
        public IHttpActionResult GetMandator(
            [FromODataUri] Guid key
        )
        {
            _mandators = new MandatorClass(new MPPAEntities());
            var userLogic = new UserClass(new MPPAEntities());
            var userLoggedIn = userLogic.GetUserLoggedIn();
            Utils.CheckSessionValidity(userLogic, userLoggedIn);
            var permissions = userLogic.GetUserPermissions(userLoggedIn.Id);

            // Either the Update or the View permission is enough to read a single mandator. A user
            // holding neither gets 403.
            if (!permissions.Contains("Mandators/Update") && !permissions.Contains("Mandators/View"))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("OdataMandator/GetMandator");
                Log.WebAPI.Error("Invalid permissions for user: " + userLoggedIn.UserName + " - " + userLoggedIn.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            if (!userLoggedIn.IsGlobalAdmin)
            {
                // The key from the URI must equal the user's own MandatorGuid unless the user is a
                // global admin.
                if (userLoggedIn.MandatorGuid != key)
                {
                    Log.WebAPI.Error("-----------------------------------------------");
                    Log.WebAPI.Error("OdataMandator/GetMandator");
                    Log.WebAPI.Error("Invalid user with mandatorGuid " + userLoggedIn.MandatorGuid + " (userName)" + userLoggedIn.UserName + " - (Id)" + userLoggedIn.Id);
                    Log.WebAPI.Error("Requested mandator (GUID)" + key);
                    Log.WebAPI.Error("And this user is not a global administrator");
                    throw new HttpResponseException(HttpStatusCode.Forbidden);
                }
            }

            var mandator = _mandators.GetMandator(key);
            return Ok(mandator);
        }
    }
}
