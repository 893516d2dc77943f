/*
 * Stores, reads, edits and deletes card layout records and their per-field settings through one
 * unit of work built from an Entity Framework context, returning either model objects or small
 * JSON result objects. Write operations stage entity changes on repositories and then call Save
 * inside a try block, whose handlers log the error and return success "false" with a message. The
 * create and edit paths call IsDescriptionUnique first, so a layout description cannot be reused
 * by another layout. Readers map entities to models, getting settings either from the layout's
 * navigation collection or from a separate query on the owning layout guid. Every method works
 * through the single unit of work created in the constructor.
 */
using com.selvenex.services.mppa.datamodel;
using com.selvenex.services.mppa.logger;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Validation;
using System.Linq;

namespace com.selvenex.services.mppa.businessLayer.Models.BusinessLogic
{
    public class CardLayoutClass
    {
        
        /// <summary>
        /// The class's only state. Each method reads and writes through it, so all calls on one
        /// instance share the same unit of work and context.
        /// </summary>
        datamodel.UnitOfWork.UnitOfWork _unitOfWork;
        

        public CardLayoutClass(MPPAEntities context)
        {
            _unitOfWork = new datamodel.UnitOfWork.UnitOfWork(context);
        }
        /// <summary>
        /// Copies the basic layout fields into a new entity with a fresh Guid. Settings, host,
        /// pre-auth and currency values are not copied here. The result carries three string
        /// properties: success, message and exception.
        /// </summary>
        public JObject AddCardLayout(CardLayoutModel cardLayoutModel)
        {
            CardLayout cardLayout = new CardLayout();
            cardLayout.Guid = Guid.NewGuid();
            cardLayout.CardTypesGuid = cardLayoutModel.CardTypeGuid;
            cardLayout.Number = cardLayoutModel.Number;
            cardLayout.Description = cardLayoutModel.CardLayoutDescription;
            cardLayout.GroupCode = cardLayoutModel.GroupCode;
            cardLayout.CardIssuer = cardLayoutModel.CardIssuer;
            cardLayout.CardCustomer = cardLayoutModel.CardCustomer;
            cardLayout.CardNumber = cardLayoutModel.CardNumber;
            
            // Add only stages the entity. Nothing reaches the database until Save, which is the
            // only call inside the try block.
            _unitOfWork.CardLayoutRepository.Add(cardLayout);


            JObject obj = new JObject();
            try
            {
                _unitOfWork.Save();
                 
                // "success" is the string "true" or "false", not a JSON boolean, so callers must
                // compare text.
                obj.Add(new JProperty("success", "true"));
                obj.Add(new JProperty("message", "The card layout was successfully added"));
                obj.Add(new JProperty("exception", ""));

                return obj;

            }
            catch (DbUpdateException e)
            {
                // DbUpdateException is caught before the general handler and reported as a
                // duplicate layout. The more specific catches have to come before catch
                // (Exception), or they would never run.
                obj.Add(new JProperty("success", "false"));
                obj.Add(new JProperty("message", "A card layout with given details already exists."));
                obj.Add(new JProperty("exception", e.InnerException.ToString()));
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("CardLayout/AddCardLayout");
                Log.WebAPI.Error("A card layout with given details already exists.");
                Log.WebAPI.Error("Message:" + e.Message);
                Log.WebAPI.Error("Inner Exception:" + e.InnerException.ToString());

                return obj;
            }
            catch (DbEntityValidationException e)
            {
                // Entity validation failures are reported as missing required fields. Here the
                // exception property holds the exception's own message rather than its inner
                // exception.
                obj.Add(new JProperty("success", "false"));
                obj.Add(new JProperty("message", "Please complete all the empty fields."));
                obj.Add(new JProperty("exception", e.Message.ToString()));
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("CardLayout/AddCardLayout");
                Log.WebAPI.Error("Please complete all the empty fields.");
                Log.WebAPI.Error("Message:" + e.Message);
                Log.WebAPI.Error("Inner Exception:" + e.InnerException);

                return obj;
            }
            catch(Exception e)
            {
                obj.Add(new JProperty("success", "false"));
                obj.Add(new JProperty("message", "An error occured at adding a card layout."));
                obj.Add(new JProperty("exception", e.InnerException.ToString()));
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("CardLayout/AddCardLayout");
                Log.WebAPI.Error("An error occured at adding a card layout.");
                Log.WebAPI.Error("Message:" + e.Message);
                Log.WebAPI.Error("Inner Exception:" + e.InnerException.ToString());

                return obj;
            }
        }

        /// <summary>
        /// Loads every layout and maps each one, with its settings, to a model. Each setting model
        /// gets only Description, Length and Position, so its Guid and Order keep their defaults.
        /// </summary>
        public List<CardLayoutModel> GetCardLayouts()
        {
            IQueryable<CardLayout> cardlayouts = _unitOfWork.CardLayoutRepository.GetAll();
            List<CardLayoutModel> tempList = new List<CardLayoutModel>();
            foreach (CardLayout c in cardlayouts)
            {
                CardLayoutModel clm = new CardLayoutModel();
                clm.CardLayoutGuid = c.Guid;
                clm.CardTypeGuid = c.CardTypesGuid;
                clm.Number = c.Number;
                clm.CardLayoutDescription = c.Description;
                clm.GroupCode = c.GroupCode;
                clm.CardIssuer = c.CardIssuer;
                clm.CardCustomer = c.CardCustomer;
                clm.CardNumber = c.CardNumber;
                List<CardLayoutSettingsModel> l = new List<CardLayoutSettingsModel>();

                // A layout whose settings collection is null gets an empty list rather than null,
                // so callers can always enumerate CardSettingsList.
                if (c.CardLayoutSettings != null)
                {
                    foreach (CardLayoutSetting csm in c.CardLayoutSettings)
                    {
                        CardLayoutSettingsModel clsm = new CardLayoutSettingsModel();
                        clsm.Description = csm.Description;
                        clsm.Length = csm.Length;
                        clsm.Position = csm.Position;
                        l.Add(clsm);
                    }
                }
                clm.CardSettingsList = l;
                tempList.Add(clm);
            }
            // Sorting happens in memory after mapping. The default string comparer puts a null
            // description before any text, so null, "Alpha", "Beta" comes out in that order.
            return tempList.OrderBy(y => y.CardLayoutDescription).ToList();
        }

        /// <summary>
        /// Finds the layout by guid and overwrites only its basic fields. Settings, host, pre-auth
        /// and currency stay untouched. The layout must exist, because a null Find result is
        /// dereferenced before the try block.
        /// </summary>
        public JObject EditCardLayoutDeprecated(CardLayoutModel cardLayoutModel)
        {
            CardLayout cl = _unitOfWork.CardLayoutRepository.Find(cardLayoutModel.CardLayoutGuid);
            cl.CardTypesGuid = cardLayoutModel.CardTypeGuid;
            cl.Number = cardLayoutModel.Number;
            cl.Description = cardLayoutModel.CardLayoutDescription;
            cl.GroupCode = cardLayoutModel.GroupCode;
            cl.CardIssuer = cardLayoutModel.CardIssuer;
            cl.CardCustomer = cardLayoutModel.CardCustomer;
            cl.CardNumber = cardLayoutModel.CardNumber;

            JObject obj = new JObject();
            try
            {
                _unitOfWork.Save();
                obj.Add(new JProperty("success", "true"));
                obj.Add(new JProperty("message", "The card layout has been successfully edited"));
                obj.Add(new JProperty("exception", ""));
                return obj;
            }
            catch (Exception e)
            {
                obj.Add(new JProperty("success", "false"));
                obj.Add(new JProperty("message", "There is an error in editing the card layout details."));
                // Convert.ToString on a null inner exception yields an empty string, so the
                // exception property is "" when there is no inner exception.
                obj.Add(new JProperty("exception", Convert.ToString(e.InnerException)));
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("CardLayout/EditCardLayoutDeprecated");
                Log.WebAPI.Error("There is an error in editing the card layout details.");
                Log.WebAPI.Error("Message:" + e.Message);
                Log.WebAPI.Error("Inner Exception:" + e.InnerException);

                return obj;
            }



        }

        /// <summary>
        /// Deletes only the layout row, and only its settings query is left unchanged. The
        /// null-conditional calls let a failure with no inner exception still produce a result,
        /// with a null exception property.
        /// </summary>
        public JObject DeleteCardLayout(Guid cardLayoutGuid)
        {
            CardLayout c = _unitOfWork.CardLayoutRepository.Find(cardLayoutGuid);
            _unitOfWork.CardLayoutRepository.Delete(c);

            
            JObject obj = new JObject();
            try
            {
                _unitOfWork.Save();
                obj.Add(new JProperty("success", "true"));
                obj.Add(new JProperty("message", "The card layout has been successfully deleted"));
                obj.Add(new JProperty("exception", ""));
                return obj;

            }
            catch (Exception e)
            {
                obj.Add(new JProperty("success", "false"));
                obj.Add(new JProperty("message", "There is an error in deleting the card layout"));
                obj.Add(new JProperty("exception", e.InnerException?.ToString()));
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("CardLayout/DeleteCardLayout");
                Log.WebAPI.Error("There is an error in deleting the card layout");
                Log.WebAPI.Error("Message:" + e.Message);
                Log.WebAPI.Error("Inner Exception:" + e.InnerException?.ToString());

                return obj;
            }

        }
        /// <summary>
        /// Returns true when no stored layout has exactly this description. For example, "Fleet"
        /// against stored "Fleet" and "Fuel" gives false.
        /// </summary>
        public bool IsDescriptionUnique(string description)
        {
           
            bool exists = _unitOfWork.CardLayoutRepository.GetAll()
                         .Where(x => x.Description == description)
                         .Any();
            return !exists;
        }

        /// <summary>
        /// Returns true when a layout with the parsed number already exists. Text that does not
        /// parse leaves the value at 0, so "abc" is checked as number 0, while "12" is checked as
        /// 12.
        /// </summary>
        public bool IsNumberUnique(string layoutNumber)
        {

           int layoutNumberInt = 0;
            Int32.TryParse(layoutNumber, out layoutNumberInt);
            bool exists = _unitOfWork.CardLayoutRepository.GetAll()
                         .Where(x => x.Number == layoutNumberInt)
                         .Any();
            return exists;

        }

        /// <summary>
        /// Parses the number the same way as IsNumberUnique. Returns a new, detached CardLayout
        /// that carries only CardNumber and Description. When nothing matches it returns an empty
        /// CardLayout, never null.
        /// </summary>
        public CardLayout GetLayoutByNumber(string layoutNumber) {
            
            int layoutNumberInt = 0;
            Int32.TryParse(layoutNumber, out layoutNumberInt);
            // SingleOrDefault throws InvalidOperationException if two layouts share the number.
            CardLayout layout = _unitOfWork.CardLayoutRepository.GetAll().Where(x => x.Number == layoutNumberInt).SingleOrDefault();
            CardLayout second = new CardLayout();
            if (layout != null)
            {
                second.CardNumber = layout.CardNumber;
                second.Description = layout.Description;
            }
            return second; 
        }

        /// <summary>
        /// Builds a full layout, including host, pre-auth and currency values, plus one setting row
        /// per model setting, and saves them together. Failures return dotted message keys instead
        /// of sentences.
        /// </summary>
        public JObject CreateCardLayout(CardLayoutModel cardModel)
        {
            JObject obj = new JObject();
            // Checked before anything is staged, so a duplicate description returns early and adds
            // nothing.
            if (IsDescriptionUnique(cardModel.CardLayoutDescription))
            {
                CardLayout cl = new CardLayout();
                cl.Guid = Guid.NewGuid();
                cl.CardTypesGuid = cardModel.CardTypeGuid;
                // Sets both the foreign key and the CardType navigation property. Find returns
                // whatever the repository yields for an unknown guid.
                cl.CardType = _unitOfWork.CardTypeRepository.Find(cardModel.CardTypeGuid);
                cl.Number = cardModel.Number;
                cl.Description = cardModel.CardLayoutDescription;
                cl.GroupCode = cardModel.GroupCode;
                cl.CardIssuer = cardModel.CardIssuer;
                cl.CardCustomer = cardModel.CardCustomer;
                cl.CardNumber = cardModel.CardNumber;
                cl.HostGuid = cardModel.HostGuid;
                cl.PreAuthAmount = cardModel.PreAuthAmount;
                cl.CurrencyValue = cardModel.CurrencyValue;
                cl.CurrencyCode = cardModel.CurrencyCode;

                _unitOfWork.CardLayoutRepository.Add(cl);

                // CardSettingsList must not be null, because Count is read on it. An empty list
                // skips the loop and saves a layout with no settings.
                if (cardModel.CardSettingsList.Count > 0)
                {
                    foreach (CardLayoutSettingsModel csm in cardModel.CardSettingsList)
                    {
                        CardLayoutSetting cls = new CardLayoutSetting();
                        // Each setting gets its own new Guid and points to the parent by both
                        // foreign key and navigation property, before it is added to the parent's
                        // collection.
                        cls.Guid = Guid.NewGuid();
                        cls.CardLayoutsGuid = cl.Guid;
                        cls.Description = csm.Description;
                        cls.Position = csm.Position;
                        cls.Length = csm.Length;
                        cls.CardLayout = cl;

                        cl.CardLayoutSettings.Add(cls);
                    }
                }


                try
                {
                    _unitOfWork.Save();
                    obj.Add(new JProperty("success", "true"));
                    obj.Add(new JProperty("message", "The layout has been successfully added"));
                    obj.Add(new JProperty("exception", ""));
                    return obj;

                }
                catch (Exception e)
                {
                    obj.Add(new JProperty("success", "false"));
                    obj.Add(new JProperty("message", "cardLayouts.errorAdding"));
                    // Unlike AddCardLayout, this returns the full exception text, including the
                    // stack trace and any inner exceptions.
                    obj.Add(new JProperty("exception", e.ToString()));
                    Log.WebAPI.Error("-----------------------------------------------");
                    Log.WebAPI.Error("CardLayout/CreateCardLayout");
                    Log.WebAPI.Error("There was a problem adding the Card Layout");
                    Log.WebAPI.Error("Message:" + e.Message);
                    Log.WebAPI.Error("Inner Exception:" + e.InnerException);

                    return obj;
                }

            }
            else
            {
                obj.Add(new JProperty("success", "false"));
                obj.Add(new JProperty("message", "cardLayouts.descriptionExist"));
                obj.Add(new JProperty("exception", ""));
                return obj;
            }

        }

        /// <summary>
        /// Maps one layout, with its card type description and its ordered settings, to a model.
        /// The guid must match a stored layout and its CardType must be present, because both are
        /// dereferenced without checks.
        /// </summary>
        public CardLayoutModel RetrieveCardLayout(Guid cardLayoutGuid)
        {
            CardLayout c = _unitOfWork.CardLayoutRepository.GetAll()
                    .Where(x => x.Guid == cardLayoutGuid).SingleOrDefault();
            CardLayoutModel clm = new CardLayoutModel();
            clm.CardLayoutGuid = c.Guid;
            clm.CardTypeGuid = c.CardTypesGuid;
            clm.Number = c.Number;
            clm.CardTypeDescription = c.CardType.Description;
            clm.CardLayoutDescription = c.Description;
            clm.GroupCode = c.GroupCode;
            clm.CardIssuer = c.CardIssuer;
            clm.CardCustomer = c.CardCustomer;
            clm.CardNumber = c.CardNumber;
            clm.HostGuid = c.HostGuid;
            clm.PreAuthAmount = c.PreAuthAmount;
            clm.CurrencyValue = c.CurrencyValue;
            clm.CurrencyCode = c.CurrencyCode;

            // Settings are fetched by a separate query on the foreign key rather than through the
            // layout's navigation collection.
            IQueryable<CardLayoutSetting> cls = _unitOfWork.CardLayoutSettingRepository.GetAll().Where(y => y.CardLayoutsGuid == clm.CardLayoutGuid);

            List<CardLayoutSettingsModel> list = new List<CardLayoutSettingsModel>();

            foreach (CardLayoutSetting setting in cls)
            {
                CardLayoutSettingsModel csm = new CardLayoutSettingsModel();

                // A setting with a null parent key gets a default Guid instead of throwing on
                // Value.
                csm.CardLayoutsGuid = setting.CardLayoutsGuid != null ? setting.CardLayoutsGuid.Value : new Guid();
                csm.Description = setting.Description;
                csm.Guid = setting.Guid;
                csm.Length = setting.Length;
                csm.Position = setting.Position;
                // Fixes display order by description. For example, settings "Luhn", "CardIssuer"
                // and "Other" get 5, 0 and -1, so after sorting the order is Other, CardIssuer,
                // Luhn.
                csm.Order = setting.Description == "CardIssuer" ? 0 :
                              setting.Description == "CardCustomer" ? 1 :
                              setting.Description == "CardNo" ? 2 :
                              setting.Description == "Additional" ? 3 :
                              setting.Description == "LuhnSector" ? 4 :
                              setting.Description == "Luhn" ? 5 : -1;


                list.Add(csm);

            }

            // OrderBy is stable, so settings with the same Order, such as several -1 entries, keep
            // the order the query returned them in.
            clm.CardSettingsList = list.OrderBy(z => z.Order).ToList(); ;
            return clm;
        }

        /// <summary>
        /// Updates a layout and replaces its whole settings list with the one in the model. The
        /// layout guid must exist, because the loaded entity is dereferenced without a null check.
        /// </summary>
        public JObject EditCardLayout(CardLayoutModel newCardModel)
        {
            JObject obj = new JObject();
            CardLayout cl = _unitOfWork.CardLayoutRepository.GetAll()
                .Where(x => x.Guid == newCardModel.CardLayoutGuid).SingleOrDefault();


            // Allows the save when the new description is unused, or when it equals the layout's
            // current one. Keeping "Fleet" on the "Fleet" layout passes through the second test.
            // Renaming to "Fuel" while another layout uses "Fuel" fails both tests and returns
            // descriptionExist.
            if (IsDescriptionUnique(newCardModel.CardLayoutDescription) ||
                cl.Description.Equals(newCardModel.CardLayoutDescription))
            {
                cl.CardTypesGuid = newCardModel.CardTypeGuid;
                cl.Number = newCardModel.Number;
                cl.Description = newCardModel.CardLayoutDescription;
                cl.GroupCode = newCardModel.GroupCode;
                cl.CardIssuer = newCardModel.CardIssuer;
                cl.CardCustomer = newCardModel.CardCustomer;
                cl.CardNumber = newCardModel.CardNumber;
                cl.HostGuid = newCardModel.HostGuid;
                cl.PreAuthAmount = newCardModel.PreAuthAmount;
                cl.CurrencyCode = newCardModel.CurrencyCode;
                cl.CurrencyValue = newCardModel.CurrencyValue;


                // Every existing setting of this layout is staged for deletion before the
                // replacements are added, and both happen in the same Save.
                IQueryable<CardLayoutSetting> cls = _unitOfWork.CardLayoutSettingRepository.GetAll().Where(y => y.CardLayoutsGuid == newCardModel.CardLayoutGuid);

                foreach (CardLayoutSetting cardSetting in cls)
                {
                    _unitOfWork.CardLayoutSettingRepository.Delete(cardSetting);
                }
                // Replacement rows take their Guid and parent key from the model instead of
                // generating new ones, so the client must supply them.
                foreach (CardLayoutSettingsModel csm in newCardModel.CardSettingsList)
                {
                    CardLayoutSetting clsm = new CardLayoutSetting();
                    clsm.CardLayoutsGuid = csm.CardLayoutsGuid;
                    clsm.Description = csm.Description;
                    clsm.CardLayoutsGuid = csm.CardLayoutsGuid;
                    clsm.Guid = csm.Guid;
                    clsm.Length = csm.Length;
                    clsm.Position = csm.Position;
                    
                    clsm.CardLayout = cl;
                    cl.CardLayoutSettings.Add(clsm);
                }

                try
                {
                    _unitOfWork.Save();
                    obj.Add(new JProperty("success", "true"));
                    obj.Add(new JProperty("message", "The layout has been successfully edited"));
                    obj.Add(new JProperty("exception", ""));
                    return obj;

                }
                catch (Exception e)
                {
                    obj.Add(new JProperty("success", "false"));
                    obj.Add(new JProperty("message", "cardLayouts.errorEditing"));
                    obj.Add(new JProperty("exception", e.ToString()));
                    Log.WebAPI.Error("-----------------------------------------------");
                    Log.WebAPI.Error("CardLayout/EditCardLayout");
                    Log.WebAPI.Error("An error occured at editing a card layout.");
                    Log.WebAPI.Error("Message:" + e.Message);
                    Log.WebAPI.Error("Inner Exception:" + e.InnerException?.ToString());
                    return obj;
                }



            }
            else
            {
                obj.Add(new JProperty("success", "false"));
                obj.Add(new JProperty("message", "cardLayouts.descriptionExist"));
                obj.Add(new JProperty("exception", ""));
                return obj;
            }
        }

        /// <summary>
        /// Deletes a layout and its settings, unless any card still uses the layout. The guid must
        /// exist, because the entity's Cards collection is read without a null check.
        /// </summary>
        public JObject RemoveCardLayout(Guid cardLayoutGuid)
        {
            JObject obj = new JObject();
            CardLayout entity = _unitOfWork.CardLayoutRepository.Find(cardLayoutGuid);
            // Refuses to delete while any card uses the layout. That early result has no exception
            // property, and nothing is saved.
            if (entity.Cards.Count() > 0)
            {
                obj.Add(new JProperty("success", "false"));
                obj.Add(new JProperty("message", "cardLayouts.FailDeleteLayoutMessage"));

                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("CardLayout/RemoveCardLayout");
                Log.WebAPI.Error("The card layout can't be deleted because there are cards using it!");
                return obj;
            }

            // The layout's settings are staged for deletion before the layout itself, and one Save
            // applies both.
            IQueryable<CardLayoutSetting> cls = _unitOfWork.CardLayoutSettingRepository.GetAll().Where(y => y.CardLayoutsGuid == entity.Guid);

            foreach (CardLayoutSetting cardSetting in cls)
            {
                _unitOfWork.CardLayoutSettingRepository.Delete(cardSetting);
            }

            _unitOfWork.CardLayoutRepository.Delete(entity);

            try
            {
                _unitOfWork.Save();
                obj.Add(new JProperty("success", "true"));
                obj.Add(new JProperty("message", "The layout has been successfully deleted"));
                obj.Add(new JProperty("exception", ""));
                return obj;
            }
            catch (Exception e)
            {
                obj.Add(new JProperty("success", "false"));
                obj.Add(new JProperty("message", "An error occured at deleting a card layout."));
                obj.Add(new JProperty("exception", e.ToString()));
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("CardLayout/RemoveCardLayout");
                Log.WebAPI.Error("An error occured at deleting a card layout.");
                Log.WebAPI.Error("Message:" + e.Message);
                Log.WebAPI.Error("Inner Exception:" + e.InnerException?.ToString());
                return obj;
            }
        }

    }
}
