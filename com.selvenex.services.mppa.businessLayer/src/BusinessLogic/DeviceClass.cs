/*
 * Records devices, each an OS and a token, for the logged-in user, and lists devices by user or by
 * mandator. It keeps the user's AllowNotifications flag in step with subscribing and
 * unsubscribing. The class opens its own context in the constructor and works through a unit of
 * work on it. The two clean-up methods each open another fresh context and save at once, apart
 * from that unit of work. The public methods catch their exceptions, log them, and answer with an
 * empty list, an error string, false or nothing.
 */
using com.selvenex.services.mppa.datamodel;
using com.selvenex.services.mppa.datamodel.UnitOfWork;
using com.selvenex.services.mppa.logger;
using System;
using System.Collections.Generic;
using System.Linq;

namespace com.selvenex.services.mppa.businessLayer.Models.BusinessLogic
{
    public class DeviceClass
    {
        private UnitOfWork _unitOfWork;
        /// <summary>
        /// Kept so that the UserClass created by the two listing methods works on this same
        /// context.
        /// </summary>
        private MPPAEntities _context;

        public DeviceClass()
        {
            _context = new MPPAEntities();
            _unitOfWork = new UnitOfWork(_context);
        }

        /// <summary>
        /// Matches devices by comparing each device's UserGuid string with the logged-in user's Id
        /// string. A failure while finding the user or building the query is logged and turned into
        /// an empty result.
        /// </summary>
        public IQueryable<Device> GetUserDevices()
        {
            try
            {
                UserClass userClass = new UserClass(_context);
                UserModel user = userClass.GetUserLoggedIn();
                IQueryable<Device> devices = _unitOfWork.DeviceRepository.GetAll().Where(x => x.UserGuid == user.Id).AsQueryable();
                return devices;
            }
            catch (Exception e)
            {
                Log.WebAPI.Error("Error getting user devices. " + e.Message);
                return (new List<Device>()).AsQueryable();
            }
        }

        public IQueryable<Device> GetMandatorDevices(string MandatorGuid)
        {
            try
            {
                List<Device> result = new List<Device>();
                UserClass userClass = new UserClass(_context);
                UserModel user = userClass.GetUserLoggedIn();
                IQueryable<Device> devices = _unitOfWork.DeviceRepository.GetAll();
                List<Device> unknownDevices = new List<Device>();
                foreach (Device d in devices)
                {
                    // Each device's UserGuid is parsed as a Guid to look up its owner. A value
                    // that is not a valid Guid throws, and the catch below then makes the whole
                    // call return an empty list.
                    AspNetUser dUser = _unitOfWork.UserRepository.Find(new Guid(d.UserGuid));
                    if (dUser != null)
                    {
                        if (dUser.MandatorGuid == new Guid(MandatorGuid))
                        {
                            result.Add(d);
                        }
                    }
                    else
                    {
                        // Devices without a found owner are only collected here and deleted after
                        // the loop, so the device query is not changed while it is still being
                        // enumerated.
                        unknownDevices.Add(d);
                    }
                }

                //clean some unknown devices
                foreach (Device d in unknownDevices)
                {
                    // Saves after each deletion. If one fails part way, the deletions already
                    // saved stay, and the call returns an empty list instead of the mandator's
                    // devices.
                    _unitOfWork.DeviceRepository.Delete(d);
                    _unitOfWork.Save();
                }

                return result.AsQueryable();
            }
            catch (Exception e)
            {
                Log.WebAPI.Error("Error getting user devices. " + e.Message);
                return (new List<Device>()).AsQueryable();
            }
        }

        public String UserDeviceSubscribe(String DeviceOS, String DeviceToken)
        {
            try
            {
                UserClass userClass = new UserClass(new MPPAEntities());
                UserModel user = userClass.GetUserLoggedIn();
                // Removes this token from every other user first, through its own context that
                // saves immediately, so the token stays registered only to the user who subscribed
                // with it last. Example: user A holds token T, and user B subscribes with T; A's
                // row is removed and B gets a new row.
                CleanUsersForDevice(DeviceToken, user.Id);
                // An existing row for this user and token counts as already subscribed. The stored
                // OS is left as it is, and "duplicate" is returned.
                Device device = _unitOfWork.DeviceRepository.GetAll().Where(x => x.UserGuid == user.Id && x.Token == DeviceToken).FirstOrDefault();
                if (device == null)
                {
                    //inserting the device
                    device = new Device();
                    device.Guid = Guid.NewGuid();
                    device.OS = DeviceOS;
                    device.Token = DeviceToken;
                    device.UserGuid = user.Id;
                    _unitOfWork.DeviceRepository.Add(device);
                    // The new device row and the user's AllowNotifications flag are written by one
                    // Save call.
                    AspNetUser aspNetDevice = _unitOfWork.UserRepository.GetAll().Where(x => x.Id == user.Id).FirstOrDefault();
                    aspNetDevice.AllowNotifications = true;
                    _unitOfWork.Save();
                    return ("success");
                }
                else
                {
                    return ("duplicate");
                }

            }
            catch (Exception e)
            {
                Log.WebAPI.Error("Error adding a new device. " + e.Message);
                // The caller receives the exception message inside the returned string, alongside
                // the possible "success" and "duplicate" results.
                return ("Error adding a new device. " + e.Message);
            }
        }

        public Boolean UserDeviceUnsubscribe()
        {
            try
            {
                UserClass userClass = new UserClass(new MPPAEntities());
                UserModel user = userClass.GetUserLoggedIn();
                // Removes the user's devices through the repository, then clears
                // AllowNotifications and saves. A failure at any step returns false.
                _unitOfWork.DeviceRepository.DeleteAll(new Guid(user.Id));
                AspNetUser aspNetDevice = _unitOfWork.UserRepository.GetAll().Where(x => x.Id == user.Id).FirstOrDefault();
                aspNetDevice.AllowNotifications = false;
                _unitOfWork.Save();
                return true;
            }
            catch (Exception e)
            {
                Log.WebAPI.Error("Error adding a new device. " + e.Message);
                return false;
            }
        }

        public void CleanUsersForDevice(String DeviceToken, String UserId)
        {
            try
            {
                MPPAEntities _context = new MPPAEntities();
                // Selects devices carrying this token that belong to other users, so the current
                // user's own row for the token is kept.
                var collection = _context.Devices.Where(x => x.UserGuid != UserId && x.Token == DeviceToken);
                _context.Devices.RemoveRange(collection);
                _context.SaveChanges();
            }
            catch (Exception e)
            {
                Log.WebAPI.Error("Error adding a new device. " + e.Message);
            }
        }

        public void CleanDevicesForUser(String UserId)
        {
            try
            {
                MPPAEntities _context = new MPPAEntities();
                // Removes every device of the given user. Errors are only logged, so callers
                // cannot tell whether the clean-up happened.
                var collection = _context.Devices.Where(x => x.UserGuid == UserId);
                _context.Devices.RemoveRange(collection);
                _context.SaveChanges();
            }
            catch (Exception e)
            {
                Log.WebAPI.Error("Error adding a new device. " + e.Message);
            }
        }
    }
}
