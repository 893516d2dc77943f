/*
 * Exposes notifications as OData endpoints: a filtered list for the admin side, a date-windowed
 * list for mobile clients, and read, update, delete and create by key. Each action builds a fresh
 * NotificationClass and UserClass, resolves the logged-in user and runs a session check. Every
 * action except the mobile list then requires a named permission before calling the business
 * layer. List actions apply the client's query options to the Notifications set and map entities
 * to models. A successful create of an Operations-type message also pushes it to the mandator's
 * devices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Web.Http;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Query;
using Microsoft.AspNet.OData.Routing;
using com.selvenex.services.mppa.api.Assets;
using com.selvenex.services.mppa.api.App_Start;
using com.selvenex.services.mppa.businessLayer.Models;
using com.selvenex.services.mppa.businessLayer.Models.BusinessLogic;
using com.selvenex.services.mppa.datamodel;
using com.selvenex.services.mppa.logger;

namespace com.selvenex.services.mppa.api.Controllers
{
    public class ODataNotificationController : ODataController
    {
        /// <summary>
        /// Each action assigns this at its start, so no value carries over from one action to
        /// another.
        /// </summary>
        private NotificationClass _notification;

        [CookieAuthorize]
        [ODataRoute("Notifications")]
        public IHttpActionResult GetNotifications(ODataQueryOptions<Notification> options)
        {
            _notification = new NotificationClass();

            // UserClass gets its own MPPAEntities context, separate from mppaEntities below, which
            // the list query runs against.
            var userClass = new UserClass(new MPPAEntities());
            var userLogged = userClass.GetUserLoggedIn();
            var mppaEntities = new MPPAEntities();

            Utils.CheckSessionValidity(userClass, userLogged);

            // Permission names are matched exactly against the user's list. On a miss, the user
            // name and id are logged and a 403 HttpResponseException is thrown, which Web API
            // returns as Forbidden rather than as an error.
            List<string> perms = userClass.GetUserPermissions(userLogged.Id);
            if (!perms.Contains("Messages/View"))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("ODataNotification/GetNotification");
                Log.WebAPI.Error("Invalid permissions for user: " + userLogged.UserName + " - " + userLogged.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            // ApplyTo's second argument names options to ignore. So $select and $expand are
            // dropped, while $filter, $orderby, $top and $skip still run against the Notifications
            // set.
            var queryResults = options.ApplyTo(mppaEntities.Notifications.AsQueryable(), AllowedQueryOptions.Select | AllowedQueryOptions.Expand);

            // No applied option reshapes rows, so the result still holds Notification entities and
            // this cast keeps them.
            var queryResultAsync = queryResults as IQueryable<Notification>;

            var notification = _notification.MapToNotificationModel(queryResultAsync);

            return Ok(notification.AsQueryable());
        }

        [CookieAuthorize]
        [ODataRoute("News")]
        public IHttpActionResult GetNotificationsForMobile(ODataQueryOptions<Notification> options)
        {
            _notification = new NotificationClass();

            var userClass = new UserClass(new MPPAEntities());
            var userLogged = userClass.GetUserLoggedIn();
            var mppaEntities = new MPPAEntities();

            Utils.CheckMobileSessionValidity(userClass, userLogged);

            // DateTime.Now is the server's local time, so the display window below is judged in
            // that time.
            DateTime currentDate = DateTime.Now;

            // The window includes StartDate and excludes EndDate: a notification running from
            // 09:00 to 17:00 is returned at 09:00 and at 16:59 but not at 17:00. This filter runs
            // before the client's options, which can only narrow it.
            var queryResultAsync = mppaEntities.Notifications.Where(n=> currentDate >=n.StartDate && currentDate<n.EndDate)
                .AsQueryable();

            var queryResults = options.ApplyTo(queryResultAsync, AllowedQueryOptions.Select | AllowedQueryOptions.Expand);

            var queryResultAsyncAfterFilters = queryResults as IQueryable<Notification>;

            var notification = _notification.MapToNotificationModel(queryResultAsyncAfterFilters);

            // Sorting runs on the mapped models after the query has run, putting the newest
            // StartDate first.
            return Ok(notification.OrderByDescending(n=>n.StartDate).AsQueryable());
        }

        [CookieAuthorize]
        [ODataRoute("Notifications({key})")]
        public IHttpActionResult GetNotification([FromODataUri] Guid key)
        {
            _notification = new NotificationClass();

            var userClass = new UserClass(new MPPAEntities());
            var userLogged = userClass.GetUserLoggedIn();

            Utils.CheckSessionValidity(userClass, userLogged);

            // Reading a single notification by key is gated by Messages/Update, the same
            // permission as Put, not Messages/View.
            List<string> perms = userClass.GetUserPermissions(userLogged.Id);
            if (!perms.Contains("Messages/Update"))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("ODataNotification/GetNotification");
                Log.WebAPI.Error("Invalid permissions for user: " + userLogged.UserName + " - " + userLogged.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            var notification = _notification.GetNotification(key);

            return Ok(notification);
        }

        [CookieAuthorize]
        [ODataRoute("Notifications({key})")]
        public IHttpActionResult Put([FromODataUri] Guid key, [FromBody] NotificationModel notification)
        {
            _notification = new NotificationClass();

            var userClass = new UserClass(new MPPAEntities());
            var userLogged = userClass.GetUserLoggedIn();

            Utils.CheckSessionValidity(userClass, userLogged);

            List<string> perms = userClass.GetUserPermissions(userLogged.Id);
            if (!perms.Contains("Messages/Update"))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("ODataNotification/UpdateNotification");
                Log.WebAPI.Error("Invalid permissions for user: " + userLogged.UserName + " - " + userLogged.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            // EditNotification's ResponseObject is returned with 200 whatever it reports, so
            // callers learn the outcome from the body.
            var responseObject = _notification.EditNotification(key, notification);

            return Ok(responseObject);
        }

        [CookieAuthorize]
        [ODataRoute("Notifications({key})")]
        public IHttpActionResult Delete([FromODataUri] Guid key)
        {
            _notification = new NotificationClass();

            var userClass = new UserClass(new MPPAEntities());
            var userLogged = userClass.GetUserLoggedIn();

            Utils.CheckSessionValidity(userClass, userLogged);

            List<string> perms = userClass.GetUserPermissions(userLogged.Id);
            if (!perms.Contains("Messages/Delete"))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("ODataNotification/DeleteNotification");
                Log.WebAPI.Error("Invalid permissions for user: " + userLogged.UserName + " - " + userLogged.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            var responseObject = _notification.DeleteNotification(key);

            return Ok(responseObject);
        }

        [CookieAuthorize]
        [ODataRoute("Notifications")]
        public IHttpActionResult Post(NotificationModel notificationModel)
        {
            _notification = new NotificationClass();


            var userClass = new UserClass(new MPPAEntities());
            var userLogged = userClass.GetUserLoggedIn();

            Utils.CheckSessionValidity(userClass, userLogged);

            List<string> perms = userClass.GetUserPermissions(userLogged.Id);
            if (!perms.Contains("Messages/Add"))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("OdataCard/GetNotification");
                Log.WebAPI.Error("Invalid permissions for user: " + userLogged.UserName + " - " + userLogged.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            var responseObject = _notification.AddNotification(notificationModel);
            // Because of &&, the push step runs only after AddNotification reports Success.
            // MessageType must equal the enum name Operations exactly, since string Equals is
            // ordinal and case-sensitive. Other types are stored without a push.
            if (responseObject.Success && notificationModel.MessageType.Equals(NotificationEnum.Operations.ToString()))
            {
                NotificationSender notificationSender = new Assets.NotificationSender();

                var deviceClass = new DeviceClass();
                // Devices are looked up by the model's MandatorGuid, so the push reaches only that
                // mandator's devices.
                var devices = deviceClass.GetMandatorDevices(notificationModel.MandatorGuid);
                notificationSender.SendPushNotification(notificationModel, devices);

            }
            return Ok(responseObject);
        }
    }
}
