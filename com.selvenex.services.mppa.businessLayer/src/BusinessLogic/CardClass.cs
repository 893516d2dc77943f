/*
 * Manages fuel cards and their links to user accounts: it maps card rows into CardModel objects,
 * creates, edits, deactivates or deletes cards, and keeps IMEI and VIN rows and each user's
 * NumberOfCards counter in step with the link table. Most methods read and write through one
 * shared UnitOfWork and commit with its Save, so everything queued on that instance is written by
 * whichever Save runs next. A few methods open their own MPPAEntities context instead, and role
 * lookups use separate contexts too. When a user gets a first card, a registration email may be
 * sent through the card mandator's SMTP settings, with an HTML body built from the mandator's
 * template.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Net;
using System.Net.Mail;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Validation;
using com.selvenex.services.mppa.businessLayer.Models.Models;
using com.selvenex.services.mppa.datamodel.UnitOfWork;
using com.selvenex.services.mppa.datamodel;
using configuration = System.Web.Configuration.WebConfigurationManager;
using log = com.selvenex.services.mppa.logger.Log;

namespace com.selvenex.services.mppa.businessLayer.Models.BusinessLogic
{
    /// <summary>
    /// Business layer for cards; one instance wraps one UnitOfWork, and pending changes from one
    /// method stay tracked on that instance until a Save commits them.
    /// </summary>
    public class CardClass
    {
        /// <summary>
        /// Shared by every method that uses repositories; IMEI, VIN, link and card changes queued
        /// here are committed together by one Save call.
        /// </summary>
        private UnitOfWork _unitOfWork;

        /// <summary>
        /// The caller owns the context; the unit of work is built over it, so entities loaded
        /// through this class are tracked by that context.
        /// </summary>
        public CardClass(MPPAEntities _context)
        {
            _unitOfWork = new UnitOfWork(_context);
        }

        /// <summary>
        /// This method is used to get all the cards. 
        /// </summary>
        /// <returns> Card IQueryable </returns>
        public IQueryable<Card> GetCardsEnumerable() 
        {
            // Hands back the repository query without running it, so callers can still add filters
            // or paging that are translated to SQL before anything is loaded.
            IQueryable<Card> allCards = _unitOfWork.CardRepository.GetAll();
            return allCards.AsQueryable<Card>();
        }

        /// <summary>
        /// This method is used to get Card by user guid.
        /// </summary>
        /// <param name="userId">user guid</param>
        /// <returns> CardModel </returns>
        public CardModel GetCardByUserId(string userId)
        {
            // No matching user ends the method with null before any card work is done.
            AspNetUser user = _unitOfWork.UserRepository.GetAll().Where(u => u.Id == userId).FirstOrDefault();
            if (user == null)
                return null;

            // Prefers the link flagged IsDefault and falls back to the first link of any kind; a
            // user with no links at all makes the method return null further down.
            AspNetUsers_Cards usercard = user.AspNetUsers_Cards.Where(c => c.IsDefault).FirstOrDefault();
            if (usercard == null)
            {
                usercard = user.AspNetUsers_Cards.FirstOrDefault();
            }

            CardModel cardModel = new CardModel();
            if (usercard != null)
            {
                // The link holds only the card Guid, so the full card row is fetched separately to
                // fill the model.
                Card card = _unitOfWork.CardRepository.GetAll().Where(c => c.Guid == usercard.CardGuid).FirstOrDefault();

                cardModel.Guid = card.Guid;
                cardModel.PAN = card.PAN;
                cardModel.Track = card.Track;
                cardModel.UserId = userId;
                cardModel.Number = card.Number;
                cardModel.CardSystemTypesID = card.CardSystemTypesID;
                cardModel.ReleaseDate = card.ReleaseDate;
                cardModel.ExpiryDate = card.ExpiryDate;
                cardModel.IsActive = card.IsActive;
                cardModel.RequestMileage = card.RequestMileage;
                cardModel.RequestPIN = card.RequestPIN;
                cardModel.IsDefault = usercard.IsDefault;
                cardModel.EvcoId = card.EvcoId;

                // VIN is optional; a card without a VIN row leaves cardModel.VIN unset.
                VIN vin = _unitOfWork.VINRepository.GetAll().Where(i => i.Guid == card.VINGuid).FirstOrDefault();
                if (vin != null)
                    cardModel.VIN = vin.VinNumber;

                // SingleOrDefault throws if more than one mandator shares the Guid, and gives null
                // when none matches, which leaves the mandator fields empty.
                Mandator mandator = _unitOfWork.MandatorRepository.GetAll().SingleOrDefault(m => m.Guid == card.MandatorGuid);
                if (mandator != null)
                {
                    cardModel.MandatorName = mandator.Name;
                    cardModel.MandatorGuid = mandator.Guid;
                }

                if (user != null)
                {
                    cardModel.UserName = user.UserName;
                    cardModel.FirstName = user.FirstName;
                    cardModel.LastName = user.LastName;
                }

                // The layout is wrapped into its own CardLayoutModel only when the card's layout
                // Guid resolves to a row.
                var cardLayout = _unitOfWork.CardLayoutRepository.GetAll().SingleOrDefault(c => c.Guid == card.CardLayoutGuid);
                if (cardLayout != null)
                    cardModel.CardLayout = new CardLayoutModel
                    {
                        CardLayoutDescription = cardLayout.Description,
                        CardLayoutGuid = cardLayout.Guid
                    };
            }
            else
                cardModel = null;
            
            return cardModel;
        }

        /// <summary>
        /// This method is used to get all the cards with the user who are actively 
        /// linked to the cards and the card layout. 
        /// </summary>
        /// <returns> CardModel IQueryable </returns>
        public IQueryable<CardModel> GetCards() 
        {
            // Builds every card in memory, running separate queries per card: for 3 cards with 2
            // linked users each that is 1 card query plus 3 mandator, 6 user and 3 layout queries,
            // 13 in all.
            List<CardModel> cardsModel = new List<CardModel>();
            IQueryable<Card> cards = _unitOfWork.CardRepository.GetAll();

            foreach(Card card in cards) 
            {
                List<UsersFromCardModel> usersModel = new List<UsersFromCardModel>();
                CardModel cardModel = new CardModel();
                cardModel.Guid = card.Guid;
                cardModel.PAN = card.PAN;
                cardModel.Track = card.Track;
                cardModel.Number = card.Number;
                cardModel.CardSystemTypesID = card.CardSystemTypesID;
                cardModel.ReleaseDate = card.ReleaseDate;
                cardModel.ExpiryDate = card.ExpiryDate;
                cardModel.IsActive = card.IsActive;
    
                Mandator mandator = _unitOfWork.MandatorRepository.GetAll().SingleOrDefault(m => m.Guid == card.MandatorGuid);
                if (mandator != null)
                {
                    cardModel.MandatorName = mandator.Name;
                    cardModel.MandatorGuid = mandator.Guid;
                }
                
                // Every link row of the card is listed, whatever its IsDefault flag.
                ICollection<AspNetUsers_Cards> usersCards = card.AspNetUsers_Cards;

                foreach(AspNetUsers_Cards user in usersCards) 
                {
                    // Each link stores only the user Id, so the account is looked up to copy its
                    // names into the list entry.
                    AspNetUser usermodel = _unitOfWork.UserRepository.GetAll().Where(u => u.Id == user.UserId).FirstOrDefault();
                    UsersFromCardModel          cardUsersModel = new UsersFromCardModel
                    { 
                        UserId = usermodel.Id,
                        Username = usermodel.UserName,
                        FirstName = usermodel.FirstName,
                        LastName = usermodel.LastName
                    };
                    usersModel.Add(cardUsersModel);
                }

                cardModel.UsersList = usersModel;
                var cardLayout = _unitOfWork.CardLayoutRepository.GetAll().SingleOrDefault(c => c.Guid == card.CardLayoutGuid);
                if (cardLayout != null)
                    cardModel.CardLayout = new CardLayoutModel
                    {
                        CardLayoutDescription = cardLayout.Description,
                        CardLayoutGuid = cardLayout.Guid
                    };
                cardsModel.Add(cardModel);
            }

            // The list is already materialised, so any filtering a caller adds to the returned
            // IQueryable runs in memory, not in the database.
            return cardsModel.AsQueryable();
        }

        //used to return a list of cardModels (datatable purposes)
        public List<CardModel> MapToCardModel(IQueryable<Card> filteredCards)
        {
            // Runs the caller's filtered query once and maps each card; unlike GetCards it also
            // copies VINGuid, CardCustomerNumber and VehicleLicensePlate, so filtering and paging
            // happen in SQL before the per-card lookups.
            List<CardModel> cardsModel = new List<CardModel>();
            foreach (Card card in filteredCards)
            {
                CardModel cardModel = new CardModel();
                cardModel.Guid = card.Guid;
                cardModel.PAN = card.PAN;
                cardModel.Track = card.Track;
                cardModel.Number = card.Number;
                cardModel.CardSystemTypesID = card.CardSystemTypesID;
                cardModel.ReleaseDate = card.ReleaseDate;
                cardModel.ExpiryDate = card.ExpiryDate;
                cardModel.IsActive = card.IsActive;
                cardModel.VINGuid = card.VINGuid;
                cardModel.CardCustomerNumber = card.CardCustomerNumber;
                cardModel.VehicleLicensePlate = card.VehicleLicensePlate;

                Mandator mandator = _unitOfWork.MandatorRepository.GetAll().SingleOrDefault(m => m.Guid == card.MandatorGuid);
                if (mandator != null)
                {
                    cardModel.MandatorName = mandator.Name;
                    cardModel.MandatorGuid = mandator.Guid;
                }

                // Starts from an empty list so a card with no links still gets a non-null
                // UsersList.
                cardModel.UsersList = new List<UsersFromCardModel>();
                ICollection<AspNetUsers_Cards> usersCards = card.AspNetUsers_Cards;
                foreach (AspNetUsers_Cards user in usersCards)
                {
                    AspNetUser usermodel = _unitOfWork.UserRepository.GetAll().Where(u => u.Id == user.UserId).FirstOrDefault();
                    UsersFromCardModel cardUsersModel = new UsersFromCardModel
                    {
                        UserId = usermodel.Id,
                        Username = usermodel.UserName,
                        FirstName = usermodel.FirstName,
                        LastName = usermodel.LastName
                    };
                    cardModel.UsersList.Add(cardUsersModel);
                }

                var cardLayout = _unitOfWork.CardLayoutRepository.GetAll().SingleOrDefault(c => c.Guid == card.CardLayoutGuid);
                if(cardLayout != null)
                    cardModel.CardLayout = new CardLayoutModel
                    {
                        CardLayoutDescription = cardLayout.Description,
                        CardLayoutGuid = cardLayout.Guid
                    };
                cardsModel.Add(cardModel);
            }
            return cardsModel;
        }

        /// <summary>
        /// This method is used to get card by the card guid.
        /// </summary>
        /// <param name="key">card guid</param>
        /// <returns>Card model</returns>
        public CardModel GetCard(Guid key)
        {
            // Find looks the card up by primary key; the model receives the widest set of fields
            // of any read method here, including RequestMileage, RequestPIN, EvcoId and
            // ContractId.
            Card card = _unitOfWork.CardRepository.Find(key); 

            CardModel cardModel = new CardModel();
            cardModel.Guid = card.Guid;
            cardModel.PAN = card.PAN;
            cardModel.Track = card.Track;
            cardModel.ReleaseDate = card.ReleaseDate;
            cardModel.ExpiryDate = card.ExpiryDate;
            cardModel.IsActive = card.IsActive;
            cardModel.CardSystemTypesID = card.CardSystemTypesID;
            cardModel.Number = card.Number;
            cardModel.RequestMileage = card.RequestMileage;
            cardModel.RequestPIN = card.RequestPIN;
            cardModel.CardCustomerNumber = card.CardCustomerNumber;
            cardModel.VehicleLicensePlate = card.VehicleLicensePlate;
            cardModel.EvcoId = card.EvcoId;
            cardModel.ContractId = card.ContractId;

            // The mandator is fetched now but copied only after the IMEI and VIN lookups; a
            // missing mandator leaves MandatorGuid and MandatorName unset.
            Mandator mandator = _unitOfWork.MandatorRepository.GetAll().SingleOrDefault(m => m.Guid == card.MandatorGuid);

            // IMEI and VIN are stored in their own tables and linked by Guid, so the model gets
            // the readable identifier of each, not the foreign key.
            IMEI imei = _unitOfWork.ImeiRepository.GetAll().Where(i => i.Guid == card.IMEIGuid).FirstOrDefault();
            if (imei != null)
                cardModel.IMEI = imei.IMEIID;

            VIN vin = _unitOfWork.VINRepository.GetAll().Where(i => i.Guid == card.VINGuid).FirstOrDefault();
            if (vin != null)
                cardModel.VIN = vin.VinNumber;

            if (mandator != null)
            {
                cardModel.MandatorGuid = mandator.Guid;
                cardModel.MandatorName = mandator.Name;
            }

            // Lists every user linked to the card, in the same shape as GetCards produces.
            List<UsersFromCardModel> usersModel = new List<UsersFromCardModel>();
            ICollection<AspNetUsers_Cards> usersCards = card.AspNetUsers_Cards;
            foreach (AspNetUsers_Cards user in usersCards)
            {
                AspNetUser usermodel = _unitOfWork.UserRepository.GetAll().Where(u => u.Id == user.UserId).FirstOrDefault();
                UsersFromCardModel cardUsersModel = new UsersFromCardModel
                {
                    UserId = usermodel.Id,
                    Username = usermodel.UserName,
                    FirstName = usermodel.FirstName,
                    LastName = usermodel.LastName
                };
                usersModel.Add(cardUsersModel);
            }
            cardModel.UsersList = usersModel;

            var cardLayout = _unitOfWork.CardLayoutRepository.GetAll().SingleOrDefault(c => c.Guid == card.CardLayoutGuid);
            if (cardLayout != null)
                cardModel.CardLayout = new CardLayoutModel
                {
                    CardLayoutDescription = cardLayout.Description,
                    CardLayoutGuid = cardLayout.Guid
                };
            
            return cardModel;
        }

        /// <summary>
        /// This method is used to check if the number already exists
        /// </summary>
        /// <param name="number">number</param>
        /// <returns>true if found, false if not</returns>
        public bool CheckCardExistsByNumber(string number)
        {
            // Any becomes an existence query, so no card rows are loaded; the match is exact
            // equality on Number across all mandators.
            bool numberExists = _unitOfWork.CardRepository.GetAll().Any(c => c.Number == number);
            
            return numberExists;
        }

        /// <summary>
        /// This method is used to add a card. 
        /// </summary>
        /// <param name="card">card model</param>
        /// <returns> ResponseObject </returns>
        public ResponseObject AddCard(CardModel card)
        {
            // Set when linking a user or sending an email goes wrong after the card is saved;
            // those cases keep Success true and only change the message key.
            bool error = false;
            ResponseObject response = new ResponseObject();
            Card cardDb = new Card();
            // The Guid is always generated here, so any Guid in the incoming model is ignored.
            cardDb.Guid = Guid.NewGuid();
            cardDb.Track = card.Track;
            cardDb.PAN = card.PAN;
            cardDb.CardSystemTypesID = card.CardSystemTypesID;
            cardDb.ReleaseDate = card.ReleaseDate;
            cardDb.ExpiryDate = card.ExpiryDate;
            cardDb.IsActive = card.IsActive;
            cardDb.MandatorGuid = card.MandatorGuid;
            // card.CardLayout is read here and again in the PAN check, so callers must supply a
            // layout object.
            cardDb.CardLayoutGuid = card.CardLayout.CardLayoutGuid;
            cardDb.RequestMileage = card.RequestMileage;
            cardDb.Number = card.Number;
            // A missing RequestPIN defaults to true: null gives true, false stays false.
            cardDb.RequestPIN = card.RequestPIN.HasValue ? card.RequestPIN.Value : true;
            cardDb.CardCustomerNumber = card.CardCustomerNumber;
            cardDb.VehicleLicensePlate = card.VehicleLicensePlate;
            cardDb.EvcoId = card.EvcoId;
            cardDb.ContractId = card.ContractId;

            // The IMEI must be unused by every card; an existing IMEI row with the same IMEIID
            // rejects the add with cards.UniqueIMEI before anything is saved.
            if (card.IMEI != null)
            {
                var imeies = _unitOfWork.ImeiRepository.GetAll().Where(i => i.IMEIID == card.IMEI).FirstOrDefault();
                if (imeies != null)
                {
                    response = new ResponseObject
                    {
                        Success = false,
                        Message = "cards.UniqueIMEI",
                        Exception = string.Empty
                    };

                    return response;
                }
                else
                {
                    // The new IMEI row is only queued here; it is written with the card by the
                    // first Save in the try block.
                    IMEI imei = new IMEI();
                    imei.Guid = Guid.NewGuid();
                    imei.IMEIID = card.IMEI;
                    _unitOfWork.ImeiRepository.Add(imei);
                    cardDb.IMEIGuid = imei.Guid;
                }
            }

            // A VIN is also unique across all cards: when a VIN row with this number exists the
            // add fails with cards.UniqueVIN, otherwise a new row is queued and linked.
            if (card.VIN != null)
            {
                VIN vin = _unitOfWork.VINRepository.GetAll().Where(v => v.VinNumber == card.VIN).FirstOrDefault();
                if (vin == null)
                {
                    VIN vindb = new VIN {Guid = Guid.NewGuid(), VinNumber = card.VIN };
                    _unitOfWork.VINRepository.Add(vindb);
                    cardDb.VINGuid = vindb.Guid;
                }
                else
                {
                    response = new ResponseObject
                    {
                        Success = false,
                        Message = "cards.UniqueVIN",
                        Exception = string.Empty
                    };

                    return response;
                }
            }

            // PAN uniqueness is scoped to the layout: if PAN 1234 exists on layout A, adding 1234
            // on layout B passes, while 1234 on layout A fails with cards.UniquePAN.
            IQueryable<Card> filteredcards = _unitOfWork.CardRepository.GetAll().Where(x => x.PAN == card.PAN && x.CardLayoutGuid == card.CardLayout.CardLayoutGuid);
            if (filteredcards.Count() > 0)
            {
                response = new ResponseObject
                {
                    Success = false,
                    Message = "cards.UniquePAN",
                    Exception = string.Empty
                };

                return response;
            }

            try 
            {
                _unitOfWork.CardRepository.Add(cardDb); 
                // This first Save writes the card together with its queued IMEI and VIN rows; the
                // link steps below run only after the card exists.
                _unitOfWork.Save();

                // Each user is linked and saved one at a time, so an exception partway through
                // leaves the card and earlier links already committed.
                if (card.UsersList != null && card.UsersList.Count() > 0)
                {
                    foreach (UsersFromCardModel user in card.UsersList)
                    {
                        AspNetUser userDB = _unitOfWork.UserRepository.GetAll().Where(u => u.Id == user.UserId).FirstOrDefault();
                        // User and role are read through fresh contexts separate from the unit of
                        // work; the role's IsAssigned and IsSendEmail flags choose the branch
                        // below.
                        UserClass                       userClass = new UserClass(new MPPAEntities());
                        UserModel                       userModel = userClass.GetUserInfoByUsername(userDB.UserName);
                        AspNetRoleClass                 roleClass = new AspNetRoleClass(new MPPAEntities());
                        AspNetRoleModel                 roleModel = roleClass.GetRoleByGuid(userModel.RoleGuid);

                        // The link is added through the user's navigation collection, so the next
                        // Save on the unit of work inserts it.
                        AspNetUsers_Cards cardUser = new AspNetUsers_Cards
                        {
                            Guid = Guid.NewGuid(),
                            UserId = userDB.Id,
                            CardGuid = cardDb.Guid
                        };
                        userDB.AspNetUsers_Cards.Add(cardUser);

                        // Users without a password hash are counted only when their role has
                        // IsAssigned set; otherwise no Save runs here, the link added above stays
                        // tracked on the unit of work, and error is set.
                        if (userDB.PasswordHash == null)
                        {
                            if (roleModel != null && roleModel.IsAssigned == true)
                            {
                                userDB.NumberOfCards = userDB.NumberOfCards + 1;
                                _unitOfWork.Save();
                            }
                            else
                            {
                                log.WebAPI.Error("-----------------------------------------------");
                                log.WebAPI.Error("Card/AddCard");
                                log.WebAPI.Error("The password is null and cannot be set for user " + userDB.UserName + ".");
                                error = true;
                            }
                        }
                        else
                        {
                            // With a password, the email goes out only when the role does not have
                            // IsSendEmail set and the user has no cards yet: NumberOfCards 0 sends
                            // it and becomes 1, and a later card at 1 skips it.
                            if((roleModel != null && roleModel.IsSendEmail) || userDB.NumberOfCards >= 1)
                            {
                                userDB.NumberOfCards = userDB.NumberOfCards + 1;
                                _unitOfWork.Save();
                            }
                            else
                            {
                                try
                                {
                                    // The last name comes from the request's user entry, while the
                                    // address, user name and hash come from the database record.
                                    SendRegistrationEmail(user.LastName, userDB.Email, userDB.UserName, userDB.PasswordHash, card.MandatorGuid);
                                }
                                catch (Exception e)
                                {
                                    error = true;
                                    log.WebAPI.Error("-----------------------------------------------");
                                    log.WebAPI.Error("Card/AddCard");
                                    log.WebAPI.Error("There is an error in sending the email detailsfor user " + userDB.UserName + ".");
                                    log.WebAPI.Error("Message:" + e.Message);
                                    if (e.InnerException != null)
                                    {
                                        log.WebAPI.Error("Inner Exception:" + e.InnerException.ToString());
                                    }
                                }
                                // The counter rises and is saved even when the email failed, so
                                // the link is kept and only the response message reports the
                                // problem.
                                userDB.NumberOfCards = userDB.NumberOfCards + 1;
                                _unitOfWork.Save();
                            }
                        }
                     }
                }

                // Both outcomes report Success true; error only switches the message key to
                // cards.ErrorLinkingUserMessage.
                if(error)
                {
                    response = new ResponseObject()
                    {
                        Success = true,
                        Message = "cards.ErrorLinkingUserMessage",
                        Exception = string.Empty
                    };
                }
                else
                {
                    response = new ResponseObject()
                    {
                        Success = true,
                        Message = "Card was successfully added",
                        Exception = string.Empty
                    };
                }

                return response;
            }
            catch(DbUpdateException e)
            {
                response = new ResponseObject()
                {
                        Success = false,
                        Message = "cards.exist",
                        Exception = e.Message
                };

                log.WebAPI.Error("-----------------------------------------------");
                log.WebAPI.Error("Card/AddCard");
                log.WebAPI.Error("A card with given details already exists.");
                log.WebAPI.Error("Message:" + e.Message);
                if (e.InnerException != null)
                {
                    log.WebAPI.Error("Inner Exception:" + e.InnerException.ToString());
                }

                return response;
            }
            catch (DbEntityValidationException e)
            {
                response = new ResponseObject()
                {
                    Success = false,
                    Message = "cards.completeFields",
                    Exception = e.Message
                };

                log.WebAPI.Error("-----------------------------------------------");
                log.WebAPI.Error("Card/AddCard");
                log.WebAPI.Error("Please complete all the empty fields.");
                log.WebAPI.Error("Message:" + e.Message);
                if (e.InnerException != null)
                {
                    log.WebAPI.Error("Inner Exception:" + e.InnerException.ToString());
                }

                return response;
            }
            catch (Exception e)
            {
                response = new ResponseObject()
                {
                    Success = false,
                    Message = "cards.FailAddCardMessage",
                    Exception = e.Message
                };

                log.WebAPI.Error("-----------------------------------------------");
                log.WebAPI.Error("Card/AddCard");
                log.WebAPI.Error("An error occured at adding a card.");
                log.WebAPI.Error("Message:" + e.Message);
                if (e.InnerException != null)
                {
                    log.WebAPI.Error("Inner Exception:" + e.InnerException.ToString());
                }

                return response;
            }
        }

        /// <summary>
        /// This method is used to edit a card.
        /// </summary>
        /// <param name="cardModel">card model</param>
        /// <param name="cardGuid">card guid</param>
        /// <returns>Success if the card was edited, Failed if not</returns>
        public ResponseObject EditCard(Guid cardGuid, CardModel cardModel)
        {
            // Unlike AddCard, a linking problem here ends with Success false.
            ResponseObject               responseObject = new ResponseObject();
            bool error = false;

            // Find returns the tracked card, so the field assignments below are written by the
            // next Save without an explicit update call.
            Card cardModelDB = _unitOfWork.CardRepository.Find(cardGuid);
            // PAN uniqueness here is scoped to layout and mandator and skips the card itself, so
            // keeping its own PAN passes; AddCard checks PAN and layout only.
            IQueryable<Card> cards = _unitOfWork.CardRepository.GetAll().Where(x => x.PAN == cardModel.PAN && x.CardLayoutGuid == cardModel.CardLayout.CardLayoutGuid && x.Guid != cardGuid && x.MandatorGuid == cardModel.MandatorGuid);

            if (cards.Count() >= 1)
            {
                responseObject.Success = false;
                responseObject.Message = "cards.UniquePAN";
                responseObject.Exception = string.Empty;
                return responseObject;
            }
            
            // Every editable field is overwritten from the model, so a null in the model clears
            // the stored value.
            cardModelDB.PAN = cardModel.PAN;
            cardModelDB.ReleaseDate = cardModel.ReleaseDate;
            cardModelDB.Track = cardModel.Track;
            cardModelDB.CardSystemTypesID = cardModel.CardSystemTypesID;
            cardModelDB.ExpiryDate = cardModel.ExpiryDate;
            cardModelDB.IsActive = cardModel.IsActive;
            cardModelDB.Number = cardModel.Number;
            cardModelDB.MandatorGuid = cardModel.MandatorGuid;
            cardModelDB.CardLayoutGuid = cardModel.CardLayout.CardLayoutGuid;
            cardModelDB.RequestMileage = cardModel.RequestMileage;
            // Same default as AddCard: a missing RequestPIN becomes true.
            cardModelDB.RequestPIN = cardModel.RequestPIN.HasValue ? cardModel.RequestPIN.Value : true;
            cardModelDB.CardCustomerNumber = cardModel.CardCustomerNumber;
            cardModelDB.VehicleLicensePlate = cardModel.VehicleLicensePlate;
            cardModelDB.EvcoId = cardModel.EvcoId;
            cardModelDB.ContractId = cardModel.ContractId;

            // An empty or null IMEI removes the card's IMEI row; a non-empty one is either kept,
            // replaced or created.
            if (!string.IsNullOrEmpty(cardModel.IMEI))
            {
                //if imei exists in db
                if (cardModelDB.IMEIGuid != null)
                {
                    // The card's current IMEI row is fetched by its foreign key to compare the
                    // stored identifier with the requested one.
                    IMEI imeidb = _unitOfWork.ImeiRepository.GetAll().Where(i => i.Guid == cardModelDB.IMEIGuid).FirstOrDefault();
                    //if different as existing imei, delete and add new imei
                    if (imeidb.IMEIID != cardModel.IMEI)
                    {
                        // The new IMEI must not belong to any other row; a clash returns
                        // cards.UniqueIMEI before anything is saved.
                        IMEI checkimei = _unitOfWork.ImeiRepository.GetAll().Where(i => i.IMEIID == cardModel.IMEI).FirstOrDefault(); 
                        if (checkimei != null)
                        {
                            responseObject.Success = false;
                            responseObject.Message = "cards.UniqueIMEI";
                            responseObject.Exception = string.Empty;
                            return responseObject;
                        }
                        else
                        {
                            // The old row's delete and the new row's insert are only queued; both
                            // are written by a later Save on the unit of work.
                            _unitOfWork.ImeiRepository.Delete(imeidb);
                            IMEI imei = new IMEI();
                            imei.Guid = Guid.NewGuid();
                            imei.IMEIID = cardModel.IMEI;
                            _unitOfWork.ImeiRepository.Add(imei);
                            cardModelDB.IMEIGuid = imei.Guid;
                        }
                    }
                    //same imei, do nothing
                }
                //if imei does not exist in db, create and assign
                else
                {
                    // A card with no IMEI yet still needs a globally unused identifier before a
                    // row is created for it.
                    IMEI checkimei = _unitOfWork.ImeiRepository.GetAll().Where(i => i.IMEIID == cardModel.IMEI).FirstOrDefault(); 
                    if (checkimei != null)
                    {
                        responseObject.Success = false;
                        responseObject.Message = "cards.UniqueIMEI";
                        responseObject.Exception = string.Empty;
                        return responseObject;
                    }
                    IMEI imei = new IMEI();
                    imei.Guid = Guid.NewGuid();
                    imei.IMEIID = cardModel.IMEI;
                    _unitOfWork.ImeiRepository.Add(imei);
                    cardModelDB.IMEIGuid = imei.Guid;
                }
            }
            else
            {
                //if imei exists in db, delete imei and card.imei = null;
                IMEI imeidb = _unitOfWork.ImeiRepository.GetAll().Where(i => i.Guid == cardModelDB.IMEIGuid).FirstOrDefault();
                // Removing the row also clears the card's foreign key so the card no longer refers
                // to it.
                if (imeidb != null)
                {
                    _unitOfWork.ImeiRepository.Delete(imeidb);
                    cardModelDB.IMEIGuid = null;
                }
            }

            // Unlike the IMEI branch, only null counts as absent here. A VIN number with no row
            // gets a new row and replaces the card's old VIN row; a row that belongs to this card
            // is left as is; any other existing row fails with cards.UniqueVIN.
            if (cardModel.VIN != null)
            {
                VIN vin = _unitOfWork.VINRepository.GetAll().Where(v => v.VinNumber == cardModel.VIN).FirstOrDefault();
                if (vin == null)
                {
                    VIN vindb = new VIN { Guid = Guid.NewGuid(), VinNumber = cardModel.VIN };
                    _unitOfWork.VINRepository.Add(vindb);

                    if (cardModelDB.VINGuid != null)
                    {
                        VIN deletevin = _unitOfWork.VINRepository.GetAll().Where(v => v.Guid == cardModelDB.VINGuid).FirstOrDefault();
                        // The previous VIN row is removed so a card never points to more than one
                        // VIN row.
                        _unitOfWork.VINRepository.Delete(deletevin);
                    }

                    cardModelDB.VINGuid = vindb.Guid;
                }
                else if (cardModelDB.VINGuid != vin.Guid)
                {
                    responseObject.Success = false;
                    responseObject.Message = "cards.UniqueVIN";
                    responseObject.Exception = string.Empty;

                    return responseObject;
                }
            }
            else
            {
                // A null VIN removes the card's VIN row, if any, and clears the foreign key.
                VIN vin = _unitOfWork.VINRepository.GetAll().Where(i => i.Guid == cardModelDB.VINGuid).FirstOrDefault();
                if (vin != null)
                {
                    _unitOfWork.VINRepository.Delete(vin);
                    cardModelDB.VINGuid = null;
                }
            }

            //delete the User Card relation if the user has been unassigned
            foreach (AspNetUsers_Cards user in cardModelDB.AspNetUsers_Cards)
            {
                // Taken together, the branches below decrement NumberOfCards exactly when the user
                // is missing from cardModel.UsersList, default link or not; a user who stays
                // listed keeps the count. UsersList must be non-null here.
                AspNetUser userDB = _unitOfWork.UserRepository.GetAll().Where(u => u.Id == user.UserId).SingleOrDefault();
                if (userDB != null)
                {
                    if (!user.IsDefault && !cardModel.UsersList.Any(u => u.UserId == userDB.Id))
                    {
                        // Each decrement is saved straight away, so counters are updated even if a
                        // later step returns early.
                        userDB.NumberOfCards = userDB.NumberOfCards - 1;
                        _unitOfWork.Save();
                    }
                    else
                    {
                        if (cardModel.UsersList.Count() == 0)
                        {
                            userDB.NumberOfCards = userDB.NumberOfCards - 1;
                            _unitOfWork.Save();
                        }
                        else
                        {
                            UsersFromCardModel userModel = cardModel.UsersList.Where(u => u.UserId == userDB.Id).FirstOrDefault();
                            if (userModel == null)
                            {
                                userDB.NumberOfCards = userDB.NumberOfCards - 1;
                                _unitOfWork.Save();
                            }
                        }

                    }
                }
            }

            // Applies the same rule to the link rows: every link whose user is missing from
            // UsersList is deleted, default links included.
            IQueryable<AspNetUsers_Cards> cardsUsers = _unitOfWork.AspNetUsers_CardsRepository.GetAll().Where(c => c.CardGuid == cardModelDB.Guid);

            foreach (AspNetUsers_Cards user in cardsUsers)
            {
                if (!user.IsDefault && !cardModel.UsersList.Any(x => x.UserId == user.UserId))
                {
                    _unitOfWork.AspNetUsers_CardsRepository.Delete(user);
                }
                else
                {
                    if (cardModel.UsersList.Count() == 0)
                    {
                        _unitOfWork.AspNetUsers_CardsRepository.Delete(user);
                    }
                    else
                    {
                        UsersFromCardModel userModel = cardModel.UsersList.Where(x => x.UserId == user.UserId).FirstOrDefault();
                        if (userModel == null)
                        {
                            _unitOfWork.AspNetUsers_CardsRepository.Delete(user);
                        }
                    }
                }
            }
            // Commits the link deletions together with the card field edits and any queued IMEI
            // and VIN changes.
            _unitOfWork.Save();

            //add new User Card relation if needed
            if(cardModel.UsersList.Count() > 0) 
            {
                // Adds links only for listed users who are not linked yet; users already linked
                // are left untouched and not counted again.
                foreach(UsersFromCardModel user in cardModel.UsersList)
                {
                    AspNetUsers_Cards userCardDb = _unitOfWork.AspNetUsers_CardsRepository.GetAll().Where(c => c.CardGuid == cardModelDB.Guid && c.UserId == user.UserId).FirstOrDefault();
                    if (userCardDb == null)
                    {
                        AspNetUser userDB = _unitOfWork.UserRepository.GetAll().Where(u => u.Id == user.UserId).SingleOrDefault();
                        // An unknown user id is logged and skipped; the remaining users are still
                        // processed and error is set.
                        if (userDB == null)
                        {
                            log.WebAPI.Error("-----------------------------------------------");
                            log.WebAPI.Error("Card/EditCard");
                            log.WebAPI.Error("The user " + user.Username + " doesn't exist.");
                            error = true;
                            continue;
                        }
                        // Role flags come from separate contexts, as in AddCard, and choose
                        // whether the link is made and whether an email is sent.
                        UserClass userClass = new UserClass(new MPPAEntities());
                        UserModel userModel = userClass.GetUserInfoByUsername(userDB.UserName);
                        AspNetRoleClass roleClass = new AspNetRoleClass(new MPPAEntities());
                        AspNetRoleModel roleModel = roleClass.GetRoleByGuid(userModel.RoleGuid);
                        try
                        {
                            // Same branching as AddCard, except that here the link is created only
                            // inside each branch, so a password-less user whose role lacks
                            // IsAssigned gets no link at all.
                            if (userDB.PasswordHash == null)
                            {
                                if (roleModel != null && roleModel.IsAssigned == true)
                                {
                                    AspNetUsers_Cards userCard = new AspNetUsers_Cards
                                    {
                                        Guid = Guid.NewGuid(),
                                        UserId = userDB.Id,
                                        CardGuid = cardModelDB.Guid
                                    };
                                    userDB.AspNetUsers_Cards.Add(userCard);
                                    userDB.NumberOfCards = userDB.NumberOfCards + 1;
                                    _unitOfWork.Save();
                                }
                                else
                                {
                                    log.WebAPI.Error("-----------------------------------------------");
                                    log.WebAPI.Error("Card/EditCard");
                                    log.WebAPI.Error("The password is null and cannot be set for user " + userDB.UserName + ".");
                                    error = true;
                                }
                            }
                            else
                            {
                                if ((roleModel != null && roleModel.IsSendEmail) || userDB.NumberOfCards >= 1)
                                {
                                    AspNetUsers_Cards userCard = new AspNetUsers_Cards
                                    {
                                        Guid = Guid.NewGuid(),
                                        UserId = userDB.Id,
                                        CardGuid = cardModelDB.Guid
                                    };
                                    userDB.AspNetUsers_Cards.Add(userCard);
                                    userDB.NumberOfCards = userDB.NumberOfCards + 1;
                                    _unitOfWork.Save();
                                }
                                else
                                {
                                    // A failed email is logged and sets error, but the link and
                                    // counter update still go ahead below.
                                    try
                                    {
                                        SendRegistrationEmail(userDB.LastName, userDB.Email, userDB.UserName, userDB.PasswordHash, cardModel.MandatorGuid);
                                    }
                                    catch (Exception e)
                                    {
                                        error = true;
                                        log.WebAPI.Error("-----------------------------------------------");
                                        log.WebAPI.Error("Card/EditCard");
                                        log.WebAPI.Error("There is an error in sending the email details for user " + userDB.UserName + ".");
                                        log.WebAPI.Error("Message:" + e.Message);
                                        if (e.InnerException != null)
                                        {
                                            log.WebAPI.Error("Inner Exception:" + e.InnerException.ToString());
                                        }
                                    }
                                    AspNetUsers_Cards userCard = new AspNetUsers_Cards
                                    {
                                        Guid = Guid.NewGuid(),
                                        UserId = userDB.Id,
                                        CardGuid = cardModelDB.Guid
                                    };
                                    userDB.AspNetUsers_Cards.Add(userCard);
                                    userDB.NumberOfCards = userDB.NumberOfCards + 1;
                                    _unitOfWork.Save();
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            responseObject.Success = false;
                            responseObject.Message = "cards.FailAddCardMessage";
                            responseObject.Exception = e.ToString();

                            log.WebAPI.Error("-----------------------------------------------");
                            log.WebAPI.Error("Card/EditCard");
                            log.WebAPI.Error("There is an error in saving the card details.");
                            log.WebAPI.Error("Message:" + e.Message);
                            if (e.InnerException != null)
                            {
                                log.WebAPI.Error("Inner Exception:" + e.InnerException.ToString());
                            }

                            return responseObject;
                        }
                    }
                }
                // With a non-empty user list the method returns here, since everything was already
                // saved above and in each linking step.
                if (error)
                {
                    responseObject.Success = false;
                    responseObject.Message = "cards.ErrorLinkingUserMessage";
                    responseObject.Exception = string.Empty;
                }
                else
                {
                    responseObject.Success = true;
                    responseObject.Message = "Card was successfully edited";
                    responseObject.Exception = string.Empty;
                }
                return responseObject;
            }

            try
            {
                // Reached only when UsersList is empty; it commits anything still pending on the
                // unit of work.
                _unitOfWork.Save();
            }
            catch (Exception e)
            {
                responseObject.Success = false;
                responseObject.Message = "cards.FailAddCardMessage";
                responseObject.Exception = e.ToString();

                log.WebAPI.Error("-----------------------------------------------");
                log.WebAPI.Error("Card/EditCard");
                log.WebAPI.Error("There is an error in saving the card details.");
                log.WebAPI.Error("Message:" + e.Message);
                if (e.InnerException != null)
                {
                    log.WebAPI.Error("Inner Exception:" + e.InnerException.ToString());
                }

                return responseObject;
            }


            responseObject.Success = true;
            responseObject.Message = "Card was successfully edited";
            responseObject.Exception = string.Empty;

            return responseObject;
        }

        /// <summary>
        /// This method is used to delete a card.
        /// </summary>
        /// <param name="cardguid">card guid</param>
        /// <returns> Success if the card was deleted, Failed if not </returns>
        public ResponseObject DeleteCard(Guid cardguid)
        {
            // Find returns the tracked card, so the IsActive change or deletion below is written
            // by the single Save at the end of the try block.
            Card card = _unitOfWork.CardRepository.Find(cardguid);
            
            try
            {
                ResponseObject response = new ResponseObject();

                // Cards with transactions are only deactivated, never deleted; cards with linked
                // users are deactivated too; only a card with neither is removed, along with its
                // VIN and IMEI rows. Every outcome, success included, is logged at Error level.
                if (card.Transactions.Count() > 0)
                {
                    card.IsActive = false;
                    if (card.AspNetUsers_Cards.Count() > 0)
                    {
                        response.Success = true;
                        response.Message = "cards.DeactiveCardWithTransactionAndUser";
                        log.WebAPI.Error("-----------------------------------------------");
                        log.WebAPI.Error("Card/DeleteCard");
                        log.WebAPI.Error("The card has been deactivated because it has an user assigned and transactions!");
                    }
                    else
                    {
                        response.Success = true;
                        response.Message = "cards.DeactiveCardWithTransaction";
                        log.WebAPI.Error("-----------------------------------------------");
                        log.WebAPI.Error("Card/DeleteCard");
                        log.WebAPI.Error("The card has been deactivated because it has transactions!");
                    }
                }
                else if (card.AspNetUsers_Cards.Count() > 0)
                {
                    card.IsActive = false;
                    response.Success = true;
                    response.Message = "cards.DeactiveCardWithUser";
                    log.WebAPI.Error("-----------------------------------------------");
                    log.WebAPI.Error("Card/DeleteCard");
                    log.WebAPI.Error("The card has been deactivated because it has an user assigned!");
                }
                else
                {
                    // The card's VIN and IMEI rows are queued for deletion with the card itself,
                    // so one Save removes all three.
                    VIN vin = _unitOfWork.VINRepository.GetAll().Where(v => v.Guid == card.VINGuid).FirstOrDefault();
                    if (vin != null)
                    {
                        _unitOfWork.VINRepository.Delete(vin);
                    }
                    IMEI imei = _unitOfWork.ImeiRepository.GetAll().Where(im => im.Guid == card.IMEIGuid).FirstOrDefault();
                    if (imei != null)
                    {
                        _unitOfWork.ImeiRepository.Delete(imei);
                    }
                    _unitOfWork.CardRepository.Delete(card);
                    response.Success = true;
                    response.Message = "cards.SuccessDeleteCardMessage";
                    log.WebAPI.Error("-----------------------------------------------");
                    log.WebAPI.Error("Card/DeleteCard");
                    log.WebAPI.Error("The card was successfully deleted!");
                }
                _unitOfWork.Save(); 
                return response;
            }
            catch (Exception e)
            {
                ResponseObject response = new ResponseObject
                {
                    Success = false,
                    Message = "cards.FailDeleteCardMessage",
                    Exception = e.Message
                };

                log.WebAPI.Error("-----------------------------------------------");
                log.WebAPI.Error("Card/DeleteCard");
                log.WebAPI.Error("An error occured at deleting a card.");
                log.WebAPI.Error("Message:" + e.Message);
                if (e.InnerException != null)
                    log.WebAPI.Error("Inner Exception:" + e.InnerException.ToString());

                return response;
            }
        }

        /// <summary>
        /// This method is used to get the card system type of a card.
        /// </summary>
        /// <param name="key">card guid</param>
        /// <returns>Card system type model</returns>
        public CardSystemTypeModel GetCardSystemTypeByCardGuid(Guid key)
        {
            // Reads the type through the card's CardSystemType navigation property; a key with no
            // card leaves cardDB null.
            Card cardDB = _unitOfWork.CardRepository.GetAll().SingleOrDefault(c => c.Guid == key);

            CardSystemTypeModel model = new CardSystemTypeModel();
            model.Guid = cardDB.CardSystemType.Guid;
            model.Description = cardDB.CardSystemType.Description;
            model.Number = cardDB.CardSystemType.Number;
            model.LastChangedByUser = cardDB.CardSystemType.LastChangedByUser;
            model.LastChangedDateTime = cardDB.CardSystemType.LastChangedDateTime;

            return model; 
        }

        /// <summary>
        /// This method is used to get all the card system types. 
        /// </summary>
        /// <returns> List<CardSystemTypeModel> </returns>
        public List<CardSystemTypeModel> GetCardSystemTypes()
        {
            // Maps every system type row one to one, with no filtering or ordering.
            IQueryable<CardSystemType> cardsTypesDB = _unitOfWork.CardSystemTypeRepository.GetAll();
            List<CardSystemTypeModel> cardsModel = new List<CardSystemTypeModel>();

            foreach (CardSystemType cardModel in cardsTypesDB)
            {
                CardSystemTypeModel model = new CardSystemTypeModel();
                model.Guid = cardModel.Guid;
                model.Description = cardModel.Description;
                model.Number = cardModel.Number;
                model.LastChangedByUser = cardModel.LastChangedByUser;
                model.LastChangedDateTime = cardModel.LastChangedDateTime;
                
                cardsModel.Add(model);
            }

            return cardsModel;
        }

        /// <summary>
        /// This method is used to delete a multitude of cards.
        /// </summary>
        /// <param name="CardGuids">list of cards' guids</param>
        /// <returns> Success if the cards were deleted, Failed if not</returns>
        public ResponseObject DeleteCards(List<GuidModel> CardGuids)
        {
            // Stays true only while every found card is deleted; one deactivated card switches the
            // message to cards.SuccessInactivateCards. A null list returns the response as
            // constructed, with nothing set.
            ResponseObject                responseObject = new ResponseObject();
            bool delete = true;
            if (CardGuids != null)
            {
                foreach (GuidModel cards in CardGuids)
                {
                    // Unknown Guids are skipped. Example: three Guids, one card with transactions,
                    // one unknown: one card is deleted, one deactivated, and the message is
                    // cards.SuccessInactivateCards.
                    Card card = _unitOfWork.CardRepository.Find(cards.ModelGuid);
                    if(card != null)
                    {
                        // Same rule as DeleteCard: only a card with no transactions and no linked
                        // users is deleted.
                        if (card.Transactions.Count() <= 0 && card.AspNetUsers_Cards.Count() == 0)
                        {
                            VIN vin = _unitOfWork.VINRepository.GetAll().Where(v => v.Guid == card.VINGuid).FirstOrDefault();
                            if (vin != null)
                            {
                                _unitOfWork.VINRepository.Delete(vin);
                            }
                            IMEI imei = _unitOfWork.ImeiRepository.GetAll().Where(im => im.Guid == card.IMEIGuid).FirstOrDefault();
                            if (imei != null)
                            {

                                _unitOfWork.ImeiRepository.Delete(imei);
                            }
                            _unitOfWork.CardRepository.Delete(card);
                        }
                        else
                        {
                            delete = false;
                            card.IsActive = false;
                        }
                    }

                }                
                try
                {
                    // One Save covers every card in the batch, so a failure writes none of the
                    // deletions or deactivations.
                    _unitOfWork.Save();
                    responseObject.Success = true;
                    if (delete)
                    {
                        responseObject.Message = "cards.SuccessDeleteCards";
                    }
                    else if (!delete)
                    {
                        responseObject.Message = "cards.SuccessInactivateCards";
                    }
                }
                catch(Exception e)
                {
                    responseObject.Success = false;
                    responseObject.Message = "cards.FailedDeleteCards";
                    responseObject.Exception = e.Message;
                    log.WebAPI.Error("-----------------------------------------------");
                    log.WebAPI.Error("Card/DeleteCards");
                    log.WebAPI.Error("An error occured at deleting the selected cards.");
                    log.WebAPI.Error("Message:" + e.Message);
                    if (e.InnerException != null)
                        log.WebAPI.Error("Inner Exception:" + e.InnerException.ToString());
                }       
            }
            return responseObject;
        }

         /// <summary>
        /// This method unassigns the users of a multitude of cards.
        /// </summary>
        /// <param name="CardGuids">list of cards' guids</param>
        /// <returns> Success if the users were unassigned, Failed if not</returns>
        public ResponseObject UnassignUsers(List<GuidModel> CardGuids)
        {
            // Removes every user link from each listed card and decrements each linked user's
            // counter; like DeleteCards, unknown cards are skipped and a null list returns the
            // untouched response.
            ResponseObject                      responseObject = new ResponseObject();
            if (CardGuids != null)
            {
                foreach (GuidModel cards in CardGuids)
                {
                    Card card = _unitOfWork.CardRepository.Find(cards.ModelGuid); 
                    if(card != null)
                    {
                        if (card.AspNetUsers_Cards.Count() > 0) 
                        {
                            foreach (AspNetUsers_Cards user in card.AspNetUsers_Cards)
                            {
                                // The link stores the user id as a string; new Guid throws
                                // FormatException if it is not in a GUID format, and this happens
                                // outside the try, so the exception reaches the caller.
                                AspNetUser userDB = _unitOfWork.UserRepository.Find(new Guid(user.UserId));

                                if (userDB != null)
                                {
                                    userDB.NumberOfCards = userDB.NumberOfCards - 1;
                                }
                            }
                        }

                        // Link rows are queried afresh from their repository and deleted; the
                        // counter changes and deletions are committed by the single Save below.
                        IQueryable<AspNetUsers_Cards> cardsUsers = _unitOfWork.AspNetUsers_CardsRepository.GetAll().Where(c => c.CardGuid == card.Guid);
                        foreach (AspNetUsers_Cards user in cardsUsers)
                        {
                            _unitOfWork.AspNetUsers_CardsRepository.Delete(user);
                        }
                    }
                }
                try
                {
                    _unitOfWork.Save();
                    responseObject.Success = true;
                    responseObject.Message = "cards.SuccessUnassignCards";
                }
                catch(Exception e)
                {
                    responseObject.Success = false;
                    responseObject.Message = "cards.FailedUnassignCards";
                    responseObject.Exception = e.Message;
                    log.WebAPI.Error("-----------------------------------------------");
                    log.WebAPI.Error("Card/UnassignCards");
                    log.WebAPI.Error("An error occured at unassigning the selected cards.");
                    log.WebAPI.Error("Message:" + e.Message);
                    if (e.InnerException != null)
                        log.WebAPI.Error("Inner Exception:" + e.InnerException.ToString());
                }
            }
            return responseObject;
        }

        /// <summary>
        /// This method is used to send an email to a recently added user
        /// </summary>
        /// <param name="lastName">lastName</param>
        /// <param name="email">email</param>
        /// <param name="userName">userName</param>
        /// <param name="passwordHash">passwordHash</param>
        /// <param name="mandatorGuid">mandator guid</param>
        public void SendRegistrationEmail(string lastName, string email, string userName, string passwordHash, Guid mandatorGuid)
        {
            // The mandator supplies the sender address, SMTP host, port and credentials as well as
            // the email subject and body template.
            Mandator mandator = _unitOfWork.MandatorRepository.GetAll().Where(m => m.Guid == mandatorGuid).SingleOrDefault();
            string subject = mandator.RegisterUserEmailSubject;
            string parsedMailBodyBefore = ParseAssignedCardEmailBody(lastName, email, userName, passwordHash, mandator);

            // Global SMTP settings such as SSL and delivery method are read from the web
            // configuration of the current request's application, so this needs an active HTTP
            // request.
            System.Configuration.Configuration     configSection = configuration.OpenWebConfiguration(HttpContext.Current.Request.ApplicationPath);
            System.Net.Configuration.MailSettingsSectionGroup     mailSettings = (System.Net.Configuration.MailSettingsSectionGroup)configSection.GetSectionGroup("system.net/mailSettings");

            System.Net.Mail.MailAddress        mailAddressFrom = new System.Net.Mail.MailAddress(mandator.SmtpSender, mandator.Name);
            System.Net.Mail.MailAddress        mailAddressTo = new System.Net.Mail.MailAddress(email, lastName);
            string password = mandator.SmtpPassword;

            System.Net.Mail.SmtpClient mySmtpClient = new System.Net.Mail.SmtpClient();
            
            // With neither SMTP user name nor password set, credential use, delivery format and
            // pickup directory come from configuration; otherwise explicit credentials are used,
            // and an empty user name falls back to the sender address, e.g. no user name with
            // password x logs in as the sender address with x.
            if (string.IsNullOrEmpty(mandator.SmtpUsername) && string.IsNullOrEmpty(mandator.SmtpPassword))
            {
                mySmtpClient = new System.Net.Mail.SmtpClient
                {
                    Host = mandator.SmtpHost,
                    Port = mandator.SmtpPort,
                    EnableSsl = mailSettings.Smtp.Network.EnableSsl,
                    DeliveryMethod = mailSettings.Smtp.DeliveryMethod,
                    UseDefaultCredentials = mailSettings.Smtp.Network.DefaultCredentials,
                    DeliveryFormat = mailSettings.Smtp.DeliveryFormat,
                    PickupDirectoryLocation = mailSettings.Smtp.SpecifiedPickupDirectory.PickupDirectoryLocation
                };
            }
            else
            {
                mySmtpClient = new System.Net.Mail.SmtpClient
                {
                    Host = mandator.SmtpHost,
                    Port = mandator.SmtpPort,
                    EnableSsl = mailSettings.Smtp.Network.EnableSsl,
                    DeliveryMethod = mailSettings.Smtp.DeliveryMethod,
                    UseDefaultCredentials = false,
                    Credentials = new System.Net.NetworkCredential(string.IsNullOrEmpty(mandator.SmtpUsername) ? mailAddressFrom.Address : mandator.SmtpUsername, password)
                };
            }

            System.Net.Mail.MailMessage        myMessage = new System.Net.Mail.MailMessage(mailAddressFrom, mailAddressTo);
            myMessage.Subject = subject;
            myMessage.Body = parsedMailBodyBefore;
            // The using block disposes the message after sending; any send failure propagates to
            // the caller, which in AddCard and EditCard is caught and logged.
            using (System.Net.Mail.MailMessage message = myMessage)
            {
                // The body is sent as HTML, which is why ParseAssignedCardEmailBody HTML-encodes
                // the values it inserts.
                message.IsBodyHtml = true;
                mySmtpClient.Send(message);
            }
        }

        /// <summary>
        /// This method is used to parsed the mail set for card actions
        /// </summary>
        /// <param name="lastName">lastName</param>
        /// <param name="email">email</param>
        /// <param name="userName">userName</param>
        /// <param name="passwordHash">passwordHash</param>
        /// <param name="mandator">mandator</param>
        /// <returns>string</returns>
        private string ParseAssignedCardEmailBody(string lastName, string email, string userName, string passwordHash, Mandator mandator)
        {
            // Replaces the template tokens in turn: %n% with the last name, %u% with the user
            // name, %e% with the email, each HTML-encoded, so a last name A&B becomes A&amp;B. %p%
            // is replaced with an empty string, so the passwordHash argument never reaches the
            // body.
            string toReplace = mandator.RegisterUserEmailBody;
            string bodyParsed = toReplace.Replace("%n%", HttpUtility.HtmlEncode(lastName))
                        .Replace("%p%", string.Empty)
                        .Replace("%u%", HttpUtility.HtmlEncode(userName))
                        .Replace("%e%", HttpUtility.HtmlEncode(email));
            return bodyParsed;
        }

        /// <summary>
        /// Sets the card's mileage and saves; a save failure is logged and swallowed, so the caller
        /// gets no signal either way.
        /// </summary>
        public void UpdateCardMileage(Guid cardGuid, int mileage)
        {
            Card card = _unitOfWork.CardRepository.GetAll().Where(c => c.Guid == cardGuid).FirstOrDefault();

            card.Mileage = mileage;

            try
            {
                _unitOfWork.Save();
            }
            catch (Exception e)
            {
                log.WebAPI.Error(e);
            }
        }

        /// <summary>
        /// Returns the logged-in user's online cards and fleet cards in two lists; with no
        /// logged-in user both lists come back empty, never null.
        /// </summary>
        public CardsModel GetCardsForUser()
        {
            // This method works on its own context for the user, aliases and VINs, while fleet
            // cards are loaded through the shared unit of work.
            MPPAEntities model = new MPPAEntities();
            UserClass userClass = new UserClass(model);
            UserModel user = userClass.GetUserLoggedIn();

            AspNetUser userLogged = user == null ? null : model.AspNetUsers.Where(u => u.Id == user.Id).FirstOrDefault();

            CardsModel cardsModel = new CardsModel();
            cardsModel.onlineCards = new List<CardAliasModel>();
            cardsModel.fleetCards = new List<CardModel>();

            if (user != null)
            {
                // Online cards are the user's CardAlias rows; each stored UserId string is parsed
                // back into a Guid for the model.
                List<CardAlia> onlineCards = model.CardAlias.Where(x => x.UserId == user.Id.ToString()).ToList();

                foreach (CardAlia card in onlineCards)
                {
                    cardsModel.onlineCards.Add(new CardAliasModel
                    {
                        Guid = card.Guid,
                        AliasId = card.AliasId,
                        CountryCode = card.CountryCode,
                        DisplayText = card.DisplayText,
                        ExpMonth = card.ExpMonth,
                        ExpYear = card.ExpYear,
                        HolderName = card.HolderName,
                        Lifetime = card.Lifetime,
                        MaskedNumber = card.MaskedNumber,
                        Name = card.Name,
                        PaymentMethod = card.PaymentMethod,
                        UserId = new Guid(card.UserId),
                        IsDefault = card.IsDefault
                    });
                }

                // Fleet cards come from the user's link rows; each card is fetched by the link's
                // Guid and its IsDefault flag is copied from the link.
                foreach (AspNetUsers_Cards fleetcard in userLogged.AspNetUsers_Cards)
                {

                    Card card = _unitOfWork.CardRepository.GetAll().Where(c => c.Guid == fleetcard.CardGuid).FirstOrDefault();
                    string vin = null;
                    // The VIN number is looked up only when the card has a VIN foreign key;
                    // otherwise vin stays null.
                    if (card.VINGuid != null)
                    {
                        VIN cardvin = model.VINs.Where(x => x.Guid == card.VINGuid).FirstOrDefault();
                        vin = cardvin.VinNumber;
                    }
                    cardsModel.fleetCards.Add(new CardModel
                    {
                        Guid = card.Guid,
                        CardSystemTypesID = card.CardSystemTypesID,
                        ExpiryDate = card.ExpiryDate,
                        IsActive = card.IsActive,
                        MandatorGuid = card.MandatorGuid,
                        Number = card.Number,
                        PAN = card.PAN,
                        ReleaseDate = card.ReleaseDate,
                        RequestMileage = card.RequestMileage,
                        RequestPIN = card.RequestPIN,
                        Track = card.Track,
                        UserId = userLogged.Id,
                        FirstName = userLogged.FirstName,
                        LastName = userLogged.LastName,
                        UserName = userLogged.UserName,
                        MandatorName = card.Mandator.Name,
                        VIN = vin,
                        IsDefault = fleetcard.IsDefault,
                        VehicleLicensePlate = card.VehicleLicensePlate
                    });
                }
                return cardsModel;
            }
            else
            {
                return cardsModel;
            }
        }

        /// <summary>
        /// Makes one card the logged-in user's default: all other links of that user get IsDefault
        /// false and the chosen link true, and one SaveChanges applies both so at most one default
        /// remains after success.
        /// </summary>
        public bool SetCardDefault(Guid CardGuid)
        {
            MPPAEntities model = new MPPAEntities();
            UserClass userClass = new UserClass(model);

            UserModel user = userClass.GetUserLoggedIn();

            if (user != null)
            {
                List<AspNetUsers_Cards> listCards = model.AspNetUsers_Cards.Where(c => c.CardGuid != CardGuid && c.UserId == user.Id).ToList();

                foreach (AspNetUsers_Cards card in listCards)
                {
                    card.IsDefault = false;
                }

                // The target link must belong to the logged-in user; save errors are logged and
                // reported as false, as is the absence of a logged-in user.
                AspNetUsers_Cards cardDefault = model.AspNetUsers_Cards.Where(c => c.CardGuid == CardGuid && c.UserId == user.Id).FirstOrDefault();
                cardDefault.IsDefault = true;

                try
                {
                    model.SaveChanges();
                    return true;
                }
                catch (Exception e)
                {
                    log.Socket.Error("Error at setting the alias as default. " + e.Message);
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// True only when the user has more than one linked card: two links give true, one or none
        /// give false.
        /// </summary>
        public bool HasMultipleCards(string UserId)
        {
            MPPAEntities model = new MPPAEntities();
            bool multiple = false;

            AspNetUser user = model.AspNetUsers.Where(u => u.Id == UserId).FirstOrDefault();

            ICollection<AspNetUsers_Cards> usercards = user.AspNetUsers_Cards;

            if (usercards.Count() > 1)
            {
                multiple = true;
            }

            return multiple;

        }

        ///<summary>
        ///This method is used to link multiple cards to multiple users
        ///</summary>
        ///<param name="CardGuids"> list of cards guids></param>
        ///<param name="UserGuids"> list of users guids></param>
        ///<returns>  Success if the users were linked, Failed if not </returns>
        public ResponseObject LinkUsersToCards(List<GuidModel> CardGuids, List<GuidModel> UserGuids)
        {
            // Links every listed user to every listed card: two cards and three users give six
            // pairs, and if one pair is already linked five links are added and five increments
            // made.
            ResponseObject                      responseObject = new ResponseObject();
       
            if (CardGuids != null)
            {
                foreach (GuidModel cards in CardGuids)
                {
                    Card card = _unitOfWork.CardRepository.Find(cards.ModelGuid);
                    if(card != null)
                    {
                        foreach (GuidModel users in UserGuids)
                        {
                            AspNetUser user = _unitOfWork.UserRepository.Find(users.ModelGuid);
                            // A pair that is already linked or an unknown user is skipped, so
                            // repeating the call adds nothing and never counts a card twice.
                            AspNetUsers_Cards cardDB = user == null ? null : user.AspNetUsers_Cards.Where(c => c.CardGuid == card.Guid).FirstOrDefault();
                            if (user != null && cardDB == null)
                            {
                                AspNetUsers_Cards cardUser = new AspNetUsers_Cards
                                {
                                    Guid = Guid.NewGuid(),
                                    UserId = user.Id,
                                    CardGuid = card.Guid
                                };
                                user.AspNetUsers_Cards.Add(cardUser);
                                user.NumberOfCards = user.NumberOfCards + 1;

                            }
                        }
                    }
                }
                try
                {
                    // All new links and counter changes are committed in one Save, so a failure
                    // writes none of them.
                    _unitOfWork.Save();
                    responseObject.Success = true;
                    responseObject.Message = "cards.SuccessLinkingUsersToCards";
                }
                catch(Exception e)
                {
                    responseObject.Success = false;
                    responseObject.Message = "cards.FailedLinkingUsersToCards";
                    responseObject.Exception = e.Message;
                    log.WebAPI.Error("-----------------------------------------------");
                    log.WebAPI.Error("Card/LinkingUsersToCards");
                    log.WebAPI.Error("An error occured at unassigning the selected cards.");
                    log.WebAPI.Error("Message:" + e.Message);
                    if (e.InnerException != null)
                        log.WebAPI.Error("Inner Exception:" + e.InnerException.ToString());
                }
            }
            return responseObject;
        }

        /// <summary>
        /// Removes one user's link to one card and decrements that user's counter; the link is
        /// matched by comparing its UserId with the standard string form of UserGuid.
        /// </summary>
        public ResponseObject UnassignCard(UnassignCardModel unassignCard)
        {
            ResponseObject response = new ResponseObject();
            Card card = _unitOfWork.CardRepository.Find(unassignCard.CardGuid);

            if (card != null)
            {
                // The card's link collection is filtered in memory; if the card or link is not
                // found nothing is changed.
                AspNetUsers_Cards cardUser = card.AspNetUsers_Cards.Where(u => u.UserId == unassignCard.UserGuid.ToString()).FirstOrDefault();

                if (cardUser != null)
                {
                    AspNetUser user = _unitOfWork.UserRepository.Find(unassignCard.UserGuid);
                    if (user != null)
                    {
                        user.NumberOfCards = user.NumberOfCards - 1;
                        _unitOfWork.AspNetUsers_CardsRepository.Delete(cardUser);
                    }
                }
            }

            try
            {
                // Save runs even when nothing was changed, so an unknown card or missing link
                // still reports cards.SuccessUnassignCard.
                _unitOfWork.Save();
                response.Success = true;
                response.Message = "cards.SuccessUnassignCard";
            }
            catch(Exception e)
            {
                response.Success = false;
                response.Message = "cards.FailedUnassignCard";
                response.Exception = e.Message;
                log.WebAPI.Error("-----------------------------------------------");
                log.WebAPI.Error("Card/UnassignCard");
                log.WebAPI.Error("An error occured at unassigning the selected cards.");
                log.WebAPI.Error("Message:" + e.Message);
                if (e.InnerException != null)
                    log.WebAPI.Error("Inner Exception:" + e.InnerException.ToString());
            }

            return response;
        }
    }
}
