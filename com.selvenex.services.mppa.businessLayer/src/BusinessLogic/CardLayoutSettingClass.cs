/*
 * Creates, lists, edits and deletes card layout setting rows. Each row has its own Guid, points to
 * a card layout through CardLayoutsGuid, and carries a description, a position and a length. All
 * four operations work through one unit of work built around the context given to the constructor.
 * The add, edit and delete operations answer with a JSON object holding success, message and
 * exception as string properties, and they write failures to the Web API log. The read operation
 * copies every row into a model list.
 */
using com.selvenex.services.mppa.datamodel.UnitOfWork;
using com.selvenex.services.mppa.logger;
using com.selvenex.services.mppa.datamodel;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using System.Data.Entity.Infrastructure;

namespace com.selvenex.services.mppa.businessLayer.Models.BusinessLogic
{
    public class CardLayoutSettingClass
    {
        /// <summary>
        /// Wraps the context passed to the constructor. Every method reads and saves through it, so
        /// the caller's context decides what these calls see and write.
        /// </summary>
        private UnitOfWork _unitOfWork;

        /// <summary>
        /// The context is not created here, so whoever passes it in decides how long it lives and
        /// when it is disposed.
        /// </summary>
        public CardLayoutSettingClass(MPPAEntities context)
        {
            _unitOfWork = new UnitOfWork(context);
        }

        /// <summary>
        /// Builds a new entity with a freshly generated Guid, so any Guid on the incoming model is
        /// ignored. It copies the layout reference, description, position and length from the
        /// model. The result JSON uses the strings "true" and "false" for success, not JSON
        /// booleans, and exception is an empty string on success.
        /// </summary>
        public JObject AddCardLayoutSettings(CardLayoutSettingsModel cardLayoutSettingModel)
        {
            CardLayoutSetting cardLayoutSetting = new CardLayoutSetting();
            cardLayoutSetting.Guid = Guid.NewGuid();
            cardLayoutSetting.CardLayoutsGuid = cardLayoutSettingModel.CardLayoutsGuid;
            cardLayoutSetting.Description = cardLayoutSettingModel.Description;
            cardLayoutSetting.Position = cardLayoutSettingModel.Position;
            cardLayoutSetting.Length = cardLayoutSettingModel.Length;
            // Only registers the entity. Nothing is written until Save runs inside the try block,
            // which is where database and validation errors surface and get mapped to a response.
            _unitOfWork.CardLayoutSettingRepository.Add(cardLayoutSetting);

            JObject json = new JObject();
            try
            {
                _unitOfWork.Save();
                json.Add(new JProperty("success", "true"));
                json.Add(new JProperty("message", "The card layout settings was successfully added"));
                json.Add(new JProperty("exception", ""));
                return json;
            }
            catch (DbUpdateException e)
            {
                // Any database update failure is answered with the already-exists message. The
                // inner exception text is put both into the response and into the log.
                json.Add(new JProperty("success", "false"));
                json.Add(new JProperty("message", "A card layout settings with given details already exists."));
                json.Add(new JProperty("exception", e.InnerException.ToString()));
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("CardLayoutSetting/AddCardLayoutSettings");
                Log.WebAPI.Error("A card layout settings with given details already exists.");
                Log.WebAPI.Error("Message:" + e.Message);
                Log.WebAPI.Error("Inner Exception:" + e.InnerException.ToString());
                return json;
            }
            catch (System.Data.Entity.Validation.DbEntityValidationException e)
            {
                // Entity validation runs during Save before any SQL is sent, and a failure is
                // answered with a request to fill the empty fields. Here the response carries the
                // exception's own message rather than its inner exception.
                json.Add(new JProperty("success", "false"));
                json.Add(new JProperty("message", "Please complete all the empty fields."));
                json.Add(new JProperty("exception", e.Message.ToString()));
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("CardLayoutSetting/AddCardLayoutSettings");
                Log.WebAPI.Error("Please complete all the empty fields.");
                Log.WebAPI.Error("Message:" + e.Message);
                Log.WebAPI.Error("Inner Exception:" + e.InnerException?.ToString());
                return json;
            }
            catch (Exception e)
            {
                // Catches every other failure of the save. The exception property holds null when
                // the exception has no inner exception.
                json.Add(new JProperty("success", "false"));
                json.Add(new JProperty("message", "An error occured at adding new card layout settings."));
                json.Add(new JProperty("exception", e.InnerException?.ToString()));
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("CardLayoutSetting/AddCardLayoutSettings");
                Log.WebAPI.Error("An error occured at adding new card layout settings.");
                Log.WebAPI.Error("Message:" + e.Message);
                Log.WebAPI.Error("Inner Exception:" + e.InnerException?.ToString());
                return json;
            }
        }

        /// <summary>
        /// Reads every row without filtering or sorting and maps each one to a
        /// CardLayoutSettingsModel, so the list follows the repository's enumeration order. An
        /// empty table yields an empty list.
        /// </summary>
        public List<CardLayoutSettingsModel> GetCardLayoutSettings()
        {
            IQueryable<CardLayoutSetting> cardLayoutSettings = _unitOfWork.CardLayoutSettingRepository.GetAll();
            List<CardLayoutSettingsModel> _cardLayoutSettings = new List<CardLayoutSettingsModel>();
            foreach (CardLayoutSetting setting in cardLayoutSettings)
            {
                CardLayoutSettingsModel _setting = new CardLayoutSettingsModel();
                _setting.Guid = setting.Guid;
                // The entity's layout reference is nullable while the model's is not, so a missing
                // reference is returned as the default Guid value.
                _setting.CardLayoutsGuid = setting.CardLayoutsGuid ?? new Guid();
                _setting.Description = setting.Description;
                _setting.Position = setting.Position;
                _setting.Length = setting.Length;
                _cardLayoutSettings.Add(_setting);
            }
            return _cardLayoutSettings; ;
        }

        /// <summary>
        /// Looks the row up by the model's Guid and overwrites layout, description, position and
        /// length. The Guid itself never changes. An unknown Guid is answered as a failed edit.
        /// </summary>
        public JObject EditCardLayoutSettings(CardLayoutSettingsModel cardLayoutSettingModel)
        {
            JObject json = new JObject();
            try
            {
                // The lookup, the four field copies and the save all sit in one try, so a failure
                // at any of these steps ends in the single catch below instead of reaching the
                // caller.
                CardLayoutSetting cardLayoutSetting = _unitOfWork.CardLayoutSettingRepository.Find(cardLayoutSettingModel.Guid);
                cardLayoutSetting.CardLayoutsGuid = cardLayoutSettingModel.CardLayoutsGuid;
                cardLayoutSetting.Description = cardLayoutSettingModel.Description;
                cardLayoutSetting.Position = cardLayoutSettingModel.Position;
                cardLayoutSetting.Length = cardLayoutSettingModel.Length;
                _unitOfWork.Save();
                json.Add(new JProperty("success", "true"));
                json.Add(new JProperty("message", "The card layout setting has been successfully edited"));
                json.Add(new JProperty("exception", ""));
                return json;
            }
            catch (Exception e)
            {
                json.Add(new JProperty("success", "false"));
                json.Add(new JProperty("message", "An error occured at editing card layout settings details."));
                json.Add(new JProperty("exception", e.InnerException?.ToString()));
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("CardLayoutSetting/EditCardLayoutSettings");
                Log.WebAPI.Error("An error occured at editing card layout settings details.");
                Log.WebAPI.Error("Message:" + e.Message);
                Log.WebAPI.Error("Inner Exception:" + e.InnerException?.ToString());
                return json;
            }
        }

        /// <summary>
        /// The lookup, the deletion and the save are covered by the error handling, so an unknown
        /// Guid is answered as a failed deletion.
        /// </summary>
        public JObject DeleteCardLayoutSettings(Guid cardLayoutSettingGuid)
        {
            JObject json = new JObject();
            try
            {
                CardLayoutSetting cardLayoutSetting = _unitOfWork.CardLayoutSettingRepository.Find(cardLayoutSettingGuid);
                _unitOfWork.CardLayoutSettingRepository.Delete(cardLayoutSetting);
                _unitOfWork.Save();
                json.Add(new JProperty("success", "true"));
                json.Add(new JProperty("message", "The card layout setting has been successfully deleted"));
                json.Add(new JProperty("exception", ""));
                return json;
            }
            catch (Exception e)
            {
                // The response carries only the inner exception text, or null when there is none.
                // The outer exception message goes to the log alone.
                json.Add(new JProperty("success", "false"));
                json.Add(new JProperty("message", "An error occured at deleting card layout settings."));
                json.Add(new JProperty("exception", e.InnerException?.ToString()));
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("CardLayoutSetting/DeleteCardLayoutSettings");
                Log.WebAPI.Error("An error occured at deleting card layout settings.");
                Log.WebAPI.Error("Message:" + e.Message);
                Log.WebAPI.Error("Inner Exception:" + e.InnerException?.ToString());
                return json;
            }
        }
    }
}
