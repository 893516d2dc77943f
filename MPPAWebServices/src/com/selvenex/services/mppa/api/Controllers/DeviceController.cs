using com.selvenex.services.mppa.api.App_Start;
using com.selvenex.services.mppa.businessLayer.Models;
using com.selvenex.services.mppa.businessLayer.Models.BusinessLogic;
using com.selvenex.services.mppa.businessLayer.Models.MPPAServer;
using com.selvenex.services.mppa.datamodel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;

namespace com.selvenex.services.mppa.api.Controllers
{
    /// <summary>
    /// The prefix makes these actions answer under /api/device/. DeviceV2Controller puts the same
    /// actions under its own full routes.
    /// </summary>
    [RoutePrefix("api/device")]
    public class DeviceController : ApiController
    {
        ///<summary>
        /// Adds the user's devices to the database in order to enable remote notifications.
        ///</summary>
        /// <remarks>
        /// Adds the user's devices to the database.
        /// Route: /api/device/Subscribe
        /// Method: POST
        /// Authenticated: True
        ///</remarks>
        /// <response code="200">Returns success message if Device information was saved successfully</response>
        /// <response code="400">Error Adding Device. Returns error message.</response>
        /// <response code="401">Unauthorized</response>
        [Route("Subscribe")]
        [HttpPost]
        [CookieAuthorize]
        public DeviceResponse Subscribe([FromBody]DeviceModel device)
        {
            // The response is created outside the try so the catch block can fill in and return
            // the same object.
            var response = new DeviceResponse();

            try
            {
                var deviceClass = new DeviceClass();

                //process user device changes
                string result = deviceClass.UserDeviceSubscribe(device.DeviceOS, device.DeviceToken);

                // The result is compared as an exact, case-sensitive string. Only "success" and
                // "duplicate" map to their own statuses. Any other string is sent back as the
                // message.
                if (result.Equals("success"))
                {
                    response.Success = ResponseStatusEnum.SUCCESS.ToString();
                    response.Message = "Device was successfully added.";
                }
                else if (result.Equals("duplicate"))
                {
                    // A duplicate gets its own status instead of ERROR, so clients can tell an
                    // existing registration from a failed one.
                    response.Success = ResponseStatusEnum.DUPLICATE.ToString();
                    response.Message = "Device already exists for user.";
                }
                else
                {
                    response.Success = ResponseStatusEnum.ERROR.ToString();
                    response.Message = result;
                }
                
                return response;
            }
            catch (Exception ex)
            {
                // Failures still return a DeviceResponse from the action, with ERROR status and
                // the exception message appended, rather than throwing.
                response.Success = ResponseStatusEnum.ERROR.ToString();
                response.Message = "There was an error adding the device. " + ex.Message;
                return response;
            }
        }

        ///<summary>
        /// Deletes the user's devices from the database.
        ///</summary>
        /// <remarks>
        /// Deletes the user's devices from the database.
        /// Route: /api/device/Unsubscribe
        /// Method: GET
        /// Authenticated: True
        ///</remarks>
        /// <response code="200">Returns success message if Device information was deleted successfully</response>
        /// <response code="400">Error Adding Device. Returns error message.</response>
        /// <response code="401">Unauthorized</response>
        [Route("Unsubscribe")]
        [HttpGet]
        [CookieAuthorize]
        public DeviceResponse Unsubscribe(DeviceModel device)
        {
            var response = new DeviceResponse();

            try
            {
                var deviceClass = new DeviceClass();

                bool result = deviceClass.UserDeviceUnsubscribe();

                if (result)
                {
                    response.Success = ResponseStatusEnum.SUCCESS.ToString();
                    response.Message = "Device was successfully deleted.";
                }
                else
                {
                    // A false result gets a fixed message. Only an exception adds detail to it.
                    response.Success = ResponseStatusEnum.ERROR.ToString();
                    response.Message = "There was an error deleting the device.";
                }

                return response;
            }
            catch (Exception ex)
            {
                response.Success = ResponseStatusEnum.ERROR.ToString();
                response.Message = "There was an error deleting the device. " + ex.Message;
                return response;
            }
        }

        ///<summary>
        /// This API returns the devices associated with the logged in user.
        ///</summary>
        /// <remarks>
        /// This API returns the devices associated with the logged in user.
        /// Route: api/device/GetUserDevices
        /// Method: GET
        /// Authenticated: True
        ///</remarks>
        /// <returns>IQueryable</returns>
        /// <response code="200">Returns a list of devices.</response>
        /// <response code="401">Unauthorized</response>
        [Route("GetUserDevices")]
        [HttpGet]
        [CookieAuthorize]
        public IQueryable<Device> GetUserDevices()
        {
            try
            {
                var deviceClass = new DeviceClass();

                var devices = deviceClass.GetUserDevices();

                return devices;
            }
            catch (Exception)
            {
                // On any exception the caller gets an empty list, so an empty result can mean no
                // devices or a failure.
                var deviceList = new List<Device>();
                return deviceList.AsQueryable();
            }
        }
    }

    /// <summary>
    /// Request body for Subscribe in both controllers. Both fields are passed through unchanged to
    /// UserDeviceSubscribe, OS first.
    /// </summary>
    public class DeviceModel
    {
        public string DeviceToken { get; set; }
        public string DeviceOS { get; set; }
    }
}
