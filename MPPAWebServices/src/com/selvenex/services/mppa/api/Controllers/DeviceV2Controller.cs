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
    /// There is no route prefix, so each action carries its full route under
    /// api/controllers/v2/device. Access is checked with SDKCookieAuthorize instead of
    /// CookieAuthorize. The action bodies match DeviceController, so a change to one usually
    /// applies to both.
    /// </summary>
    public class DeviceV2Controller : ApiController
    {
        ///<summary>
        /// Adds the user's devices to the database in order to enable remote notifications.
        ///</summary>
        /// <remarks>
        /// Adds the user's devices to the database.
        /// Route: /api/controllers/v2/device/Subscribe
        /// Method: POST
        /// Authenticated: True
        ///</remarks>
        /// <response code="200">Returns success message if Device information was saved successfully</response>
        /// <response code="400">Error Adding Device. Returns error message.</response>
        /// <response code="401">Unauthorized</response>
        [Route("api/controllers/v2/device/Subscribe")]
        [HttpPost]
        [SDKCookieAuthorize]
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

                // The result is matched by exact, case-sensitive string. Any value other than
                // "success" or "duplicate" becomes the message under ERROR.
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
        /// Route: /api/controllers/v2/device/Unsubscribe
        /// Method: GET
        /// Authenticated: True
        ///</remarks>
        /// <response code="200">Returns success message if Device information was deleted successfully</response>
        /// <response code="400">Error Adding Device. Returns error message.</response>
        /// <response code="401">Unauthorized</response>
        [Route("api/controllers/v2/device/Unsubscribe")]
        [HttpGet]
        [SDKCookieAuthorize]
        public DeviceResponse Unsubscribe()
        {
            var response = new DeviceResponse();

            try
            {
                var deviceClass = new DeviceClass();

                // No device details are passed in; the call takes no arguments.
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
        /// Route: api/controllers/v2/device/GetUserDevices
        /// Method: GET
        /// Authenticated: True
        ///</remarks>
        /// <returns>IQueryable</returns>
        /// <response code="200">Returns a list of devices.</response>
        /// <response code="401">Unauthorized</response>
        [Route("api/controllers/v2/device/GetUserDevices")]
        [HttpGet]
        [SDKCookieAuthorize]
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
}
