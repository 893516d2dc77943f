/*
 * Manages third-party accounts and keeps each one paired with a Function row named "3rd." followed
 * by the account's MobileApplicationId. Adding creates both rows, updating renames the Function
 * along with the account, and deleting removes both. In each case the changes are staged on the
 * shared unit of work and persisted by a single Save. MobileApplicationId is kept unique by
 * lookups before an add or an update, and results come back as ResponseObjects carrying a message
 * key.
 */
using com.selvenex.services.mppa.businessLayer.Models.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using com.selvenex.services.mppa.datamodel;
using com.selvenex.services.mppa.datamodel.UnitOfWork;

namespace com.selvenex.services.mppa.businessLayer.Models.BusinessLogic
{
    public class ThirdPartyClass
    {
        private UnitOfWork _unitOfWork;
        public ThirdPartyClass(MPPAEntities _context)
        {
            _unitOfWork = new UnitOfWork(_context);
        }

        /// <summary>
        /// Enumerates the given query, which runs it, and copies five fields of each row into a
        /// model, the stored password included. An empty query gives an empty list, and the unit of
        /// work is not used here.
        /// </summary>
        public List<ThirdPartyModel> GetThirdParties(IQueryable<ThirdParty> thirdParties)
        {
            List<ThirdPartyModel> thirdPartyList = new List<ThirdPartyModel>();

            foreach (ThirdParty thirdParty in thirdParties)
            {
                thirdPartyList.Add(new ThirdPartyModel
                {
                    Guid = thirdParty.Guid,
                    Username = thirdParty.Username,
                    Password = thirdParty.Password,
                    MobileApplicationId = thirdParty.MobileApplicationId,
                    APIUrl = thirdParty.APIUrl
                });
            }

            return thirdPartyList;
        }

        public ResponseObject DeleteThirdParty(Guid thirdPartyGuid) {
            ResponseObject response = new ResponseObject();
            var deleteThirdParty = _unitOfWork.ThirdPartyRepository.Find(thirdPartyGuid);

            // When no account is found, the null id concatenates as an empty string, giving
            // "3rd."; that lookup's result is used only inside the branch where the account
            // exists.
            string functionName = "3rd." + (deleteThirdParty != null ? deleteThirdParty.MobileApplicationId : null);
            var deleteFunction = _unitOfWork.FunctionRepository.GetAll().Where(f => f.FunctionName == functionName).FirstOrDefault();

            if (deleteThirdParty != null)
            {
                try
                {
                    // An account with no matching Function is still deleted; only the Function
                    // removal is skipped.
                    if (deleteFunction != null) {
                        _unitOfWork.FunctionRepository.Delete(deleteFunction);
                    }
                    _unitOfWork.ThirdPartyRepository.Delete(deleteThirdParty);
                    // One Save persists both deletions, and on any exception the response reports
                    // failure without logging.
                    _unitOfWork.Save();

                    response.Success = true;
                    response.Message = "thirdParty.SuccessDeleteMessage";
                }

                catch (Exception) {
                    response.Success = false;
                    response.Message = "thirdParty.ErrorDeleteMessage";
                }
            }
            else
            {
                response.Success = false;
                response.Message = "thirdParty.ThirdPartyNull";
            }

            return response;
        }

        public ResponseObject AddThirdParty(ThirdPartyModel thirdPartyModel)
        {
            ResponseObject response = new ResponseObject();

            // Any existing row with the same MobileApplicationId blocks the add and returns
            // ThirdPartyExists.
            ThirdParty thirdPartyExists = _unitOfWork.ThirdPartyRepository.GetAll().Where(p => p.MobileApplicationId == thirdPartyModel.MobileApplicationId).FirstOrDefault();

            if (thirdPartyExists == null)
            {

                var thirdParty = new ThirdParty();
                thirdParty.Guid = Guid.NewGuid();
                thirdParty.Username = thirdPartyModel.Username;
                thirdParty.Password = thirdPartyModel.Password;
                thirdParty.MobileApplicationId = thirdPartyModel.MobileApplicationId;
                thirdParty.APIUrl = thirdPartyModel.APIUrl;

                var function = new Function();
                // For MobileApplicationId "shop" the Function is named "3rd.shop", the same name
                // DeleteThirdParty and UpdateThirdParty build when they look it up.
                function.FunctionName = "3rd." + thirdParty.MobileApplicationId;
                function.IsMobileFunction = false;
                function.Category = "3rd Party";
                
                try
                {  
                    _unitOfWork.ThirdPartyRepository.Add(thirdParty);
                    _unitOfWork.FunctionRepository.Add(function);
                    // Both new rows are staged before this single Save, and a failure is reported
                    // only as ErrorAddMessage.
                    _unitOfWork.Save();
                    response.Success = true;
                    response.Message = "thirdParty.SuccessAddMessage";
                }

                catch (Exception)
                {
                    response.Success = false;
                    response.Message = "thirdParty.ErrorAddMessage";
                }

            }
            else
            {
                response.Success = false;
                response.Message = "thirdParty.ThirdPartyExists";
            }

            return response;
        }

        public ResponseObject UpdateThirdParty(Guid guid, ThirdPartyModel thirdPartyModel)
        {
            ResponseObject response = new ResponseObject();

            ThirdParty oldThirdParty = _unitOfWork.ThirdPartyRepository.GetAll().Where(p => p.Guid == guid).FirstOrDefault();

            if (oldThirdParty == null)
            {
                response.Success = false;
                response.Message = "thirdParty.ThirdPartyDoesNotExist";
            }
            else
            {
                // Excluding the account's own Guid lets an update keep its current
                // MobileApplicationId while still rejecting an id used by another account.
                ThirdParty thirdPartyExists = _unitOfWork.ThirdPartyRepository.GetAll().Where(p => p.MobileApplicationId == thirdPartyModel.MobileApplicationId && p.Guid != oldThirdParty.Guid).FirstOrDefault();

                if (thirdPartyExists != null)
                {
                    response.Success = false;
                    response.Message = "thirdParty.ThirdPartyExists";
                }
                else
                {
                   // The Function name is built from the old MobileApplicationId, so this lookup
                   // must run before that field is overwritten below. For example, changing "shop"
                   // to "store" renames "3rd.shop" to "3rd.store".
                   string functionName = "3rd." + oldThirdParty.MobileApplicationId;
                   var function = _unitOfWork.FunctionRepository.GetAll().Where(f => f.FunctionName == functionName)
                   .FirstOrDefault();
                   // If no Function matches, the account is still updated and no Function is
                   // created.
                   if (function != null) {
                       function.FunctionName = "3rd." + thirdPartyModel.MobileApplicationId;
                   }

                   oldThirdParty.Username = thirdPartyModel.Username;
                    oldThirdParty.Password = thirdPartyModel.Password;
                    oldThirdParty.MobileApplicationId = thirdPartyModel.MobileApplicationId;
                    oldThirdParty.APIUrl = thirdPartyModel.APIUrl;

                    try
                    {
                        // The Function rename and the account field changes were made on loaded
                        // entities, and this single Save persists them all.
                        _unitOfWork.Save();
                        response.Success = true;
                        response.Message = "thirdParty.SuccessEditMessage";
                    }

                    catch (Exception)
                    {
                        response.Success = false;
                        response.Message = "thirdParty.ErrorEditMessage";
                    }


                }
            }

            return response;
        }
    }

}
