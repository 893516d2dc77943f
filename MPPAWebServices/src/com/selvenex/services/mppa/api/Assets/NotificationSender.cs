/*
 * Posts one notification as a JSON body to the push endpoint taken from the PushNotificationURL
 * setting, with each target device as a token and OS pair. The response status code is logged, and
 * nothing is returned to the caller.
 */
using com.selvenex.services.mppa.businessLayer.Models;
using com.selvenex.services.mppa.datamodel;
using com.selvenex.services.mppa.logger;
using RestSharp;
using System.Linq;
using System.Web.Configuration;

namespace com.selvenex.services.mppa.api.Assets
{
    /// <summary>
    /// Sends a notification as a push message to the given devices through the push service
    /// whose address is the PushNotificationURL setting.
    /// </summary>
    public class NotificationSender
    {
        public void SendPushNotification(NotificationModel notification, IQueryable<Device> devices)
        {
            var client = new RestClient(WebConfigurationManager.AppSettings["PushNotificationURL"]);
            var request = new RestRequest(Method.POST);
            request.AddHeader("Content-Type", "application/json");
            // ToList runs the device query once before the projection, so every device becomes
            // {token, os} in the body; an empty query still sends an empty devices array.
            var body = Newtonsoft.Json.JsonConvert.SerializeObject(new
            {
                title = notification.HeaderText,
                body = notification.MessageText,
                devices = devices.ToList().Select(d => new { token = d.Token, os = d.OS })
            });
            request.AddParameter("application/json", body, ParameterType.RequestBody);
            // The call is synchronous and its outcome is only written to the log, so a caller
            // cannot tell whether the push service accepted the message.
            IRestResponse response = client.Execute(request);

            Log.WebAPI.Info("Push notification " + notification.Guid + " sent: " + response.StatusCode);
        }
    }
}
