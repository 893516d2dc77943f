/*
 * Reads and writes card import history records. GetCardImportHistories copies a query the caller
 * has already filtered into view models. GetCardImportMessage finds a mandator and, unless its
 * IsImport flag is true, returns details of that mandator's newest import record.
 * AddCardImportHistory inserts one record and reports the outcome as a JSON object. Those last two
 * methods share the unit of work built in the constructor, while GetCardImportHistories works only
 * on the query it is given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.selvenex.services.mppa.datamodel;
using com.selvenex.services.mppa.businessLayer.Models;
using com.selvenex.services.mppa.datamodel.UnitOfWork;
using com.selvenex.services.mppa.logger;
using Newtonsoft.Json.Linq;

namespace com.selvenex.services.mppa.businessLayer.Models.BusinessLogic
{
    public class CardImportHistoryClass
    {
        /// <summary>
        /// Created once per instance over the caller's context; every repository read, add and Save
        /// in this class goes through it.
        /// </summary>
        private UnitOfWork _unitOfWork;

        public CardImportHistoryClass(MPPAEntities context)
        {
            this._unitOfWork = new UnitOfWork(context);
        }

        /// <summary>
        /// Enumerating the query runs it against its source; an empty query gives an empty list,
        /// never null. Only six fields are copied, so MandatorGuid and the other model members keep
        /// their defaults.
        /// </summary>
        public List<CardImportHistoryModel> GetCardImportHistories(IQueryable<CardImportHistory> filteredCardImportHistories)
        {
            List<CardImportHistoryModel> cardImportHistoryList = new List<CardImportHistoryModel>();

            foreach(CardImportHistory cardImportHistory in filteredCardImportHistories)
            {
                CardImportHistoryModel model = new CardImportHistoryModel();

                model.Date = cardImportHistory.Date;
                model.NumberOfCardsImported = cardImportHistory.NumberOfCardsImported;
                model.NumbersOfCardsUpdated = cardImportHistory.NumbersOfCardsUpdated;
                model.NumberOfExistingCards = cardImportHistory.NumberOfExistingCards;
                model.FileName = cardImportHistory.FileName;
                model.Status = cardImportHistory.Status;

                cardImportHistoryList.Add(model);
            }

            return cardImportHistoryList;
        }

       

        public MandatorDetailsModel GetCardImportMessage(Guid MandatorGuid)
        {
            MandatorDetailsModel model = new MandatorDetailsModel();
            var mandator = _unitOfWork.MandatorRepository.GetAll().Where(m => m.Guid == MandatorGuid).FirstOrDefault();

            // A missing mandator leaves IsImport null, and null is not true, so the history lookup
            // still runs for an unknown Guid.
            bool? IsImport = mandator?.IsImport;

            if (IsImport != true)
            {
                // OrderByDescending plus FirstOrDefault picks the record with the latest Date for
                // this mandator, or null when it has none.
                var message = _unitOfWork.CardImportHistoryRepository.GetAll().Where(c => c.MandatorGuid == MandatorGuid).OrderByDescending(c => c.Date).FirstOrDefault();

                if (message != null)
                {
                    model.Message = message.ErrorMessage;
                    model.NumberOfExceptions = message.NumberOfExceptions;
                    model.ImportDate = message.Date;
                    model.NumberOfExistingCards=message.NumberOfExistingCards;
                }



            }
            // When IsImport is true or no record exists, this is a model with every field at its
            // default, never null.
            return model;
        }

        public JObject AddCardImportHistory(CardImportHistoryModel cihm)
        {
            JObject JsonResult = new JObject();
            CardImportHistory cardImportHistory = new CardImportHistory();
            // A new Guid on every call, so calling twice with the same model adds two rows.
            cardImportHistory.Guid = Guid.NewGuid();
            cardImportHistory.MandatorGuid = cihm.MandatorGuid;
            cardImportHistory.NumberOfCardsImported = cihm.NumberOfCardsImported;
            cardImportHistory.Status = cihm.Status;
            cardImportHistory.Date=cihm.Date;
            // Only four fields come from the model; FileName and the updated and existing card
            // counts are left unset on the new row.
            _unitOfWork.CardImportHistoryRepository.Add(cardImportHistory);

            try
            {
                // Save commits the pending insert; if it throws, the catch reports failure and the
                // method still returns normally instead of rethrowing.
                _unitOfWork.Save();
                // Success is sent as the string "true" or "false", not a JSON boolean, and
                // "exception" is an empty string on success.
                JsonResult.Add(new JProperty("success", "true"));
                JsonResult.Add(new JProperty("message", "The card import was successfull added to card history table."));
                JsonResult.Add(new JProperty("exception", ""));
            }
            catch(Exception e)
            {
                JsonResult.Add(new JProperty("success", "false"));
                JsonResult.Add(new JProperty("message", "The card import failed to add the details into history table."));
                JsonResult.Add(new JProperty("exception", e.ToString()));
                // The log gets only the message and inner exception; the full exception text goes
                // back to the caller in the result.
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("CardImportHistory/AddCardImportHistory");
                Log.WebAPI.Error("The card import failed to add the details into history table.");
                Log.WebAPI.Error("Message:" + e.Message);
                Log.WebAPI.Error("Inner Exception:" + e.InnerException?.ToString());
            }

            return JsonResult;
        }
    }
}
