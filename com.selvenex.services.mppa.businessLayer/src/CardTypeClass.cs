/*
 * Lists, adds, edits and deletes card types through one UnitOfWork built over the caller's
 * MPPAEntities context, mapping entities to CardTypeModel. Each write method stages its change and
 * calls Save inside a try. It then returns a JObject with the string fields success, message and
 * exception. A failed Save is logged to Log.WebAPI and reported as success "false" rather than
 * thrown.
 */
namespace com.selvenex.services.mppa.businessLayer.Models
{
    using com.selvenex.services.mppa.datamodel;
    using com.selvenex.services.mppa.datamodel.UnitOfWork;
    using com.selvenex.services.mppa.logger;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;

    public class CardTypeClass
    {
        /// <summary>
        /// Created once in the constructor and shared by every method, so all calls on one instance
        /// work through the same context.
        /// </summary>
        private UnitOfWork _unitOfWork;

        public CardTypeClass(MPPAEntities _context)
        {
            this._unitOfWork = new UnitOfWork(_context);
        }

        /// <summary>
        /// Copies only Guid and Description from each entity; an empty table gives an empty list,
        /// not null.
        /// </summary>
        public List<CardTypeModel> GetCardTypes()
        {
            var cardTypes = this._unitOfWork.CardTypeRepository.GetAll();

            var cardTypeModels = new List<CardTypeModel>();

            foreach (var cardType in cardTypes)
            {
                CardTypeModel cm = new CardTypeModel();
                cm.Guid = cardType.Guid;
                cm.Description = cardType.Description;

                cardTypeModels.Add(cm);
            }

            return cardTypeModels;
        }

        /// <summary>
        /// The new Guid is generated here, so any Guid in cardTypeModel is ignored. Add runs before
        /// the try, so only exceptions from Save are caught. Any Save failure is reported with the
        /// same message whatever its cause, e.g. {"success":"false","message":"The cardType already
        /// exists.","exception":""}.
        /// </summary>
        public JObject AddCardType(CardTypeModel cardTypeModel)
        {
            var cardType = new CardType();

            cardType.Guid = Guid.NewGuid();
            cardType.Description = cardTypeModel.Description;

            _unitOfWork.CardTypeRepository.Add(cardType);

            JObject json = new JObject();
            try
            {
                _unitOfWork.Save();

                json.Add(new JProperty("success", "true"));
                json.Add(new JProperty("message", "The cardType has been successfully added."));
                json.Add(new JProperty("exception", ""));

                return json;
            }
            catch(Exception ex)
            {
                json.Add(new JProperty("success", "false"));
                json.Add(new JProperty("message", "The cardType already exists."));
                // Add sends no exception text here, while Edit and Delete send only the inner
                // exception text, which is null when there is none.
                json.Add(new JProperty("exception", ""));

                // Each failure writes a separator line, the route, the message, and the exception
                // message and inner exception to the error log.
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("CardType/AddCardType");
                Log.WebAPI.Error("The cardType already exists.");
                Log.WebAPI.Error($"Message:" + ex.Message);
                Log.WebAPI.Error($"Inner Exception:" + ex.InnerException?.ToString());
                

                return json;
            }
            
        }

        /// <summary>
        /// Find runs outside the try, so its exceptions propagate. If Find yields null, setting
        /// Description throws inside the try and comes back as a failure JObject. Only Description
        /// is copied from the model.
        /// </summary>
        public JObject EditCardType(CardTypeModel cardTypeModel)
        {
            var cardType = _unitOfWork.CardTypeRepository.Find(cardTypeModel.Guid);
   
            JObject json = new JObject();
            try
            {
                cardType.Description = cardTypeModel.Description;

                _unitOfWork.Save();

                json.Add(new JProperty("success", "true"));
                json.Add(new JProperty("message", "The card type has been successfully edited"));
                json.Add(new JProperty("exception", ""));

                return json;
            }
            catch(Exception ex)
            {
                json.Add(new JProperty("success", "false"));
                json.Add(new JProperty("message", "There is an error in editing the card type details."));
                json.Add(new JProperty("exception", ex.InnerException?.ToString()));


                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("CardType/EditCardType");
                Log.WebAPI.Error("There is an error in editing the card type details.");
                Log.WebAPI.Error($"Message:" + ex.Message);
                Log.WebAPI.Error($"Inner Exception:" + ex.InnerException?.ToString());
                

                return json;

            }

        }

        /// <summary>
        /// userGuid is looked up in the card type repository, so it must be a card type's Guid.
        /// Find is outside the try, while Delete and Save failures are caught, logged and returned
        /// as success "false" with the inner exception text.
        /// </summary>
        public JObject DeleteCardType(Guid userGuid)
        {
            var cardType = _unitOfWork.CardTypeRepository.Find(userGuid);

            JObject json = new JObject();
            try
            {
                _unitOfWork.CardTypeRepository.Delete(cardType);
                _unitOfWork.Save();

                json.Add(new JProperty("success", "true"));
                json.Add(new JProperty("message", "The card type has been successfully deleted"));
                json.Add(new JProperty("exception", ""));

                return json;
            }
            catch(Exception ex)
            {
                json.Add(new JProperty("success", "false"));
                json.Add(new JProperty("message", "There is an error in deleting the card type"));
                json.Add(new JProperty("exception", ex.InnerException?.ToString()));

                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("CardType/DeleteCardType");
                Log.WebAPI.Error("There is an error in deleting the card type");
                Log.WebAPI.Error($"Message:" + ex.Message);
                Log.WebAPI.Error($"Inner Exception:" + ex.InnerException?.ToString());

                return json;
            }

        }

    }
}
