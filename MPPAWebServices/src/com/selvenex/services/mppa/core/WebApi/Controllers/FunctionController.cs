/*
 * Web API endpoints that list functions, change function status for mandators, and return
 * transaction permissions and third parties, all through FunctionClass. Each action gives
 * UserClass and FunctionClass separate MPPAEntities contexts and runs the logged-in user through
 * CheckSessionValidity before any business call. Status changes are the most guarded path: they
 * need a global admin who also holds "User permissions/Update". After ChangeFunctionStatus
 * returns, the card import service is asked to update its user-assignment timers, and a failure
 * there is logged and ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using com.selvenex.services.mppa.businessLayer.Models;
using log4net;
using com.selvenex.services.mppa.api.App_Start;
using System.Net;
using com.selvenex.services.mppa.businessLayer.Models.BusinessLogic;
using com.selvenex.services.mppa.api.Assets;
using com.selvenex.services.mppa.api.CardImportService;

namespace com.selvenex.services.mppa.core.WebApi.Controllers
{
    public class FunctionController : ApiController
    {
        private FunctionClass _function;

        /// <summary>
        /// Reads the mandator GUID from the ModelGuid property of the posted GuidModel. Beyond the
        /// session step, no permission string is checked.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public List<FunctionModel> GetAllFunctions([FromBody]GuidModel mandatorGuid)
        {
            _function = new FunctionClass(new datamodel.MPPAEntities());
            var userClass = new UserClass(new datamodel.MPPAEntities());
            businessLayer.Models.UserModel user = userClass.GetUserLoggedIn();
            api.Assets.Utils.CheckSessionValidity(userClass, user);
            return _function.GetFunctions(mandatorGuid.ModelGuid);
        }

        [HttpGet]
        [CookieAuthorize]
        public List<FunctionModel> GetAllFunctionsPermissions()
        {

            _function = new FunctionClass(new datamodel.MPPAEntities());
            var userClass = new UserClass(new datamodel.MPPAEntities());
            businessLayer.Models.UserModel user = userClass.GetUserLoggedIn();
            api.Assets.Utils.CheckSessionValidity(userClass, user);
            var userPermissions = userClass.GetUserPermissions(user.Id);
            // Listing all functions without a mandator is tied to "Mandators/Add". The log entry
            // names "Functions/GetAllFunctions", so search the log for that string, not for this
            // method's name.
            if (!userPermissions.Contains("Mandators/Add"))
            {
                logger.Log.WebAPI.Error("-----------------------------------------------");
                logger.Log.WebAPI.Error("Functions/GetAllFunctions");
                logger.Log.WebAPI.Error("Invalid permissions for user: " + user.UserName + " - " + user.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            return _function.GetFunctions();
        }

        [HttpPost]
        [CookieAuthorize]
        public ResponseObject ChangeStatusFunction([FromBody]FunctionMandatorListModel functions)
        {
            _function = new FunctionClass(new datamodel.MPPAEntities());
            var userClass = new UserClass(new datamodel.MPPAEntities());
            businessLayer.Models.UserModel user = userClass.GetUserLoggedIn();
            api.Assets.Utils.CheckSessionValidity(userClass, user);
            // Both gates must pass: a non-admin is refused whatever permissions they hold, and so
            // is a global admin without "User permissions/Update". Both failures log the same
            // three lines.
            if (!user.IsGlobalAdmin)
            {
                logger.Log.WebAPI.Error("-----------------------------------------------");
                logger.Log.WebAPI.Error("Functions/ChangeStatusFunction");
                logger.Log.WebAPI.Error("Invalid permissions for user: " + user.UserName + " - " + user.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }
            var userPermissions = userClass.GetUserPermissions(user.Id);
            if (!userPermissions.Contains("User permissions/Update"))
            {
                logger.Log.WebAPI.Error("-----------------------------------------------");
                logger.Log.WebAPI.Error("Functions/ChangeStatusFunction");
                logger.Log.WebAPI.Error("Invalid permissions for user: " + user.UserName + " - " + user.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            // The status change runs first and its result is kept, so the response still reports
            // it if notifying the import service below fails.
            ResponseObject result = _function.ChangeFunctionStatus(functions);
            try
            {
                CardImportServiceClient importService = new CardImportServiceClient();
                // The returned task is not awaited, so the catch sees only exceptions raised while
                // creating the client or starting the call. Later faults in the service call are
                // not logged here.
                importService.UpdateAssignUserTimersAsync();
            }
            catch (Exception e)
            {
                logger.Log.WebAPI.Error("-----------------------------------------------");
                logger.Log.WebAPI.Error("Functions/ChangeStatusFunction");
                logger.Log.WebAPI.Error(string.Format("MPPACard Import service was not found or it is not started: {0}", e.Message));
            }

            return result;
        }

        /// <summary>
        /// MandatorGuid has no [FromBody], but as a complex type Web API still binds it from the
        /// request body. The whole GuidModel is handed to TransactionsPermissions and the result is
        /// wrapped in a 200 response.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public IHttpActionResult TransactionsPermissions(GuidModel MandatorGuid)
        {
            var userClass = new UserClass(new datamodel.MPPAEntities());
            businessLayer.Models.UserModel user = userClass.GetUserLoggedIn();
            api.Assets.Utils.CheckSessionValidity(userClass, user);
            _function = new FunctionClass(new datamodel.MPPAEntities());
            return Ok(_function.TransactionsPermissions(MandatorGuid));
        }

        /// <summary>
        /// Third parties are listed for any user who passes the session step, and the result is
        /// wrapped in Ok.
        /// </summary>
        [HttpGet]
        [CookieAuthorize]
        public IHttpActionResult GetAllThirdParties()
        {
            var userClass = new UserClass(new datamodel.MPPAEntities());
            businessLayer.Models.UserModel user = userClass.GetUserLoggedIn();
            api.Assets.Utils.CheckSessionValidity(userClass, user);
            _function = new FunctionClass(new datamodel.MPPAEntities());
            return Ok(_function.GetAllThirdParties());
        }
    }
}
