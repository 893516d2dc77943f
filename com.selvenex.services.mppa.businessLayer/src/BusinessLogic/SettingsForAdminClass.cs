/*
 * Edits the administrators' settings row, taken as the first row returned by the settings
 * repository, with one group of fields per method. Each method loads that row, copies fields from
 * the incoming model and commits through the unit of work. It then turns the outcome into either a
 * status model or a ResponseObject whose Message is a dotted key string. Exceptions caught around
 * the save are logged with log4net and reported in the result instead of being rethrown.
 */
using com.selvenex.services.mppa.datamodel;
using com.selvenex.services.mppa.datamodel.UnitOfWork;
using System;
using System.Linq;
using log4net;
using com.selvenex.services.mppa.logger;

namespace com.selvenex.services.mppa.businessLayer.Models.BusinessLogic
{
    public class SettingsForAdminClass
    {
        private UnitOfWork _unitOfWork;
        public SettingsForAdminClass(MPPAEntities _context)
        {
            _unitOfWork = new UnitOfWork(_context);
        }

        /// <summary>
        /// Stores the given token and returns a model with Status Success and the saved token. The
        /// lookup, assignment and save all sit inside the try, so any exception among them yields
        /// Status Failure with Token set to null.
        /// </summary>
        public SettingsForAdminModel SaveRydAccessToken(string RydAccessToken)
        {
            SettingsForAdminModel settingsModel = new SettingsForAdminModel();
            try
            {
                // FirstOrDefault takes whichever row comes first, so every method here treats the
                // table as a single settings row.
                var settings = _unitOfWork.SettingsForAdminRepository
                   .GetAll().FirstOrDefault();
                settings.Token = RydAccessToken;
                _unitOfWork.Save();

                // Status holds the enum member's name as text, for example "Success".
                settingsModel.Status = StatusEnum.Success.ToString();
                settingsModel.Token = settings.Token;
            }
            catch (Exception ex)
            {
                Log.WebAPI.Error("Settings/Save token");
                Log.WebAPI.Error("There was an error at saving token on SettingsForAdmin table ", ex);
                settingsModel.Token = null;
                settingsModel.Status = StatusEnum.Failure.ToString();
            }
            return settingsModel;
        }

        /// <summary>
        /// Overwrites the two credential fields with the model's values. Only Save is inside the
        /// try, so an exception from loading the row or assigning the fields reaches the caller
        /// instead of becoming a failed ResponseObject.
        /// </summary>
        public ResponseObject UpdateCarEWallet(SettingsForAdminModel settingModel)
        {
            ResponseObject ro = new ResponseObject();

            SettingsForAdmin settings = _unitOfWork.SettingsForAdminRepository
                .GetAll().FirstOrDefault();
            settings.CarEWalletUsername = settingModel.CarEWalletUsername;
            settings.CarEWalletPassword = settingModel.CarEWalletPassword;
            try
            {
                _unitOfWork.Save();
                ro.Success = true;
                ro.Message = "settingsPage.CarEWalletSuccessullyEdited";
            }
            catch (Exception ex)
            {
                Log.WebAPI.Error("Settings/Save Car eWallet details");
                Log.WebAPI.Error("There was an error at saving the car eWallet details  on SettingsForAdmin table ", ex);
                ro.Success = false;
                ro.Message = "settingsPage.EditFailed";
            }

            return ro;
        }
        /// <summary>
        /// Copies the user name, password and logo together, so a null value in the model clears
        /// the corresponding stored field.
        /// </summary>
        public ResponseObject UpdateSmartlabDetails(SettingsForAdminModel smartlabDetails)
        {
            ResponseObject ro = new ResponseObject();

            SettingsForAdmin settings = _unitOfWork.SettingsForAdminRepository
                .GetAll().FirstOrDefault();
            settings.SmartLabUserName = smartlabDetails.SmartLabUserName;
            settings.SmartLabPassword = smartlabDetails.SmartLabPassword;
            settings.SmartlabLogo = smartlabDetails.SmartlabLogo;
            try
            {
                _unitOfWork.Save();
                ro.Success = true;
                ro.Message = "settingsPage.SmartlabSuccessullyEdited";
            }
            catch (Exception ex)
            {
                Log.WebAPI.Error("Settings/Save Smartlab details");
                Log.WebAPI.Error("There was an error at saving the smartlab details  on SettingsForAdmin table ", ex);
                ro.Success = false;
                ro.Message = "settingsPage.EditSmartlabDetailsFailed";
            }

            return ro;
        }
        /// <summary>
        /// Follows the same pattern as UpdateCarEWallet for a second username and password pair,
        /// and both fields are committed by one Save.
        /// </summary>
        public ResponseObject UpdateTwintDetails(SettingsForAdminModel twintDetails)
        {
            ResponseObject ro = new ResponseObject();

            SettingsForAdmin settings = _unitOfWork.SettingsForAdminRepository
                .GetAll().FirstOrDefault();
            settings.TWINTUsername = twintDetails.TWINTUsername;
            settings.TWINTPassword = twintDetails.TWINTPassword;

            try
            {
                _unitOfWork.Save();
                ro.Success = true;
                ro.Message = "settingsPage.TwintSuccessullyEdited";
            }
            catch (Exception ex)
            {
                Log.WebAPI.Error("Settings/Save Twint details");
                Log.WebAPI.Error("There was an error at saving the twint details  on SettingsForAdmin table ", ex);
                ro.Success = false;
                ro.Message = "settingsPage.EditTwintDetailsFailed";
            }

            return ro;
        }
        /// <summary>
        /// Replaces only the logo field; every other column keeps the value it had when the row was
        /// loaded.
        /// </summary>
        public ResponseObject UpdateHubjectDetails(SettingsForAdminModel hubjectDetails)
        {
            ResponseObject ro = new ResponseObject();

            SettingsForAdmin settings = _unitOfWork.SettingsForAdminRepository
                .GetAll().FirstOrDefault();
            settings.HubjectLogo = hubjectDetails.HubjectLogo;

            try
            {
                _unitOfWork.Save();
                ro.Success = true;
                ro.Message = "settingsPage.HubjectSuccessullyEdited";
            }
            catch (Exception ex)
            {
                Log.WebAPI.Error("Settings/Save Smartlab details");
                Log.WebAPI.Error("There was an error at saving the hubject details on SettingsForAdmin table ", ex);
                ro.Success = false;
                ro.Message = "settingsPage.EditHubjectDetailsFailed";
            }

            return ro;
        }
    }
}
