/*
 * Serves a set of POST report endpoints that all follow one pattern: build a UserClass and a
 * ReportClass over two separate new MPPAEntities contexts, resolve the logged-in user, pass it to
 * Utils.CheckSessionValidity, then require the "Reports/View" permission before handing the posted
 * model, unchanged, to the matching ReportClass method. A user without that permission gets three
 * Log.WebAPI error lines (a separator, the fixed label "Report/View Report", and the user name and
 * id) followed by a 403 HttpResponseException, and ReportClass is never queried. Each result is
 * returned as the action's value, which Web API serializes as the response body.
 */
using com.selvenex.services.mppa.api.App_Start;
using com.selvenex.services.mppa.api.Assets;
using com.selvenex.services.mppa.businessLayer.Models;
using com.selvenex.services.mppa.businessLayer.Models.BusinessLogic;
using com.selvenex.services.mppa.datamodel;
using com.selvenex.services.mppa.logger;
using System.Collections.Generic;
using System.Net;
using System.Web.Http;

namespace com.selvenex.services.mppa.api.Controllers
{
    /// <summary>
    /// Carries no RoutePrefix or Route attributes, so the URL that reaches each action comes from
    /// the application's route configuration rather than from this class.
    /// </summary>
    public class ReportsController : ApiController
    {
        /// <summary>
        /// Assigned anew in every action, while ReportClass stays a local variable; since the
        /// controller lives for one request, the field holds nothing across calls.
        /// </summary>
        private UserClass _users;

        [CookieAuthorize]
        [HttpPost]
        public List<UserForReportModel> GetPercentageOfUsers(ModelForUserReport modelForUserReport)
        {
            //Initialize class
            _users = new UserClass(new MPPAEntities());
            // Each ReportClass gets its own MPPAEntities context, separate from the one passed to
            // UserClass, so the permission lookup and the report query do not share a context.
            ReportClass _report = new ReportClass(new MPPAEntities());

            var user = _users.GetUserLoggedIn();
            // Must come before GetUserPermissions, because user.Id is only read once this call
            // returns without throwing.
            Utils.CheckSessionValidity(_users, user);

            //Check validity permission for this action
            var permissions = _users.GetUserPermissions(user.Id);
            // Every action in this controller checks the same string, so renaming the permission
            // means changing all eleven checks.
            if (!permissions.Contains("Reports/View"))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Report/View Report");
                // The label is the same in every action here, so a log entry does not say which
                // report was denied; only the user name and id differ.
                Log.WebAPI.Error("Invalid permissions for user: " + user.UserName + "- " + user.Id);
                //Throw new http response exception 403
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }


            var result = _report.GetPercentageOfUsers(modelForUserReport);
            return result;
        }

        /// <summary>
        /// Takes the same ModelForUserReport as GetPercentageOfUsers and differs only in which
        /// ReportClass method it calls; even the logged label is the same.
        /// </summary>
        [CookieAuthorize]
        [HttpPost]
        public List<UserForReportModel> GetActiveInactiveUsers(ModelForUserReport modelForUserReport)
        {
            //Initialize class
            _users = new UserClass(new MPPAEntities());
            ReportClass _report = new ReportClass(new MPPAEntities());

            var user = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, user);

            //Check validity permission for this action
            var permissions = _users.GetUserPermissions(user.Id);
            if (!permissions.Contains("Reports/View"))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Report/View Report");
                Log.WebAPI.Error("Invalid permissions for user: " + user.UserName + "- " + user.Id);
                //Throw new http response exception 403
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }


            var result = _report.GetActiveInactiveUsers(modelForUserReport);
            return result;
        }

        /// <summary>
        /// Returns RegisteredUsersModelForReport items rather than UserForReportModel, but the gate
        /// and the flow up to the ReportClass call match the other user reports.
        /// </summary>
        [CookieAuthorize]
        [HttpPost]
        public List<RegisteredUsersModelForReport> GetBehaviorUsers(ModelForUserReport modelForUserReport)
        {
            //Initialize class
            _users = new UserClass(new MPPAEntities());
            ReportClass _report = new ReportClass(new MPPAEntities());

            var user = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, user);

            //Check validity permission for this action
            var permissions = _users.GetUserPermissions(user.Id);
            if (!permissions.Contains("Reports/View"))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Report/View Report");
                Log.WebAPI.Error("Invalid permissions for user: " + user.UserName + "- " + user.Id);
                //Throw new http response exception 403
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }


            var result = _report.GetBehaviorUsers(modelForUserReport);
            return result;
        }

        /// <summary>
        /// Fourth action taking a ModelForUserReport; its list element type is ActiveUserModel.
        /// </summary>
        [CookieAuthorize]
        [HttpPost]
        public List<ActiveUserModel> GetListOfUsers(ModelForUserReport modelForUserReport)
        {
            //Initialize class
            _users = new UserClass(new MPPAEntities());
            ReportClass _report = new ReportClass(new MPPAEntities());

            var user = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, user);

            //Check validity permission for this action
            var permissions = _users.GetUserPermissions(user.Id);
            if (!permissions.Contains("Reports/View"))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Report/View Report");
                Log.WebAPI.Error("Invalid permissions for user: " + user.UserName + "- " + user.Id);
                //Throw new http response exception 403
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            // The controller reads none of the model's fields, so any filtering the report applies
            // happens inside ReportClass.
            var result = _report.GetListOfUsers(modelForUserReport);
            return result;
        }

        /// <summary>
        /// Takes a StationsGuidModel and, unlike the list-returning actions, returns a single
        /// PricesForAllStationsModel object.
        /// </summary>
        [CookieAuthorize]
        [HttpPost]
        public PricesForAllStationsModel GetPricesPerStations(StationsGuidModel StationsGuid)
        {
            //Initialize class
            _users = new UserClass(new MPPAEntities());
            ReportClass _report = new ReportClass(new MPPAEntities());

            var user = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, user);

            //Check validity permission for this action
            var permissions = _users.GetUserPermissions(user.Id);
            // A user holding other permissions but not "Reports/View" still fails here, because no
            // other permission is consulted.
            if (!permissions.Contains("Reports/View"))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Report/View Report");
                Log.WebAPI.Error("Invalid permissions for user: " + user.UserName + "- " + user.Id);
                //Throw new http response exception 403
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            var result = _report.GetPricesPerStations(StationsGuid);
            return result;
        }

        /// <summary>
        /// Shares StationsGuidModel with GetPricesPerStations, so a client can post the same body
        /// to both; this action returns StationsForPriceReport items.
        /// </summary>
        [CookieAuthorize]
        [HttpPost]
        public List<StationsForPriceReport> GetListOfStations(StationsGuidModel StationsGuid)
        {
            //Initialize class
            _users = new UserClass(new MPPAEntities());
            ReportClass _report = new ReportClass(new MPPAEntities());

            var user = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, user);

            //Check validity permission for this action
            var permissions = _users.GetUserPermissions(user.Id);
            if (!permissions.Contains("Reports/View"))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Report/View Report");
                Log.WebAPI.Error("Invalid permissions for user: " + user.UserName + "- " + user.Id);
                //Throw new http response exception 403
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            var result = _report.GetListOfStations(StationsGuid);
            return result;
        }


        /// <summary>
        /// GetTransactionCountCurrentDay and GetTransactionCountPeriod both take a
        /// StatisticReportModel and return StatisticTransactionPerHours lists; they differ only in
        /// which ReportClass method is called.
        /// </summary>
        [CookieAuthorize]
        [HttpPost]
        public List<StatisticTransactionPerHours> GetTransactionCountCurrentDay(StatisticReportModel StatisticReportModel)
        {
            //Initialize class
            _users = new UserClass(new MPPAEntities());
            ReportClass _report = new ReportClass(new MPPAEntities());

            var user = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, user);

            //Check validity permission for this action
            var permissions = _users.GetUserPermissions(user.Id);
            if (!permissions.Contains("Reports/View"))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Report/View Report");
                Log.WebAPI.Error("Invalid permissions for user: " + user.UserName + "- " + user.Id);
                //Throw new http response exception 403
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            // The model's fields are not read in this controller; how they are interpreted is left
            // to ReportClass.
            var result = _report.GetTransactionCountCurrentDay(StatisticReportModel);
            return result;
        }


        [CookieAuthorize]
        [HttpPost]
        public List<StatisticTransactionPerHours> GetTransactionCountPeriod(StatisticReportModel StatisticReportModel)
        {
            //Initialize class
            _users = new UserClass(new MPPAEntities());
            ReportClass _report = new ReportClass(new MPPAEntities());

            var user = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, user);

            //Check validity permission for this action
            var permissions = _users.GetUserPermissions(user.Id);
            if (!permissions.Contains("Reports/View"))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Report/View Report");
                Log.WebAPI.Error("Invalid permissions for user: " + user.UserName + "- " + user.Id);
                //Throw new http response exception 403
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            var result = _report.GetTransactionCountPeriod(StatisticReportModel);
            return result;
        }

        /// <summary>
        /// Third action on StatisticReportModel, but its element type is
        /// StatisticTransactionsPerDays, so clients should not expect the per-hour shape here.
        /// </summary>
        [CookieAuthorize]
        [HttpPost]
        public List<StatisticTransactionsPerDays> GetTransactionsPerDays(StatisticReportModel StatisticReportModel)
        {
            //Initialize class
            _users = new UserClass(new MPPAEntities());
            ReportClass _report = new ReportClass(new MPPAEntities());

            var user = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, user);

            //Check validity permission for this action
            var permissions = _users.GetUserPermissions(user.Id);
            if (!permissions.Contains("Reports/View"))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Report/View Report");
                Log.WebAPI.Error("Invalid permissions for user: " + user.UserName + "- " + user.Id);
                //Throw new http response exception 403
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            var result = _report.GetTransactionsPerDays(StatisticReportModel);
            return result;
        }


        /// <summary>
        /// Takes a ModelForTransactionChart and returns CountTransactionModelForChart items from
        /// ReportClass.GetTransactionsDetailsForChart.
        /// </summary>
        [CookieAuthorize]
        [HttpPost]
        public List<CountTransactionModelForChart> GetTransactionsDetailsForChart(ModelForTransactionChart ModelForTransactionChart)
        {
            //Initialize class
            _users = new UserClass(new MPPAEntities());
            ReportClass _report = new ReportClass(new MPPAEntities());

            var user = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, user);

            //Check validity permission for this action
            var permissions = _users.GetUserPermissions(user.Id);
            if (!permissions.Contains("Reports/View"))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Report/View Report");
                Log.WebAPI.Error("Invalid permissions for user: " + user.UserName + "- " + user.Id);
                //Throw new http response exception 403
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }


            // The list is passed back exactly as ReportClass produced it; the controller neither
            // sorts nor trims it.
            var result = _report.GetTransactionsDetailsForChart(ModelForTransactionChart);
            return result;
        }

        /// <summary>
        /// Shares ModelForTransactionChart with GetTransactionsDetailsForChart but returns
        /// TransactionForChartModel items; this action reads none of the body's fields and forwards
        /// it as is.
        /// </summary>
        [CookieAuthorize]
        [HttpPost]
        public List<TransactionForChartModel> GetCountOfTransactions(ModelForTransactionChart ModelForChart)
        {
            //Initialize class
            _users = new UserClass(new MPPAEntities());
            ReportClass _report = new ReportClass(new MPPAEntities());

            var user = _users.GetUserLoggedIn();
            Utils.CheckSessionValidity(_users, user);

            //Check validity permission for this action
            var permissions = _users.GetUserPermissions(user.Id);
            if (!permissions.Contains("Reports/View"))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Report/View Report");
                Log.WebAPI.Error("Invalid permissions for user: " + user.UserName + "- " + user.Id);
                //Throw new http response exception 403
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }


            // As in every action here, a denied user never reaches this line, because the throw
            // above ends the request with a 403.
            var result = _report.GetCountOfTransactions(ModelForChart);
            return result;
        }
    }
}
