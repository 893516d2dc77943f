/*
 * Manages user accounts on Entity Framework. It maps AspNetUser rows to view models, edits users
 * together with their card links and per-user unique prices, counts failed logins and sets
 * lockouts, registers customers by several paths, changes and resets passwords, stores sessions,
 * and mails users and mandator contacts through each mandator's own SMTP settings. All reads and
 * writes share one UnitOfWork on the constructor's context, and nothing is committed until a
 * method calls Save, which commits every change pending on that context. CardClass and
 * MandatorClass run on fresh contexts of their own. Registration and password-change methods save
 * before mailing, so a mail failure leaves the stored change in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Web;
using Newtonsoft.Json.Linq;
using com.selvenex.services.mppa.logger;
using com.selvenex.services.mppa.datamodel.UnitOfWork;
using com.selvenex.services.mppa.datamodel;
using System.IO;
using System.Web.Hosting;
using System.Configuration;
using System.Web.Configuration;
using System.Net.Mail;
using System.Net.Configuration;
using System.Data.Entity;
using System.Web.UI;

namespace com.selvenex.services.mppa.businessLayer.Models.BusinessLogic
{
    /// <summary>
    /// Instances keep the unit of work's change tracking between calls. A method that throws before
    /// it reaches Save leaves its entity edits pending, and the next Save on the same instance
    /// commits them along with its own.
    /// </summary>
    public class UserClass
    {
        /// <summary>
        /// Every repository read and write in the class goes through this unit of work.
        /// DeleteSession and several other methods call Save on it, and that Save commits whatever
        /// else is pending at the time, not just their own change.
        /// </summary>
        private UnitOfWork _unitOfWork;
        /// <summary>
        /// Replaced with a new MandatorClass on its own MPPAEntities context each time a password
        /// mail is built. It is then used only within that call, to read the mandator's templates
        /// and SMTP settings.
        /// </summary>
        private MandatorClass _mandators;
        private StationClass _station;
        public UserClass(MPPAEntities _context)
        {
            _unitOfWork = new UnitOfWork(_context);
        }
        /// <summary>
        /// Return all the information of a user
        /// </summary>
        /// <param name="userId"></param>
        /// <returns>UserModel</returns>
        public UserModel GetUserInfo(string userId)
        {
            // Matches on the exact Id string. Roles and card links are then read through the
            // user's navigation collections instead of separate repository queries.
            AspNetUser user = _unitOfWork.UserRepository.GetAll().Where(u => u.Id == userId).FirstOrDefault();
            if (user != null)
            {
                // Identity, contact, mandator and flag fields are copied one to one. Unlike
                // GetUserInfoByUsername, this model gets no MandatorName, LastLogin or lockout
                // fields.
                UserModel userModel = new UserModel();
                userModel.UserName = user.UserName;
                userModel.Id = user.Id;
                userModel.LastName = user.LastName;
                userModel.FirstName = user.FirstName;
                userModel.Email = user.Email;
                userModel.PhoneNumber = user.PhoneNumber;
                userModel.CardNumber = user.CardNumber;
                userModel.MandatorGuid = user.MandatorGuid;
                userModel.IsActive = user.IsActive;
                userModel.HasMobileAccess = user.HasMobileAccess;
                userModel.AutomaticLinking = user.AutomaticLinking;
                // Only the first role feeds RoleGuid and RoleName: a user without roles gets an
                // empty string and the text No Role. IsGlobalAdmin, set further down, looks at
                // every role instead.
                userModel.RoleGuid = user.AspNetRoles.FirstOrDefault() != null ? user.AspNetRoles.FirstOrDefault().Id : "";
                userModel.RoleName = user.AspNetRoles.FirstOrDefault() != null ? user.AspNetRoles.FirstOrDefault().Name : "No Role";
                userModel.AdditionalInfo = user.AdditionalInfo;
                List<CardListModel> userCards = new List<CardListModel>();
                // Each linked card is loaded with its own query by CardGuid. A user with three
                // card links therefore costs three extra round trips, and the list keeps the order
                // of the link collection.
                if (user.AspNetUsers_Cards.Count() > 0)
                {
                    foreach (AspNetUsers_Cards userCard in user.AspNetUsers_Cards)
                    {
                        Card card = _unitOfWork.CardRepository.GetAll().Where(c => c.Guid == userCard.CardGuid).FirstOrDefault();
                        userCards.Add(new CardListModel
                        {
                            CardGuid = card.Guid,
                            PAN = card.PAN
                        });
                    }
                }
                // A user without cards gets an empty list, not null, so callers can enumerate
                // CardList without a check.
                userModel.CardList = userCards;
                // Stops at the first role flagged IsGlobalAdmin. If no role has the flag,
                // IsGlobalAdmin keeps the model's default.
                foreach (AspNetRole r in user.AspNetRoles)
                {
                    if (r.IsGlobalAdmin)
                    {
                        userModel.IsGlobalAdmin = true;
                        break;
                    }
                }
                return userModel;
            }
            else
            {
                // An unknown id writes three error lines and returns null, so callers must check
                // the result before use.
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("UserClass/GetUserInfo");
                Log.WebAPI.Error("User with id: " + userId + " is null");
                return null;
            }
        }
        /// <summary>
        /// Gets a list of customers that do not have any cards assigned in filtered users list
        /// </summary>
        /// <returns>List of CustomersWihoutCardModel</returns>
        public List<CustomersWihoutCardModel> GetCustomersWithoutCard(IQueryable<AspNetUser> filteredUsers)
        {
            // Maps every user of the caller's query as given. Nothing here looks at cards, so the
            // card filter the name refers to has to be part of the query passed in.
            var model = new List<CustomersWihoutCardModel>();
            foreach (AspNetUser user in filteredUsers)
            {
                // Null or empty names become string.Empty. MandatorName comes from one Find per
                // user and stays null when no mandator has that Guid.
                var userModel = new CustomersWihoutCardModel
                {
                    Id = user.Id,
                    UserName = user.UserName,
                    FirstName = !string.IsNullOrEmpty(user.FirstName) ? user.FirstName : string.Empty,
                    LastName = !string.IsNullOrEmpty(user.LastName) ? user.LastName : string.Empty,
                    MandatorGuid = user.MandatorGuid,
                    MandatorName = _unitOfWork.MandatorRepository.Find(user.MandatorGuid)?.Name ?? null,
                    IsActive = user.IsActive
                };

                model.Add(userModel);
            }
            return model;
        }
        /// <summary>
        /// Return all the information of a user by Username
        /// </summary>
        /// <param name="userName"></param>
        /// <returns>UserModel</returns>
        public UserModel GetUserInfoByUsername(string userName)
        {
            // The match is case-insensitive because both sides are lowered. The result is used
            // without a null check in the initializer below, so the user must exist or a
            // NullReferenceException follows.
            AspNetUser user = _unitOfWork.UserRepository.GetAll().Where(x => x.UserName.ToLower().Equals(userName.ToLower())).FirstOrDefault();
            // IsPSP is read from the first of the user's sessions that has a DeviceIMEI, and is
            // null when there is no such session. IsCreditUser copies the IsPSP flag stored on the
            // user row itself. AccessLevel falls back to 0 without a role. The lockout and failure
            // fields copied here are the ones IncrementUserAccessFailedCountAndDate and
            // SetLockoutDateTime write.
            var userModel = new UserModel()
            {

                UserName = user.UserName,
                Id = user.Id,
                LastName = user.LastName,
                FirstName = user.FirstName,
                Email = user.Email,
                PhoneNumber = user.PhoneNumber,
                MandatorGuid = user.MandatorGuid,
                MandatorName = _unitOfWork.MandatorRepository.Find(user.MandatorGuid)?.Name ?? null,
                IsActive = user.IsActive,
                RoleGuid = user.AspNetRoles.FirstOrDefault() != null ? user.AspNetRoles.FirstOrDefault().Id : "",
                RoleName = user.AspNetRoles.FirstOrDefault() != null ? user.AspNetRoles.FirstOrDefault().Name : "No Role",
                AccessLevel = user.AspNetRoles.FirstOrDefault() != null ? user.AspNetRoles.FirstOrDefault().AccessLevel : 0,
                HasMobileAccess = user.HasMobileAccess,
                LastLogin = user.LastLogin,
                AccessFailedCount = user.AccessFailedCount,
                LockoutEndDateUtc = user.LockoutEndDateUtc,
                LastAccessFailedDateUtc = user.LastAccessFailedDateUtc,
                NumberOfSecondsLockedOut = user.NumberOfSecondsLockedOut,
                IsPSP = user.Sessions.Where(s => s.UserGuid == user.Id && s.DeviceIMEI != null).FirstOrDefault() == null ? null : user.Sessions.Where(s => s.UserGuid == user.Id && s.DeviceIMEI != null).FirstOrDefault().IsPSP,
                IsCreditUser = user.IsPSP,
                AllowNotifications = user.AllowNotifications
            };
            // Same global-admin rule as GetUserInfo: any single role with IsGlobalAdmin set makes
            // the whole user a global admin, even if its first role is not.
            foreach (var role in user.AspNetRoles)
            {
                if (role.IsGlobalAdmin == true)
                {
                    userModel.IsGlobalAdmin = true;
                    break;
                }
            }
            return userModel;
        }
        /// <summary>
        /// Gets a user's permission list
        /// </summary>
        /// <param name="userId">The user guid</param>
        /// <returns></returns>
        public List<string> GetUserPermissions(string userId)
        {
            // userId must be in Guid format, or the Guid constructor throws a FormatException
            // before any lookup. Find then loads the user by key.
            var user = _unitOfWork.UserRepository.Find(new Guid(userId));
            var permissions = new List<string>();
            UserPermissionModel model = new UserPermissionModel();
            model.UserName = user.UserName;
            // Every role adds its permissions, so a permission held through two roles appears
            // twice. Each entry is the module name and the permission name joined by a slash: a
            // module named Cards with permission Edit gives "Cards/Edit".
            foreach (var role in user.AspNetRoles)
            {
                model.UserRole = role.Name;
                foreach (var permission in role.RolePermissions)
                {
                    permissions.Add(permission.ModulePermission.Module.Name + "/" + permission.ModulePermission.Permission.Name);
                }
            }
            return permissions;
        }

        public List<string> GetUserFunctions(Guid mandatorGuid, bool isMobile)
        {
            // Loads only the functions whose IsMobileFunction equals the flag. It then keeps those
            // that have a MandatorFunction row for this mandator and returns their names.
            var functions = _unitOfWork.FunctionRepository
               .GetAll().Where(f => f.IsMobileFunction == isMobile);
            var functionNames = new List<string>();

            foreach (var function in functions)
            {
                var mandatorFunction = _unitOfWork.MandatorFunctionRepository.GetAll().Where(mf => mf.FunctionId == function.Id && mf.MandatorGuid == mandatorGuid);
                // Any() issues one existence query per function, so a list of N functions costs N
                // extra round trips.
                if (mandatorFunction.Any())
                    functionNames.Add(function.FunctionName);
            }
            return functionNames;
        }

        /// <summary>
        /// Return a list of all users
        /// </summary>
        /// <returns>List<UserModel></returns>
        public List<UserModel> GetAllUsers()
        {
            // Lists every user with no filter. Each row costs a Find for its mandator, and a
            // mandator that cannot be found shows as an empty name instead of failing.
            List<UserModel> userList = new List<UserModel>();
            IQueryable<AspNetUser> usersInDatabase = _unitOfWork.UserRepository.GetAll();
            foreach (AspNetUser user in usersInDatabase)
            {
                // RoleGuid, RoleName and IsGlobalAdmin all come from the first role only.
                // GetUserInfo, by contrast, checks every role for the admin flag.
                var roles = user.AspNetRoles;
                var mandator = _unitOfWork.MandatorRepository.Find(user.MandatorGuid);
                UserModel userModel = new UserModel
                {
                    Id = user.Id,
                    Email = user.Email,
                    FirstName = user.FirstName,
                    LastName = user.LastName,
                    MandatorGuid = user.MandatorGuid,
                    MandatorName = mandator == null ? string.Empty : mandator.Name,
                    PhoneNumber = user.PhoneNumber,
                    UserName = user.UserName,
                    IsActive = user.IsActive,
                    HasMobileAccess = user.HasMobileAccess,
                    PendingRegistration = user.PendingRegistration,
                    RoleGuid = roles.Count > 0 ? roles.FirstOrDefault().Id : new Guid().ToString(),
                    RoleName = roles.Count > 0 ? roles.FirstOrDefault().Name : "No Role",
                    IsGlobalAdmin = roles.Count > 0 ? roles.FirstOrDefault().IsGlobalAdmin : false,
                    IsPSP = user.IsPSP
                };
                userList.Add(userModel);
            }
            return userList;
        }

        /// <summary>
        /// Return a list of all users who don't have cards assigned
        /// </summary>
        /// <returns>List<UserModel></returns>
        public List<UserModel> GetAllUsersWithoutCard()
        {
            List<UserModel> userList = new List<UserModel>();
            // Keeps users who have no card link and no pending registration, and whose IsPSP is
            // false or null. Writing IsPSP != true rather than == false is what lets the null rows
            // through.
            IQueryable<AspNetUser> usersInDatabase = _unitOfWork.UserRepository.GetAll().Where(u => u.AspNetUsers_Cards.Any() == false && u.PendingRegistration == false && u.IsPSP != true);
            foreach (AspNetUser user in usersInDatabase)
            {
                var roles = user.AspNetRoles;
                var mandator = _unitOfWork.MandatorRepository.Find(user.MandatorGuid);
                // Same mapping as GetAllUsers, except that IsPSP is not copied into the model.
                UserModel userModel = new UserModel
                {
                    Id = user.Id,
                    Email = user.Email,
                    FirstName = user.FirstName,
                    LastName = user.LastName,
                    MandatorGuid = user.MandatorGuid,
                    MandatorName = mandator == null ? string.Empty : mandator.Name,
                    PhoneNumber = user.PhoneNumber,
                    UserName = user.UserName,
                    IsActive = user.IsActive,
                    HasMobileAccess = user.HasMobileAccess,
                    PendingRegistration = user.PendingRegistration,
                    RoleGuid = roles.Count > 0 ? roles.FirstOrDefault().Id : new Guid().ToString(),
                    RoleName = roles.Count > 0 ? roles.FirstOrDefault().Name : "No Role",
                    IsGlobalAdmin = roles.Count > 0 ? roles.FirstOrDefault().IsGlobalAdmin : false,
                };
                userList.Add(userModel);
            }
            return userList;
        }

        /// <summary>
        /// Edit the details of a user
        /// </summary>
        /// <param name="userModel"></param>
        /// <returns>JObject</returns>
        public JObject EditUserDetails(UserModel userModel)
        {
            JObject response = new JObject();
            // Both the user and the role are loaded with SingleOrDefault. userModel.Id and
            // RoleGuid must name existing rows: the user's fields are written right away, and
            // role.Name is read further down.
            AspNetUser user = _unitOfWork.UserRepository.GetAll().Where(x => x.Id == userModel.Id).SingleOrDefault();
            AspNetRole role = _unitOfWork.AspNetRoleRepository.GetAll().Where(y => y.Id == userModel.RoleGuid).SingleOrDefault();
            // These identity, mandator, card-number, linking and extra-info fields are copied for
            // every user, whether pending or not.
            user.UserName = userModel.UserName;
            user.LastName = userModel.LastName;
            user.FirstName = userModel.FirstName;
            user.Email = userModel.Email;
            user.MandatorGuid = userModel.MandatorGuid;
            user.CardNumber = userModel.CardNumber;
            user.AutomaticLinking = userModel.AutomaticLinking;
            user.AdditionalInfo = userModel.AdditionalInfo;
            // For a user still pending registration, mobile access is switched on whatever the
            // model says, and IsActive comes from the model. Any card the model names by
            // CardNumber or PAN within the model's mandator is linked.
            if (user.PendingRegistration == true)
            {
                user.SecurityStamp = new Guid().ToString();
                user.HasMobileAccess = true;
                user.IsActive = userModel.IsActive;
                // This CardClass gets a new context of its own. Here it is used only to send the
                // registration mail.
                CardClass _cards = new CardClass(new MPPAEntities());
                if (userModel.CardNumber != null)
                {
                    // Cards are matched on Number and on the model's mandator, so a number that
                    // belongs to another mandator links nothing and sends no mail.
                    Card card = _unitOfWork.CardRepository.GetAll().Where(c => c.Number == userModel.CardNumber && c.MandatorGuid == userModel.MandatorGuid).FirstOrDefault();
                    if (card != null)
                    {
                        // A card already linked to this user is skipped. Repeating the edit
                        // therefore neither adds a second link nor sends a second mail.
                        var existingAspUser = card.AspNetUsers_Cards.Where(u => u.UserId == user.Id).FirstOrDefault();
                        if (existingAspUser == null)
                        {
                            // NumberOfCards is kept by hand next to the link rows, and each new
                            // link adds one to it.
                            user.NumberOfCards = user.NumberOfCards + 1;
                            AspNetUsers_Cards newUserCard = new AspNetUsers_Cards();
                            newUserCard.Guid = Guid.NewGuid();
                            newUserCard.UserId = user.Id;
                            newUserCard.CardGuid = card.Guid;
                            user.AspNetUsers_Cards.Add(newUserCard);
                            // The mail is sent before the Save at the end of the method, so it
                            // goes out even if that later save fails.
                            _cards.SendRegistrationEmail(user.LastName, user.Email, user.Email, user.PasswordHash, user.MandatorGuid);
                        }
                    }
                }
                // PAN gets the same treatment as CardNumber. When both are given and name
                // different cards, both cards are linked, NumberOfCards rises by two and two mails
                // are sent.
                if (userModel.PAN != null)
                {
                    Card card = _unitOfWork.CardRepository.GetAll().Where(c => c.PAN == userModel.PAN && c.MandatorGuid == userModel.MandatorGuid).FirstOrDefault();
                    if (card != null)
                    {
                        var existingAspUser = card.AspNetUsers_Cards.Where(u => u.UserId == user.Id).FirstOrDefault();
                        if (existingAspUser == null)
                        {
                            user.NumberOfCards = user.NumberOfCards + 1;
                            AspNetUsers_Cards newUserCard = new AspNetUsers_Cards();
                            newUserCard.Guid = Guid.NewGuid();
                            newUserCard.UserId = user.Id;
                            newUserCard.CardGuid = card.Guid;
                            user.AspNetUsers_Cards.Add(newUserCard);
                            _cards.SendRegistrationEmail(user.LastName, user.Email, user.Email, user.PasswordHash, user.MandatorGuid);
                        }
                    }
                }
            }
            else
            {
                // For users past registration, the model's IsActive and HasMobileAccess are stored
                // as given.
                user.IsActive = userModel.IsActive;
                user.HasMobileAccess = userModel.HasMobileAccess;
            }
            // IsPSP follows the chosen role: a role name containing M-Commerce (case-sensitive)
            // sets it to true, and any other role clears it to null.
            if (!role.Name.Contains("M-Commerce"))
            {
                user.IsPSP = null;
            }
            else
            {
                user.IsPSP = true;
            }
            user.PhoneNumber = userModel.PhoneNumber;
            // The user's roles are replaced by exactly the one chosen role. Pending registration
            // is cleared for every user edited here, whichever branch ran above.
            user.AspNetRoles.Clear();
            user.AspNetRoles.Add(role);
            user.PendingRegistration = false;

            List<string> userIds = new List<string>();
            // With FleetCardUsers set, the price list is applied to every user of the new mandator
            // whose IsPSP is not true, as stored in the database, not only to the edited user.
            if (userModel.FleetCardUsers)
            {
                IQueryable<AspNetUser> users = _unitOfWork.UserRepository.GetAll().Where(u => u.MandatorGuid == user.MandatorGuid && u.IsPSP != true);
                foreach (AspNetUser u in users)
                {
                    userIds.Add(u.Id);
                }
            }
            // userIds is empty when FleetCardUsers is off or when the mandator has no matching
            // users. Both cases fall through to the single-user branch below.
            if (userIds.Count() > 0)
            {
                foreach (string userId in userIds)
                {
                    // number and description are reset for each user, so one user's stored values
                    // never carry over to the next.
                    int? number = null;
                    string description = null;
                    // The Number and Description of the user's first stored price are kept and
                    // reused on every new price, so the fleet rewrite keeps each user's own values
                    // for them. Only a user with no stored price gets the model's values.
                    UniquePrice currentUniquePrice = _unitOfWork.UniquePriceRepository.GetAll().Where(u => u.UserId == userId).FirstOrDefault();
                    if (currentUniquePrice != null)
                    {
                        number = currentUniquePrice.Number;
                        description = currentUniquePrice.Description;
                    }
                    // Validity rows are cleared before unique prices, because each validity row
                    // points at a unique price through UniquePriceGuid. DeleteAll is keyed by the
                    // user's Guid, so the id must parse as one.
                    _unitOfWork.ValidityDatePriceRepository.DeleteAll(new Guid(userId));
                    _unitOfWork.UniquePriceRepository.DeleteAll(new Guid(userId));

                    // Each model price becomes a new UniquePrice with a fresh Guid. A missing
                    // ArticleNumber is stored as an empty string, and a missing activation time as
                    // the current UTC time.
                    foreach (UniquePriceModel price in userModel.Prices)
                    {
                        UniquePrice newUniquePrice = new UniquePrice
                        {
                            Guid = Guid.NewGuid(),
                            UserId = userId,
                            ArticleCode = price.ProductCode,
                            ArticleNumber = price.ArticleNumber == null ? "" : price.ArticleNumber,
                            Type = price.Type,
                            Value = price.Value,
                            ActivationDateTime = price.ActivationDateTime ?? DateTime.UtcNow,
                            Number = number.HasValue ? number.Value : price.Number,
                            Description = description != null ? description : price.Description
                        };
                        //add validity period for unique price
                        if ((price.ReleaseDate ?? price.ExpiryDate) != null && price.TimeIntervals.Count() == 0)
                        {
                            // Date-only validity is used when at least one of ReleaseDate and
                            // ExpiryDate is set and there are no time intervals, so both times
                            // stay null. With both dates null and no intervals, no validity row is
                            // written at all.
                            ValidityDatePrice validityDatePriceInterval = new ValidityDatePrice
                            {
                                Guid = Guid.NewGuid(),
                                ReleaseDate = price.ReleaseDate,
                                ExpiryDate = price.ExpiryDate,
                                ReleaseTime = null,
                                ExpiryTime = null,
                                UniquePriceGuid = newUniquePrice.Guid
                            };
                            _unitOfWork.ValidityDatePriceRepository.Add(validityDatePriceInterval);
                        }
                        else if (price.TimeIntervals.Count() > 0)
                        {
                            foreach (TimeIntervals intervals in price.TimeIntervals)
                            {
                                // Interval times are parsed as DateTimeOffset and stored as their
                                // UTC time of day: 08:00 given with an offset of +02:00 is saved
                                // as 06:00. Each interval gets its own row carrying the price's
                                // dates.
                                TimeSpan releaseTime = DateTimeOffset.Parse(intervals.ReleaseTime).UtcDateTime.TimeOfDay;
                                TimeSpan expireTime = DateTimeOffset.Parse(intervals.ExpiryTime).UtcDateTime.TimeOfDay;
                                ValidityDatePrice validityDatePriceInterval = new ValidityDatePrice
                                {
                                    Guid = Guid.NewGuid(),
                                    ReleaseDate = price.ReleaseDate,
                                    ExpiryDate = price.ExpiryDate,
                                    ReleaseTime = releaseTime,
                                    ExpiryTime = expireTime,
                                    UniquePriceGuid = newUniquePrice.Guid
                                };
                                _unitOfWork.ValidityDatePriceRepository.Add(validityDatePriceInterval);
                            }
                        }
                        // The price is added after its validity rows. Both wait in the unit of
                        // work until Save, and the rows refer to it only by its Guid.
                        _unitOfWork.UniquePriceRepository.Add(newUniquePrice);
                    }
                }
            }
            else
            {
                // In the single-user branch the user's own prices are always cleared first. A null
                // Prices list therefore removes all of them and adds none.
                _unitOfWork.ValidityDatePriceRepository.DeleteAll(new Guid(user.Id));
                _unitOfWork.UniquePriceRepository.DeleteAll(new Guid(user.Id));
                if (userModel.Prices != null)
                {
                    foreach (UniquePriceModel price in userModel.Prices)
                    {
                        // Unlike the fleet branch, Number and Description are taken from the model
                        // as sent, not kept from the old prices.
                        UniquePrice newUniquePrice = new UniquePrice();
                        newUniquePrice.Guid = Guid.NewGuid();
                        newUniquePrice.UserId = user.Id;
                        newUniquePrice.ArticleCode = price.ProductCode;
                        newUniquePrice.ArticleNumber = price.ArticleNumber == null ? "" : price.ArticleNumber;
                        newUniquePrice.Type = price.Type;
                        newUniquePrice.Value = price.Value;
                        newUniquePrice.ActivationDateTime = price.ActivationDateTime ?? DateTime.UtcNow;
                        newUniquePrice.Number = price.Number;
                        newUniquePrice.Description = price.Description;
                        //add validity period for unique price
                        if ((price.ReleaseDate ?? price.ExpiryDate) != null && price.TimeIntervals.Count() == 0)
                        {
                            ValidityDatePrice validityDatePriceInterval = new ValidityDatePrice
                            {
                                Guid = Guid.NewGuid(),
                                ReleaseDate = price.ReleaseDate,
                                ExpiryDate = price.ExpiryDate,
                                ReleaseTime = null,
                                ExpiryTime = null,
                                UniquePriceGuid = newUniquePrice.Guid
                            };
                            _unitOfWork.ValidityDatePriceRepository.Add(validityDatePriceInterval);
                        }
                        else if (price.TimeIntervals.Count() > 0)
                        {
                            foreach (TimeIntervals intervals in price.TimeIntervals)
                            {
                                // Same UTC time-of-day conversion as in the fleet branch, one
                                // validity row per interval.
                                TimeSpan releaseTime = DateTimeOffset.Parse(intervals.ReleaseTime).UtcDateTime.TimeOfDay;
                                TimeSpan expireTime = DateTimeOffset.Parse(intervals.ExpiryTime).UtcDateTime.TimeOfDay;
                                ValidityDatePrice validityDatePriceInterval = new ValidityDatePrice
                                {
                                    Guid = Guid.NewGuid(),
                                    ReleaseDate = price.ReleaseDate,
                                    ExpiryDate = price.ExpiryDate,
                                    ReleaseTime = releaseTime,
                                    ExpiryTime = expireTime,
                                    UniquePriceGuid = newUniquePrice.Guid
                                };
                                _unitOfWork.ValidityDatePriceRepository.Add(validityDatePriceInterval);
                            }
                        }
                        _unitOfWork.UniquePriceRepository.Add(newUniquePrice);
                    }
                }
            }
            // One Save commits the tracked user fields, role change, card links and price rows
            // together, so a failure stores none of them.
            try
            {
                _unitOfWork.Save();
                response.Add(new JProperty("success", "true"));
                response.Add(new JProperty("message", "The user has been successfully edited"));
                response.Add(new JProperty("exception", ""));
                return response;
            }
            catch (Exception e)
            {
                // Any save failure, not only a duplicate name, is reported with the
                // users.UniqueNameViolation key. The inner exception text is returned for detail.
                response.Add(new JProperty("success", "false"));
                response.Add(new JProperty("message", "users.UniqueNameViolation"));
                response.Add(new JProperty("exception", e.InnerException?.ToString()));
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("User/EditUserDetails");
                Log.WebAPI.Error("There is an error in saving the user details.");
                Log.WebAPI.Error("Message:" + e.Message);
                Log.WebAPI.Error("Inner Exception:" + e.InnerException?.ToString());
                return response;
            }
        }
        /// <summary>
        /// Increments access failed count and updates the date of the lastFailed Attempt
        /// </summary>
        /// <param name="userInfo"></param>
        public void IncrementUserAccessFailedCountAndDate(UserModel userInfo)
        {
            // The count is read from the database row, not from userInfo, and raised by one. The
            // failure time is stored in UTC.
            AspNetUser user = _unitOfWork.UserRepository.GetAll().Where(x => x.Id == userInfo.Id).SingleOrDefault();
            user.AccessFailedCount = user.AccessFailedCount + 1;
            user.LastAccessFailedDateUtc = DateTime.UtcNow;
            try
            {
                _unitOfWork.Save();
            }
            catch (Exception e)
            {
                // Save errors are logged and swallowed, so the caller cannot tell whether the new
                // count was stored.
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("User/IncrementUserAccessFailedCountAndDate");
                Log.WebAPI.Error("There is an error in saving the access failed count.");
                Log.WebAPI.Error("Message:" + e.Message);
            }
        }
        /// <summary>
        /// Sets the value for the lockout end date time for a user
        /// </summary>
        /// <param name="userInfo"></param>
        public void SetLockoutDateTime(UserModel userInfo)
        {
            AspNetUser user = _unitOfWork.UserRepository.GetAll().Where(x => x.Id == userInfo.Id).SingleOrDefault();
            // The lockout doubles with each failure: 2^(AccessFailedCount - 3) * 10 seconds, plus
            // one. A count of 3 gives 10 + 1 = 11 seconds, a count of 5 gives 40 + 1 = 41, and a
            // count of 2 still gives 5 + 1. The count is the caller's copy in userInfo, not the
            // database row. From a count of 38 the seconds pass DateTime.MaxValue, and AddSeconds
            // throws before the try block.
            userInfo.LockoutEndDateUtc = DateTime.UtcNow.AddSeconds(Math.Pow(2, (userInfo.AccessFailedCount - 3)) * 10).AddSeconds(1);
            user.LockoutEndDateUtc = userInfo.LockoutEndDateUtc;
            TimeSpan? timeLeft = userInfo.LockoutEndDateUtc - DateTime.UtcNow;
            double seconds = timeLeft.Value.TotalSeconds;
            // The stored seconds are the time left minus one, rounded down. For a count of 3 about
            // 10.99 seconds remain, which gives 9, or 10 when both clock reads fall in the same
            // tick. The same value is written to the model and to the row.
            userInfo.NumberOfSecondsLockedOut = (int)Math.Floor(seconds - 1);
            user.NumberOfSecondsLockedOut = userInfo.NumberOfSecondsLockedOut;
            try
            {
                _unitOfWork.Save();
            }
            catch (Exception e)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("User/SetLockoutDateTime");
                Log.WebAPI.Error("There is an error in saving Lockout Date Time");
                Log.WebAPI.Error("Message:" + e.Message);
            }
        }
        /// <summary>
        /// Resets the failed count and the date for the failed attempts in the database after a successful login.
        /// </summary>
        /// <param name="userInfo"></param>
        public void ResetAccessFailedCount(UserModel userInfo)
        {
            AspNetUser user = _unitOfWork.UserRepository.GetAll().Where(x => x.Id == userInfo.Id).SingleOrDefault();
            // Only the failure count and the last failure time are reset. LockoutEndDateUtc and
            // NumberOfSecondsLockedOut keep their values.
            user.AccessFailedCount = 0;
            user.LastAccessFailedDateUtc = null;
            try
            {
                _unitOfWork.Save();
            }
            catch (Exception e)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("User/ResetAccessFailedCount");
                Log.WebAPI.Error("There is an error in saving Access failed count reset");
                Log.WebAPI.Error("Message:" + e.Message);
            }
        }
        /// <summary>
        /// Adds a new guest user to the database
        /// </summary>
        /// <param name="userModel"></param>
        /// <returns>JObject</returns>
        public JObject AddNewGuestUser(UserGuestModel userModel)
        {
            JObject response = new JObject();
            // A guest gets a new Guid id, IsActive and IsPSP set, and no email, names or mandator.
            // The password argument first assigns a fixed literal to userModel.Password and hashes
            // that, so whatever password the caller sent is replaced, also in the model. The
            // random salt still makes each stored hash differ. No name check runs here.
            AspNetUser user = new AspNetUser
            {
                Id = Guid.NewGuid().ToString(),
                UserName = userModel.UserName,
                SecurityStamp = Guid.Empty.ToString(),
                PasswordHash = HashPassword(userModel.Password = "GUEST_PASSWORD_PLACEHOLDER"),
                IsActive = true,
                IsPSP = true,
            };
            try
            {
                // Add and Save sit together in the try, so an insert the database rejects, such as
                // a taken name, is reported as a failed save.
                _unitOfWork.UserRepository.Add(user);
                _unitOfWork.Save();
            }
            catch (Exception e)
            {
                response.Add(new JProperty("success", "false"));
                response.Add(new JProperty("message", "There was a problem in saving the user"));
                response.Add(new JProperty("exception", e.ToString()));
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("User/AddNewUser");
                Log.WebAPI.Error("There was a problem in saving the user in database");
                Log.WebAPI.Error("Message:" + e.Message);
                Log.WebAPI.Error("Inner Exception:" + e.InnerException?.ToString());
                return response;
            }
            response.Add(new JProperty("success", "true"));
            response.Add(new JProperty("message", "The username has been successfully added."));
            response.Add(new JProperty("exception", ""));
            return response;
        }
        /// <summary>
        /// Adds a new user to the database without password
        /// </summary>
        /// <param name="userModel"></param>
        /// <returns>JObject</returns>
        public JObject AddNewUserWithoutPassword(UserWithoutPasswordModel userModel)
        {
            JObject response = new JObject();
            // The name check runs through UserExists and is case-insensitive. A taken name returns
            // users.UniqueNameViolation before anything is added to the unit of work.
            bool existingUser = UserExists(userModel.UserName);
            if (existingUser == true)
            {
                response.Add(new JProperty("success", "false"));
                response.Add(new JProperty("message", "users.UniqueNameViolation"));
                response.Add(new JProperty("exception", string.Empty));
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("User/AddNewUser");
                Log.WebAPI.Error("The username already exists.");
            }
            else
            {
                // The account gets no PasswordHash and is not pending. RegistrationTime is UTC,
                // and the card count starts at 0.
                AspNetUser user = new AspNetUser
                {
                    Id = Guid.NewGuid().ToString(),
                    UserName = userModel.UserName,
                    FirstName = userModel.FirstName,
                    LastName = userModel.LastName,
                    PhoneNumber = userModel.PhoneNumber,
                    Email = userModel.Email,
                    IsActive = userModel.IsActive,
                    MandatorGuid = userModel.MandatorGuid,
                    SecurityStamp = new Guid().ToString(),
                    HasMobileAccess = userModel.HasMobileAccess,
                    RegistrationTime = DateTime.UtcNow,
                    PendingRegistration = false,
                    NumberOfCards = 0
                };
                // The role comes from RoleGuid via SingleOrDefault and is attached before the user
                // is added, so the one Save inserts the user and the role assignment together.
                AspNetRole role = _unitOfWork.AspNetRoleRepository.GetAll().Where(x => x.Id == userModel.RoleGuid).SingleOrDefault();
                user.AspNetRoles.Add(role);
                try
                {
                    _unitOfWork.UserRepository.Add(user);
                    _unitOfWork.Save();
                }
                catch (Exception e)
                {
                    // A failure returns early with success false. Success is written only after
                    // the try, once Save has returned.
                    response.Add(new JProperty("success", "false"));
                    response.Add(new JProperty("message", "users.FailedToSendEmailAtCreation"));
                    response.Add(new JProperty("exception", e.ToString()));
                    Log.WebAPI.Error("-----------------------------------------------");
                    Log.WebAPI.Error("User/AddNewUser");
                    Log.WebAPI.Error("There was a problem in saving the user in database");
                    Log.WebAPI.Error("Message:" + e.Message);
                    Log.WebAPI.Error("Inner Exception:" + e.InnerException?.ToString());
                    return response;
                }
                response.Add(new JProperty("success", "true"));
                response.Add(new JProperty("message", "The username has been successfully added."));
                response.Add(new JProperty("exception", ""));
            }
            return response;
        }
        /// <summary>
        /// Ignores a user by marking it as not active
        /// </summary>
        /// <param name="userId"></param>
        /// <returns>JObject</returns>
        public JObject DeleteUser(string userId)
        {
            // An unknown id gives a null user. It then fails inside the try and comes back as
            // users.ErrorDeleteUser.
            AspNetUser existingUser = _unitOfWork.UserRepository.GetAll().Where(x => x.Id == userId).FirstOrDefault();
            JObject response = new JObject();
            try
            {
                // A user still pending registration is removed outright, without the cleanup or
                // history checks below.
                if (existingUser.PendingRegistration == true)
                {
                    _unitOfWork.UserRepository.Delete(existingUser);
                }
                else
                {
                    // userId must parse as a Guid here. Sessions, favourite stations and devices
                    // are cleared before the branch below chooses between deactivating and
                    // deleting, so they are gone even when the account is only deactivated.
                    Guid userGuidSession = new Guid(userId);
                    _unitOfWork.SessionRepository.DeleteAll(userGuidSession);
                    _unitOfWork.FavoriteStationRepository.DeleteAll(userGuidSession);
                    var cards = existingUser.AspNetUsers_Cards;
                    DeviceClass _device = new DeviceClass();
                    _device.CleanDevicesForUser(userId);
                    var transactions = existingUser.Transactions;
                    var transactionsInActive = existingUser.TransactionActiveStatus;
                    var transactionsCompleted = existingUser.TransactionCompletedStatus;
                    var transactionsNotFinalized = existingUser.TransactionNotFinalizedStatus;
                    var payments = existingUser.PaymentTransactions;
                    // Any transaction or payment history in these five collections keeps the row
                    // and only sets IsActive to false. This check comes before the card check, so
                    // a user with both history and cards gets the transactions message.
                    if (transactions.Count > 0 || transactionsInActive.Count > 0 || transactionsCompleted.Count > 0 || transactionsNotFinalized.Count > 0 || payments.Count > 0)
                    {
                        existingUser.IsActive = false;
                        response.Add(new JProperty("success", "true"));
                        response.Add(new JProperty("message", "users.DeactivateUserWithTransactions"));
                        response.Add(new JProperty("exception", ""));

                    }
                    else if (cards.Count > 0)
                    {
                        // A user with no history but with linked cards is likewise only
                        // deactivated, so the card links stay in place.
                        existingUser.IsActive = false;
                        response.Add(new JProperty("success", "true"));
                        response.Add(new JProperty("message", "users.DeactivateUserWithCards"));
                        response.Add(new JProperty("exception", ""));
                    }
                    else
                    {
                        // With neither history nor cards, the user's unique prices are deleted one
                        // by one, then the user row itself.
                        var prices = _unitOfWork.UniquePriceRepository.GetAll().Where(p => p.UserId == existingUser.Id);
                        foreach (var price in prices)
                        {
                            _unitOfWork.UniquePriceRepository.Delete(price);
                        }
                        _unitOfWork.UserRepository.Delete(existingUser);
                        response.Add(new JProperty("success", "true"));
                        response.Add(new JProperty("message", "users.SuccessDeleteUserMessage"));
                        response.Add(new JProperty("exception", ""));
                    }
                }
                // One Save commits whichever path ran. The response built above is returned only
                // if that Save succeeds; otherwise the catch replaces it.
                _unitOfWork.Save();
                return response;
            }
            catch (Exception e)
            {
                response.Add(new JProperty("success", "false"));
                response.Add(new JProperty("message", "users.ErrorDeleteUser"));
                response.Add(new JProperty("exception", e.Message));
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("User/DeleteUser");
                Log.WebAPI.Error("An error occured at deleting a user.");
                Log.WebAPI.Error("Message:" + e.Message);
                Log.WebAPI.Error("Inner Exception:" + e.InnerException?.ToString());
                return response;
            }
        }
        /// <summary>
        /// Gets the hash of the password
        /// </summary>
        /// <param name="password"></param>
        /// <returns></returns>
        public static string HashPassword(string password)
        {
            // A null password throws ArgumentNullException, while an empty one is hashed like any
            // other.
            if (password == null)
            {
                throw new ArgumentNullException();
            }

            // Use Rfc2898DeriveBytes and provide an ammount of salt and the number of iterations we will perform.
            byte[] salt;
            byte[] key;
            // PBKDF2 through Rfc2898DeriveBytes (HMAC-SHA1 by default) with a fresh random 16-byte
            // salt and 1000 iterations. The same password gives a different string every time, so
            // checking a password needs the salt read back from the stored value.
            using (var deriveBytes = new Rfc2898DeriveBytes(password, 16, 1000))
            {
                salt = deriveBytes.Salt;
                key = deriveBytes.GetBytes(32);  // derive a 32-byte key (256 bits)
            }

            // create a byte array that will hold our salt and our key
            byte[] outArray = new byte[1 + 16 + 32];  // 49 bytes

            // copy in the salt and key
            Buffer.BlockCopy(salt, 0, outArray, 1, 16);  // salt
            // Layout of the 49 bytes: byte 0 is never written, bytes 1 to 16 hold the salt, and
            // bytes 17 to 48 hold the key. Base64 turns the 49 bytes into 68 characters.
            Buffer.BlockCopy(key, 0, outArray, 1 + 16, 32);  // key

            // base64 encode the raw bytes and return the string
            return Convert.ToBase64String(outArray);
        }
        /// <summary>
        /// Edits user password by Admin or Mandator satff
        /// </summary>
        /// <param name="passwordModel></param>
        /// <returns>JObject</returns>
        public JObject EditPassword(AdminPasswordChangeModel passwordModel)
        {
            JObject response = new JObject();
            // Sessions are loaded eagerly with Include, so the loop below can walk them without
            // lazy loading.
            AspNetUser user = _unitOfWork.UserRepository.GetAll().Where(x => x.Id == passwordModel.UserGuid).Include(s => s.Sessions).SingleOrDefault();
            //if email is empty, the password can not be sent. In this case an error message should be sent
            if (user.Email == string.Empty || user.Email == null)
            {
                Log.WebAPI.Error("User/EditPassword");
                Log.WebAPI.Error("User has no email address");
                response.Add(new JProperty("success", "false"));
                response.Add(new JProperty("message", "email.missing"));
                response.Add(new JProperty("exception", ""));
                return response;
            }
            try
            {
                // Password and confirmation are compared with ordinal, case-sensitive Equals. A
                // null Password throws inside the try and is reported as a save error.
                if (passwordModel.Password.Equals(passwordModel.ConfirmPassword))
                {
                    user.PasswordHash = HashPassword(passwordModel.Password);
                    // The sessions are copied with ToList because DeleteSession removes them while
                    // the loop runs. DeleteSession calls Save itself, so the first deleted session
                    // already commits the new PasswordHash. With no sessions, the Save after the
                    // loop does that.
                    foreach (Session s in user.Sessions.ToList())
                    {
                        if (s != null)
                            DeleteSession(s.Guid);
                    }
                    _unitOfWork.Save();
                    try
                    {
                        // The mail fills %p% with the new password in plain form. If sending fails
                        // the method returns success false, even though the new hash has already
                        // been saved.
                        SendChangePasswordEmail(user.LastName, passwordModel.Password, user.UserName, user.Email, user.MandatorGuid);
                    }
                    catch (Exception e)
                    {
                        response.Add(new JProperty("success", "false"));
                        response.Add(new JProperty("message", "There was a problem in sending email"));
                        response.Add(new JProperty("exception", e.ToString()));
                        Log.WebAPI.Error("-----------------------------------------------");
                        Log.WebAPI.Error("User/EditPassword");
                        Log.WebAPI.Error("There was a problem in sending email.");
                        Log.WebAPI.Error("Message:" + e.Message);
                        return response;
                    }
                    response.Add(new JProperty("success", "true"));
                    response.Add(new JProperty("message", "The password was successfully changed."));
                    response.Add(new JProperty("exception", ""));
                    return response;
                }
                response.Add(new JProperty("success", "false"));
                response.Add(new JProperty("message", "The passwords do not match"));
                response.Add(new JProperty("exception", ""));
                return response;

            }
            catch (Exception e)
            {
                response.Add(new JProperty("success", "false"));
                response.Add(new JProperty("message", "An error occured while saving the password."));
                response.Add(new JProperty("exception", e.ToString()));
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("User/EditPassword");
                Log.WebAPI.Error("An error occured while saving the password.");
                Log.WebAPI.Error("Message:" + e.Message);
                Log.WebAPI.Error("Inner Exception:" + e.InnerException?.ToString());
                return response;
            }
        }

        /// <summary>
        /// Edit the password for a user that is logged in
        /// </summary>
        /// <param name="userModel"></param>
        /// <returns>JObject</returns>
        public JObject EditPasswordForUserLoggedIn(PasswordChangeModel passwordModel)
        {
            JObject response = new JObject();
            // The user comes from the request's identity through GetUserLoggedIn, so this works
            // only inside an authenticated request. Its Id is then used to load the row with its
            // sessions.
            UserModel user = GetUserLoggedIn();
            AspNetUser userInDb = _unitOfWork.UserRepository.GetAll().Where(x => x.Id == user.Id).Include(s => s.Sessions).SingleOrDefault();
            try
            {
                // Same sequence as EditPassword: compare, hash, drop every session, save, then
                // mail. There is no email check here, so a missing address shows up as a mail
                // error after the password is saved.
                if (passwordModel.NewPassword.Equals(passwordModel.ConfirmPassword))
                {
                    userInDb.PasswordHash = HashPassword(passwordModel.NewPassword);
                    foreach (Session s in userInDb.Sessions.ToList())
                    {
                        if (s != null)
                            DeleteSession(s.Guid);
                    }
                    _unitOfWork.Save();
                    try
                    {
                        SendChangePasswordEmail(userInDb.LastName, passwordModel.NewPassword, userInDb.UserName, userInDb.Email, userInDb.MandatorGuid);
                    }
                    catch (Exception e)
                    {
                        response.Add(new JProperty("success", "false"));
                        response.Add(new JProperty("message", "There was a problem in sending email"));
                        response.Add(new JProperty("exception", e.ToString()));
                        Log.WebAPI.Error("-----------------------------------------------");
                        Log.WebAPI.Error("User/EditPasswordForUserLoggedIn");
                        Log.WebAPI.Error("There was a problem in sending email.");
                        Log.WebAPI.Error("Message:" + e.Message);
                        return response;
                    }
                    response.Add(new JProperty("success", "true"));
                    response.Add(new JProperty("message", "The password was successfully changed."));
                    response.Add(new JProperty("exception", ""));
                    return response;
                }
                response.Add(new JProperty("success", "false"));
                response.Add(new JProperty("message", "The passwords do not match"));
                response.Add(new JProperty("exception", ""));
                return response;
            }
            catch (Exception e)
            {
                response.Add(new JProperty("success", "false"));
                response.Add(new JProperty("message", "An error occured while saving the password."));
                // Unlike EditPassword, only the exception message, not the full exception text,
                // goes into the response.
                response.Add(new JProperty("exception", e.Message));
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("User/EditPasswordForUserLoggedIn");
                Log.WebAPI.Error("An error occured while saving the password.");
                Log.WebAPI.Error("Message:" + e.Message);
                Log.WebAPI.Error("Inner Exception:" + e.InnerException?.ToString());
                return response;
            }
        }
        /// <summary>
        /// Edit the password for a user that is logged in without sending email notification
        /// </summary>
        /// <param name="userModel"></param>
        /// <returns>JObject</returns>
        public ResponseObject EditPasswordForUserLoggedInWithoutEmail(PasswordChangeModel passwordModel)
        {
            // The same password change without mail. The result is a fixed code in a
            // ResponseObject instead of JSON fields.
            UserModel user = GetUserLoggedIn();
            AspNetUser userInDb = _unitOfWork.UserRepository.GetAll().Where(x => x.Id == user.Id).Include(s => s.Sessions).SingleOrDefault();
            try
            {
                if (passwordModel.NewPassword.Equals(passwordModel.ConfirmPassword))
                {
                    userInDb.PasswordHash = HashPassword(passwordModel.NewPassword);
                    foreach (Session s in userInDb.Sessions.ToList())
                    {
                        if (s != null)
                            DeleteSession(s.Guid);
                    }
                    _unitOfWork.Save();

                    ResponseObject response = new ResponseObject { Success = true, Message = "PASSWORD_CHANGED" };
                    return response;
                }
                ResponseObject response1 = new ResponseObject { Success = false, Message = "WRONG_CONFIRM_PASSWORD" };
                return response1;
            }
            catch (Exception e)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("User/EditPasswordForUserLoggedIn");
                Log.WebAPI.Error("An error occured while saving the password.");
                Log.WebAPI.Error("Message:" + e.Message);
                Log.WebAPI.Error("Inner Exception:" + e.InnerException?.ToString());
                ResponseObject response = new ResponseObject { Success = false, Message = "PASSWORD_NOT_CHANGED" };
                return response;
            }
        }
        /// <summary>
        /// Changes the password for the user at the first login after administrator has created the account
        /// </summary>
        /// <param name="userModel"></param>
        /// <returns>JObject</returns>
        public JObject FirstEditPassword(FirstPasswordChangeModel passwordModel)
        {
            JObject response = new JObject();
            // Sets the first password without dropping sessions, and stamps LastLogin with the UTC
            // time, unlike the other password methods.
            AspNetUser user = _unitOfWork.UserRepository.GetAll().Where(x => x.Id == passwordModel.UserGuid).SingleOrDefault();
            try
            {
                if (passwordModel.NewPassword.Equals(passwordModel.ConfirmPassword))
                {
                    user.PasswordHash = HashPassword(passwordModel.NewPassword);
                    user.LastLogin = DateTime.UtcNow;
                    _unitOfWork.Save();
                    response.Add(new JProperty("success", "true"));
                    response.Add(new JProperty("message", "The password was successfully changed."));
                    response.Add(new JProperty("exception", ""));
                    return response;
                }
                response.Add(new JProperty("success", "false"));
                response.Add(new JProperty("message", "Wrong password"));
                response.Add(new JProperty("exception", ""));
                return response;
            }
            catch (Exception e)
            {
                response.Add(new JProperty("success", "false"));
                response.Add(new JProperty("message", "An error occured while saving the password."));
                response.Add(new JProperty("exception", e.Message));
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("User/FirstEditPassword");
                Log.WebAPI.Error("An error occured while saving the password.");
                Log.WebAPI.Error("Message:" + e.Message);
                Log.WebAPI.Error("Inner Exception:" + e.InnerException?.ToString());
                return response;
            }
        }
        /// <summary>
        /// Gets a list of all users that belong to a mandator
        /// </summary>
        /// <param name="userMandator"></param>
        /// <returns></returns>
        public List<UserModel> GetUsersByMandatorGuid(UserMandatorModel userMandator)
        {
            // Lists only the mandator's users who are not pending. When there are none the method
            // returns null rather than an empty list, so callers need a null check.
            IQueryable<AspNetUser> users = _unitOfWork.UserRepository.GetAll().Where(x => x.MandatorGuid == userMandator.MandatorGuid && x.PendingRegistration == false);
            List<UserModel> userList = new List<UserModel>();
            // Count() runs its own query before the loop enumerates the users again.
            if (users.Count() > 0)
            {
                foreach (AspNetUser user in users)
                {
                    var roles = user.AspNetRoles;
                    // MandatorName reads Name straight from Find, so the mandator row has to
                    // exist. The role fields come from the first role only.
                    UserModel userModel = new UserModel
                    {
                        Id = user.Id,
                        Email = user.Email,
                        FirstName = user.FirstName,
                        LastName = user.LastName,
                        MandatorGuid = user.MandatorGuid,
                        MandatorName = _unitOfWork.MandatorRepository.Find(user.MandatorGuid).Name,
                        PhoneNumber = user.PhoneNumber,
                        UserName = user.UserName,
                        IsActive = user.IsActive,
                        HasMobileAccess = user.HasMobileAccess,
                        RoleGuid = roles.Count > 0 ? roles.FirstOrDefault().Id : new Guid().ToString(),
                        RoleName = roles.Count > 0 ? roles.FirstOrDefault().Name : "No Role",
                        IsGlobalAdmin = roles.Count > 0 ? roles.FirstOrDefault().IsGlobalAdmin : false
                    };
                    userList.Add(userModel);
                }

                return userList;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Gets a list of users assigned to a mandator without any cards
        /// </summary>
        /// <param name="userMandator"></param>
        /// <returns></returns>
        public List<UserModel> GetUsersByMandatorGuidWithoutCard(UserMandatorModel userMandator)
        {
            // Like GetUsersByMandatorGuid, but the user must also have no card links, and a
            // missing mandator gives an empty name instead of an exception. Returns null when
            // nothing matches.
            IQueryable<AspNetUser> users = _unitOfWork.UserRepository.GetAll().Where(x => x.MandatorGuid == userMandator.MandatorGuid && x.AspNetUsers_Cards.Any() == false && x.PendingRegistration == false);
            List<UserModel> userList = new List<UserModel>();
            if (users.Count() > 0)
            {
                foreach (AspNetUser user in users)
                {
                    var roles = user.AspNetRoles;
                    var mandator = _unitOfWork.MandatorRepository.Find(user.MandatorGuid);
                    UserModel userModel = new UserModel
                    {
                        Id = user.Id,
                        Email = user.Email,
                        FirstName = user.FirstName,
                        LastName = user.LastName,
                        MandatorGuid = user.MandatorGuid,
                        MandatorName = mandator == null ? string.Empty : mandator.Name,
                        PhoneNumber = user.PhoneNumber,
                        UserName = user.UserName,
                        IsActive = user.IsActive,
                        HasMobileAccess = user.HasMobileAccess,
                        RoleGuid = roles.Count > 0 ? roles.FirstOrDefault().Id : new Guid().ToString(),
                        RoleName = roles.Count > 0 ? roles.FirstOrDefault().Name : "No Role",
                        IsGlobalAdmin = roles.Count > 0 ? roles.FirstOrDefault().IsGlobalAdmin : false
                    };
                    userList.Add(userModel);
                }

                return userList;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Returns true if the user has mobile access
        /// </summary>
        /// <param name="username"></param>
        /// <returns></returns>
        public bool HasMobileAccess(string username)
        {
            // The stored name is lowered in the query while the argument is used as given. Passing
            // the username in lower case matches however the database compares text. The user must
            // also have HasMobileAccess set.
            bool hasMobileAccess =
                    _unitOfWork.UserRepository.GetAll().Any(x => x.UserName.ToLower() == username && x.HasMobileAccess);
            return hasMobileAccess;
        }
        /// <summary>
        /// Returns true if the user is active
        /// </summary>
        /// <param name="username"></param>
        /// <returns></returns>
        public bool UserIsActive(string username)
        {
            // Same lower-case rule as HasMobileAccess, here combined with IsActive.
            bool userIsActive =
                    _unitOfWork.UserRepository.GetAll().Any(x => x.UserName.ToLower() == username && x.IsActive);
            return userIsActive;
        }
        /// <summary>
        /// Returns true if the user exists in the database
        /// </summary>
        /// <param name="username"></param>
        /// <returns></returns>
        public bool UserExists(string username)
        {
            // The argument is lowered here too, so the check is case-insensitive on both sides. A
            // null username stays null and is compared as null.
            string lowerUsername = username?.ToLower();
            bool userExists =
                    _unitOfWork.UserRepository.GetAll().Any(x => x.UserName.ToLower() == lowerUsername);
            return userExists;
        }
        /// <summary>
        /// Returns true if the email exists in the database
        /// </summary>
        /// <param name="email"></param>
        /// <returns></returns>
        public bool EmailExists(string email)
        {
            // Stored emails are lowered but the argument is not. Passing it in lower case is what
            // makes the match independent of the database's text comparison.
            bool userExists =
                    _unitOfWork.UserRepository.GetAll().Any(x => x.Email.ToLower() == email);
            return userExists;
        }

        public bool UserOrEmailExists(string username)
        {
            // The argument is matched against the lowered UserName, and against Email exactly as
            // stored, so one string can serve as either a login name or an address.
            bool userExists =
                    _unitOfWork.UserRepository.GetAll().Any(x => x.UserName.ToLower() == username || x.Email == username);
            return userExists;
        }

        public bool IsValidMobileApplicationId(string mobileApplicationId, Guid mandatorGuid)
        {
            // Returns true only when the mandator exists and its MobileApplicationId equals the
            // given id, compared as plain strings in memory.
            Mandator mandator = _unitOfWork.MandatorRepository.Find(mandatorGuid);
            if (mandator != null)
            {
                return mobileApplicationId == mandator.MobileApplicationId;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Registers a new customer in the database. His activation is made by an administrator. Returns messages depending on how the actions performed.
        /// </summary>
        /// <param name="customer"></param>
        /// <returns></returns>
        public ResponseObject RegisterCustomerWithPassword(RegisterCustomerPasswordModel customer)
        {
            // Checks run in this order: taken username, mandator by mobile application id, then
            // password confirmation. Each failure returns before anything is added to the unit of
            // work.
            var user = new AspNetUser();
            user.Id = Guid.NewGuid().ToString();
            user.UserName = customer.UserName;
            user.Email = customer.Email;
            bool userExists = UserExists(customer.UserName);
            if (userExists)
            {
                ResponseObject response = new ResponseObject { Success = false, Message = "CARD_NUMBER_IN_USE", Exception = "" };
                return response;
            }
            //get the mandator from the database
            Mandator mandator = _unitOfWork.MandatorRepository.GetAll().Where(m => m.MobileApplicationId == customer.MobileApplicationId).FirstOrDefault();
            // FirstOrDefault is used: if two mandators share a mobile application id, whichever
            // row the database returns first is taken.
            if (mandator == null)
            {
                ResponseObject response = new ResponseObject() { Success = false, Message = "MANDATOR_NOT_FOUND", Exception = "" };
                return response;
            }
            if (!customer.Password.Equals(customer.ConfirmPassword))
            {
                ResponseObject response = new ResponseObject { Success = false, Message = "WRONG_CONFIRM_PASSWORD", Exception = "" };
                return response;
            }
            // The new customer is stored inactive, without mobile access, pending and without a
            // role. RegistrationTime is UTC.
            user.PasswordHash = HashPassword(customer.Password);
            user.MandatorGuid = mandator.Guid;
            user.HasMobileAccess = false;
            user.IsActive = false;
            user.PendingRegistration = true;
            user.RegistrationTime = DateTime.UtcNow;
            user.NumberOfCards = 0;
            _unitOfWork.UserRepository.Add(user);
            try
            {
                // Save comes first. A failure in the in-process mail afterwards is only logged,
                // and the call still reports REGISTRATION_SUCCESS.
                _unitOfWork.Save();
                ResponseObject response = new ResponseObject { Success = true, Message = "REGISTRATION_SUCCESS", Exception = string.Empty };
                try
                {
                    SendRegistrationInProcessEmail(customer.UserName, customer.Email, mandator);
                }
                catch (Exception e)
                {
                    Log.WebAPI.Error("-----------------------------------------------");
                    Log.WebAPI.Error("User/RegisterCustomer -- SendingEmail");
                    Log.WebAPI.Error("Exception :" + e.ToString());
                }
                return response;
            }
            catch (Exception e)
            {
                // On a save error the user stays added in the unit of work, so a later Save on the
                // same instance tries to insert it again.
                ResponseObject response = new ResponseObject { Success = false, Message = "REGISTRATION_FAILED", Exception = e.ToString() };
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("User/RegisterCustomer");
                Log.WebAPI.Error("REGISTRATION_FAILED");
                Log.WebAPI.Error("Message:" + e.Message);
                Log.WebAPI.Error("Inner Exception:" + e.InnerException?.ToString());
                return response;
            }
        }
        /// <summary>
        /// Registers a new customer in the database. His activation is made by an administrator. Returns messages depending on how the actions performed.
        /// </summary>
        /// <param name="customer"></param>
        /// <returns></returns>
        public ResponseObject RegisterCustomerByEmail(RegisterCustomerByEmailModel customer)
        {
            // The email serves as both login name and address, and no password is set. The
            // duplicate check therefore tests the email against existing user names.
            var user = new AspNetUser();
            user.Id = Guid.NewGuid().ToString();
            user.UserName = customer.Email;
            user.Email = customer.Email;
            bool userExists = UserExists(customer.Email);
            if (userExists)
            {
                ResponseObject response = new ResponseObject { Success = false, Message = "EMAIL_IN_USE", Exception = "" };
                return response;
            }
            //get the mandator from the database
            Mandator mandator = _unitOfWork.MandatorRepository.GetAll().Where(m => m.MobileApplicationId == customer.MobileApplicationId).FirstOrDefault();
            if (mandator == null)
            {
                ResponseObject response = new ResponseObject() { Success = false, Message = "MANDATOR_NOT_FOUND", Exception = "" };
                return response;
            }
            user.MandatorGuid = mandator.Guid;
            user.HasMobileAccess = false;
            user.IsActive = false;
            user.PendingRegistration = true;
            user.RegistrationTime = DateTime.UtcNow;
            user.NumberOfCards = 0;
            _unitOfWork.UserRepository.Add(user);
            try
            {
                _unitOfWork.Save();
                ResponseObject response = new ResponseObject { Success = true, Message = "REGISTRATION_SUCCESS", Exception = string.Empty };
                try
                {
                    SendRegistrationInProcessEmail(customer.Email, customer.Email, mandator);
                }
                catch (Exception e)
                {
                    Log.WebAPI.Error("-----------------------------------------------");
                    Log.WebAPI.Error("User/RegisterCustomerByEmail");
                    Log.WebAPI.Error("There is an error in sending the email.");
                    Log.WebAPI.Error("Exception :" + e.ToString());
                }
                return response;
            }
            catch (Exception e)
            {
                ResponseObject response = new ResponseObject { Success = false, Message = "REGISTRATION_FAILED", Exception = e.ToString() };
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("User/RegisterCustomerByEmail");
                Log.WebAPI.Error("REGISTRATION_FAILED");
                Log.WebAPI.Error("Message:" + e.Message);
                Log.WebAPI.Error("Inner Exception:" + e.InnerException?.ToString());
                return response;
            }
        }
        /// <summary>
        /// Registers a new customer in the database. His activation is made automatically. Returns messages depending on how the actions performed.
        /// </summary>
        /// <param name="customer"></param>
        /// <returns></returns>
        public ResponseObject RegisterCustomer(RegisterCustomerPasswordModel customer)
        {
            var user = new AspNetUser();
            user.Id = Guid.NewGuid().ToString();
            // With a PAN, the PAN becomes the login name. customer.UserName is then not stored on
            // the account but still names the recipient in the mail below.
            if (customer.PAN != null)
            {
                user.UserName = customer.PAN;
            }
            else
            {
                user.UserName = customer.UserName;
            }
            user.Email = customer.Email;
            // The password is optional. It is compared and hashed only when both fields are
            // present; with one of them missing the account gets no hash and no error.
            if (customer.Password != null && customer.ConfirmPassword != null)
            {
                if (!customer.Password.Equals(customer.ConfirmPassword))
                {
                    ResponseObject response = new ResponseObject { Success = false, Message = "WRONG_CONFIRM_PASSWORD", Exception = "" };
                    return response;
                }
                user.PasswordHash = HashPassword(customer.Password);
            }
            // A taken name blocks registration only when no PAN is given. With a PAN, only a user
            // of the same mandator already named by that PAN stops it, further down.
            bool userExists = UserExists(user.UserName);
            if (userExists)
            {
                if (customer.PAN == null)
                {
                    ResponseObject response = new ResponseObject { Success = false, Message = "CARD_NUMBER_IN_USE", Exception = "" };
                    return response;
                }
            }
            //get the mandator from the database
            Mandator mandator = _unitOfWork.MandatorRepository.GetAll().Where(m => m.MobileApplicationId == customer.MobileApplicationId).FirstOrDefault();
            if (mandator == null)
            {
                ResponseObject response = new ResponseObject() { Success = false, Message = "MANDATOR_NOT_FOUND", Exception = "" };
                return response;
            }
            //get the card with PAN from the mandator
            if (customer.PAN != null)
            {
                var userPAN = _unitOfWork.UserRepository.GetAll().Where(u => u.UserName == customer.PAN && u.MandatorGuid == mandator.Guid).SingleOrDefault();
                if (userPAN != null)
                {
                    ResponseObject response = new ResponseObject { Success = false, Message = "PAN_IN_USE", Exception = "" };
                    return response;
                }
            }
            if (customer.PAN != null)
            {
                // The card must exist in this mandator and have no user links yet. It is only
                // checked, not linked, so the new user starts with no cards.
                Card card = _unitOfWork.CardRepository.GetAll().Where(c => c.PAN == customer.PAN && c.MandatorGuid == mandator.Guid).SingleOrDefault();
                if (card == null)
                {
                    ResponseObject response = new ResponseObject { Success = false, Message = "CARD_NOT_FOUND", Exception = "" };
                    return response;
                }
                if (card.AspNetUsers_Cards.Count() > 0)
                {
                    ResponseObject response = new ResponseObject { Success = false, Message = "CARD_IN_USE", Exception = "" };
                    return response;
                }
            }
            // Every path that reaches this point stores the user inactive, without mobile access
            // and pending, whatever the card check found.
            user.MandatorGuid = mandator.Guid;
            user.HasMobileAccess = false;
            user.IsActive = false;
            user.PendingRegistration = true;
            user.RegistrationTime = DateTime.UtcNow;
            user.NumberOfCards = 0;
            _unitOfWork.UserRepository.Add(user);
            try
            {
                _unitOfWork.Save();
                ResponseObject response = new ResponseObject { Success = true, Message = "REGISTRATION_SUCCESS", Exception = string.Empty };
                try
                {
                    // Two mail steps follow the save: one to the customer, then one per contact
                    // address of the mandator. If the first throws, the second is skipped, and in
                    // either case success is returned.
                    SendRegistrationInProcessEmail(customer.UserName, customer.Email, mandator);
                    SendRegistrationInProcessEmailForMandator(mandator);
                }
                catch (Exception e)
                {
                    Log.WebAPI.Error("-----------------------------------------------");
                    Log.WebAPI.Error("User/RegisterCustomer -- SendingEmail");
                    Log.WebAPI.Error("Exception :" + e.ToString());
                }
                return response;
            }
            catch (Exception e)
            {
                ResponseObject response = new ResponseObject { Success = false, Message = "REGISTRATION_FAILED", Exception = e.ToString() };
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("User/RegisterCustomer");
                Log.WebAPI.Error("REGISTRATION_FAILED");
                Log.WebAPI.Error("Message:" + e.Message);
                Log.WebAPI.Error("Inner Exception:" + e.InnerException?.ToString());
                return response;
            }
        }
        /// <summary>
        /// Activate a user that was assigned to a card. 
        /// </summary>
        /// <param name="customer"></param>
        /// <returns></returns>
        public ResponseObject ActivateUserWithCard(RegisterCustomerWithPasswordByEmailModel customer)
        {
            AspNetUser user;
            // The password check comes first, so on a mismatch no lookup is made at all.
            if (customer.Password.Equals(customer.ConfirmPassword))
            {
                // The pending user is found by a login name equal to the PAN, the card number or
                // the email, whichever matches first. These are the names
                // RegisterCustomerWithPasswordByEmail gives its accounts.
                user = _unitOfWork.UserRepository.GetAll().Where(u => u.UserName == customer.PAN || u.UserName == customer.CardNumber || u.UserName == customer.Email).FirstOrDefault();
                // Activation sets IsActive, email, password hash and card number, and overwrites
                // the names only when the customer sent them. HasMobileAccess and
                // PendingRegistration are left unchanged.
                user.IsActive = true;
                user.Email = customer.Email;
                user.FirstName = customer.FirstName != null ? customer.FirstName : user.FirstName;
                user.LastName = customer.LastName != null ? customer.LastName : user.LastName;
                user.PasswordHash = HashPassword(customer.Password);
                user.CardNumber = customer.CardNumber;
                // Only the first card link is looked at, and its card is switched to active when
                // the card row exists.
                AspNetUsers_Cards usercard = user.AspNetUsers_Cards.FirstOrDefault();
                Card card = usercard == null ? null : _unitOfWork.CardRepository.GetAll().Where(c => c.Guid == usercard.CardGuid).FirstOrDefault();
                if (card != null && usercard != null)
                {
                    card.IsActive = true;
                }
                try
                {
                    _unitOfWork.Save();
                    ResponseObject response = new ResponseObject { Success = true, Message = "REGISTRATION_SUCCESS", Exception = "" };
                    try
                    {
                        CardClass _card = new CardClass(new MPPAEntities());
                        // The registration mail gets the password as typed and goes out only after
                        // Save succeeded. A mail failure is logged, and the result stays
                        // REGISTRATION_SUCCESS.
                        _card.SendRegistrationEmail(customer.LastName, customer.Email, customer.Email, customer.Password, user.MandatorGuid);
                    }
                    catch (Exception e)
                    {
                        Log.WebAPI.Error("-----------------------------------------------");
                        Log.WebAPI.Error("User/RegisterCustomerByEmail");
                        Log.WebAPI.Error("There is an error in sending the email.");
                        Log.WebAPI.Error("Exception :" + e.ToString());
                    }
                    return response;
                }
                catch (Exception e)
                {
                    ResponseObject response = new ResponseObject { Success = false, Message = "REGISTRATION_FAILED", Exception = e.ToString() };
                    Log.WebAPI.Error("-----------------------------------------------");
                    Log.WebAPI.Error("User/RegisterCustomerByEmail");
                    Log.WebAPI.Error("REGISTRATION_FAILED");
                    Log.WebAPI.Error("Message:" + e.Message);
                    Log.WebAPI.Error("Inner Exception:" + e.InnerException?.ToString());
                    return response;
                }
            }
            else
            {
                ResponseObject response = new ResponseObject { Success = false, Message = "WRONG_CONFIRM_PASSWORD", Exception = "" };
                return response;
            }
        }
        /// <summary>
        /// Registers a new customer in the database as a PSP user. His activation is made automatically. Returns messages depending on how the actions performed.
        /// </summary>
        /// <param name="customer"></param>
        /// <returns></returns>
        public ResponseObject RegisterCustomerWithPasswordByEmail(RegisterCustomerWithPasswordByEmailModel customer)
        {
            // The login name is picked first. A PAN becomes the name. A card number becomes the
            // name except for the two mobile application ids configured in app settings, where the
            // email is used. Without either, the email is used. An existing account under that
            // name is reported as in use when it is active or no longer pending; an inactive,
            // pending one is completed through ActivateUserWithCard instead.
            var newUser = new AspNetUser();
            newUser.Id = Guid.NewGuid().ToString();
            if (customer.PAN != null)
            {
                newUser.UserName = customer.PAN;
                AspNetUser existingUser = _unitOfWork.UserRepository.GetAll().Where(u => u.UserName == newUser.UserName).FirstOrDefault();
                if (existingUser != null)
                {
                    if (existingUser.IsActive == true || !existingUser.PendingRegistration)
                    {
                        ResponseObject response = new ResponseObject { Success = false, Message = "PAN_IN_USE", Exception = "" };
                        return response;
                    }
                    else
                    {
                        // ActivateUserWithCard runs on the same unit of work and returns its own
                        // response, including the result of its own password check.
                        ResponseObject response = ActivateUserWithCard(customer);
                        return response;
                    }
                }
            }
            else if (customer.CardNumber != null)
            {
                // For customers of these two configured apps, the email is the login name while
                // the card number is still kept on the account.
                if (customer.MobileApplicationId == WebConfigurationManager.AppSettings["MobileApplicationIdEnergie"] || customer.MobileApplicationId == WebConfigurationManager.AppSettings["MobileApplicationIdBraletia"])
                {
                    newUser.UserName = customer.Email;
                    newUser.CardNumber = customer.CardNumber;
                    AspNetUser existingUser = _unitOfWork.UserRepository.GetAll().Where(u => u.UserName == newUser.UserName).FirstOrDefault();
                    if (existingUser != null)
                    {
                        if (existingUser.IsActive == true || !existingUser.PendingRegistration)
                        {
                            ResponseObject response = new ResponseObject { Success = false, Message = "EMAIL_IN_USE", Exception = "" };
                            return response;
                        }
                        else
                        {
                            ResponseObject response = ActivateUserWithCard(customer);
                            return response;
                        }
                    }
                }
                else
                {
                    newUser.UserName = customer.CardNumber;
                    newUser.CardNumber = customer.CardNumber;
                    AspNetUser existingUser = _unitOfWork.UserRepository.GetAll().Where(u => u.UserName == newUser.UserName).FirstOrDefault();
                    if (existingUser != null)
                    {
                        if (existingUser.IsActive == true || !existingUser.PendingRegistration)

                        {
                            ResponseObject response = new ResponseObject { Success = false, Message = "CARD_NUMBER_IN_USE", Exception = "" };
                            return response;
                        }
                        else
                        {
                            ResponseObject response = ActivateUserWithCard(customer);
                            return response;
                        }
                    }
                }

            }
            else
            {
                newUser.UserName = customer.Email;
                AspNetUser existingUser = _unitOfWork.UserRepository.GetAll().Where(u => u.UserName == newUser.UserName).FirstOrDefault();
                if (existingUser != null)
                {
                    if (existingUser.IsActive == true || !existingUser.PendingRegistration)
                    {
                        ResponseObject response = new ResponseObject { Success = false, Message = "EMAIL_IN_USE", Exception = "" };
                        return response;
                    }
                    else
                    {
                        ResponseObject response = ActivateUserWithCard(customer);
                        return response;
                    }
                }
            }
            newUser.Email = customer.Email;
            // This password check runs only for new accounts. Existing pending accounts have
            // already returned through ActivateUserWithCard.
            if (!customer.Password.Equals(customer.ConfirmPassword))
            {
                ResponseObject response = new ResponseObject { Success = false, Message = "WRONG_CONFIRM_PASSWORD", Exception = "" };
                return response;
            }
            // A short name, when sent, selects the mandator directly; SingleOrDefault throws if
            // that name is not unique. Otherwise the first mandator with the customer's mobile
            // application id is used. An inactive mandator stops registration.
            var mandator = new Mandator();
            if (string.IsNullOrEmpty(customer.MandatorShortName))
            {
                //get the mandator from the database
                mandator = _unitOfWork.MandatorRepository.GetAll().Where(m => m.MobileApplicationId == customer.MobileApplicationId).FirstOrDefault();
            }
            else
            {
                mandator = _unitOfWork.MandatorRepository.GetAll().Where(x => x.ShortName == customer.MandatorShortName).SingleOrDefault();
            }


            if (mandator == null)
            {
                ResponseObject response = new ResponseObject { Success = false, Message = "MANDATOR_NOT_FOUND", Exception = "" };
                return response;
            }
            else if (!mandator.IsActive)
            {
                ResponseObject response = new ResponseObject { Success = false, Message = "MANDATOR_NOT_ACTIVE", Exception = "" };
                return response;
            }

            newUser.PasswordHash = HashPassword(customer.Password);
            newUser.MandatorGuid = mandator.Guid;
            // IsPSP customers are active at once, with mobile access, and get the M-Commerce role
            // when that role exists. Other customers start pending with AutomaticLinking set. The
            // card steps below can override these flags.
            if (customer.IsPSP == true)
            {
                newUser.HasMobileAccess = true;
                newUser.IsActive = true;
                newUser.PendingRegistration = false;
                var role = _unitOfWork.AspNetRoleRepository.GetAll().Where(r => r.Name == "M-Commerce").FirstOrDefault();
                if (role != null) newUser.AspNetRoles.Add(role);
            }
            else
            {
                newUser.HasMobileAccess = false;
                newUser.IsActive = false;
                newUser.PendingRegistration = true;
                newUser.AutomaticLinking = true;
            }
            newUser.NumberOfCards = 0;

            //check if cards need to be automatically linked
            string functionName = "Link Cards Automatically";
            // Automatic linking is on when the mandator has a MandatorFunction row for the
            // function named Link Cards Automatically. A missing function row makes functionId 0,
            // so the lookup then matches only a link stored with FunctionId 0.
            Function function = _unitOfWork.FunctionRepository.GetAll().Where(f => f.FunctionName == functionName).SingleOrDefault();
            int functionId = function != null ? function.Id : 0;
            MandatorFunction mandatorFunction = _unitOfWork.MandatorFunctionRepository.GetAll().Where(f => f.FunctionId == functionId && f.MandatorGuid == mandator.Guid).FirstOrDefault();
            if (customer.PAN != null)
            {
                Card card = _unitOfWork.CardRepository.GetAll().
                    Where(c => c.PAN == customer.PAN && c.MandatorGuid == mandator.Guid).FirstOrDefault();
                // Without automatic linking, a PAN must match a card of the mandator or
                // registration fails with CARD_NOT_FOUND, but a card that is found is not linked.
                // With automatic linking, a missing card leaves the user pending. A found card
                // activates the user, adds the Customer role and links the card.
                if (mandatorFunction == null)
                {
                    if (card == null)
                    {
                        ResponseObject response = new ResponseObject { Success = false, Message = "CARD_NOT_FOUND", Exception = "" };
                        return response;
                    }
                }
                else
                {
                    if (card == null)
                    {
                        newUser.HasMobileAccess = false;
                        newUser.IsActive = false;
                        newUser.PendingRegistration = true;
                    }
                    else
                    {
                        newUser.HasMobileAccess = true;
                        newUser.IsActive = true;
                        newUser.PendingRegistration = false;
                        // NumberOfCards is set to 1 rather than increased, since the account is
                        // new.
                        newUser.NumberOfCards = 1;
                        var role = _unitOfWork.AspNetRoleRepository.GetAll().Where(r => r.Name == "Customer").FirstOrDefault();
                        if (role != null) newUser.AspNetRoles.Add(role);
                        var userCard = new AspNetUsers_Cards();
                        userCard.Guid = Guid.NewGuid();
                        userCard.UserId = newUser.Id;
                        userCard.CardGuid = card.Guid;
                        // The link is added through the card's collection. With the user added
                        // below, the one Save inserts the user, the role assignment and the link
                        // together.
                        card.AspNetUsers_Cards.Add(userCard);
                    }
                }
            }
            // Card numbers are looked up only with automatic linking; without it the number is
            // stored on the account, and no card is looked up or required. If both PAN and card
            // number are sent, this step runs after the PAN step and its flags win.
            if (customer.CardNumber != null)
            {
                Card card = _unitOfWork.CardRepository.GetAll().
                    Where(c => c.Number == customer.CardNumber && c.MandatorGuid == mandator.Guid).FirstOrDefault();
                if (mandatorFunction != null)
                {
                    if (card == null)
                    {
                        newUser.HasMobileAccess = false;
                        newUser.IsActive = false;
                        newUser.PendingRegistration = true;
                    }
                    else
                    {
                        newUser.HasMobileAccess = true;
                        newUser.IsActive = true;
                        newUser.PendingRegistration = false;
                        newUser.NumberOfCards = 1;
                        var role = _unitOfWork.AspNetRoleRepository.GetAll().Where(r => r.Name == "Customer").FirstOrDefault();
                        if (role != null) newUser.AspNetRoles.Add(role);
                        var userCard = new AspNetUsers_Cards();
                        userCard.Guid = Guid.NewGuid();
                        userCard.UserId = newUser.Id;
                        userCard.CardGuid = card.Guid;
                        card.AspNetUsers_Cards.Add(userCard);
                    }

                }
            }
            // RegistrationTime and LastLogin are both set to the current UTC time, and IsPSP
            // copies the customer's flag as sent.
            newUser.RegistrationTime = DateTime.UtcNow;
            newUser.LastLogin = DateTime.UtcNow;
            newUser.FirstName = customer.FirstName;
            newUser.LastName = customer.LastName;
            newUser.SecurityStamp = Guid.Empty.ToString();
            newUser.IsPSP = customer.IsPSP;
            newUser.AdditionalInfo = customer.AdditionalInfo;
            _unitOfWork.UserRepository.Add(newUser);
            try
            {
                _unitOfWork.Save();
                ResponseObject response = new ResponseObject { Success = true, Message = "REGISTRATION_SUCCESS", Exception = string.Empty };
                try
                {
                    // Pending users get the in-process mails for customer and mandator, and users
                    // activated here get CardClass's registration mail instead. Both are sent
                    // after the save, and mail errors are only logged.
                    if (newUser.PendingRegistration == true)
                    {
                        SendRegistrationInProcessEmail(newUser.UserName, customer.Email, mandator);
                        SendRegistrationInProcessEmailForMandator(mandator);
                    }
                    else
                    {
                        CardClass _card = new CardClass(new MPPAEntities());
                        _card.SendRegistrationEmail(newUser.LastName, newUser.Email, newUser.Email, newUser.PasswordHash, mandator.Guid);
                    }
                }
                catch (Exception e)
                {
                    Log.WebAPI.Error("-----------------------------------------------");
                    Log.WebAPI.Error("User/RegisterCustomerByEmail");
                    Log.WebAPI.Error("There is an error in sending the email.");
                    Log.WebAPI.Error("Exception :" + e.ToString());
                }
                return response;
            }
            catch (Exception e)
            {
                ResponseObject response = new ResponseObject { Success = false, Message = "REGISTRATION_FAILED", Exception = e.ToString() };
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("User/RegisterCustomerByEmail");
                Log.WebAPI.Error("REGISTRATION_FAILED");
                Log.WebAPI.Error("Message:" + e.Message);
                Log.WebAPI.Error("Inner Exception:" + e.InnerException?.ToString());
                return response;
            }
        }
        /// <summary>
        /// Get a list of all pending customers
        /// </summary>
        /// <returns></returns>
        public IQueryable<UserRegisterModel> GetPendingCustomers(IQueryable<AspNetUser> filteredCustomers)
        {
            // Maps whatever query the caller passes; nothing here checks that the users are
            // actually pending.
            List<UserRegisterModel> pendingCust = new List<UserRegisterModel>();
            foreach (AspNetUser user in filteredCustomers)
            {
                // RegistrationTime must have a value, since .Value is read. It is marked as UTC
                // and converted to the server's local time: a row stored as 10:00 shows as 12:00
                // on a server two hours ahead of UTC.
                DateTime registrationTime = DateTime.SpecifyKind(user.RegistrationTime.Value, DateTimeKind.Utc);
                DateTime localTime = registrationTime.ToLocalTime();
                UserRegisterModel customerModel = new UserRegisterModel
                {
                    Id = user.Id,
                    Email = user.Email,
                    UserName = user.UserName,
                    FirstName = String.IsNullOrEmpty(user.FirstName) ? "" : user.FirstName,
                    LastName = String.IsNullOrEmpty(user.LastName) ? "" : user.LastName,
                    RegistrationTime = localTime,
                    MandatorGuid = user.MandatorGuid,
                    MandatorName = _unitOfWork.MandatorRepository.GetAll().Where(m => m.Guid == user.MandatorGuid).FirstOrDefault()?.Name,
                    CardNumber = user.CardNumber
                };
                pendingCust.Add(customerModel);
            }
            // The result is an in-memory list wrapped as IQueryable, so any further filtering or
            // paging by the caller runs in memory, not in the database.
            IQueryable<UserRegisterModel> pendingCustomersModel = pendingCust.AsQueryable();
            return pendingCustomersModel;
        }
        /// <summary>
        /// Returns the details of a pending customer
        /// </summary>
        /// <param name="UserGuid"></param>
        /// <returns></returns>
        public UserRegisterModel GetPendingCustomer(string UserGuid)
        {
            // Returns null for an unknown id. Otherwise it builds the detail view and decides
            // which card number or PAN to show from the mandator's linking function and its mobile
            // application id.
            AspNetUser user = _unitOfWork.UserRepository.GetAll().Where(u => u.Id == UserGuid).SingleOrDefault();
            if (user == null)
            {
                return null;
            }
            string cardNumber = null;
            string pan = null;
            bool displayCardNumber = false;
            Mandator mandator = _unitOfWork.MandatorRepository.GetAll().Where(m => m.Guid == user.MandatorGuid).SingleOrDefault();
            // SingleOrDefault throws InvalidOperationException if the mandator has the linking
            // function twice.
            MandatorFunction mandatorFunction = _unitOfWork.MandatorFunctionRepository.GetAll().Where(mf => mf.MandatorGuid == user.MandatorGuid && mf.Function.FunctionName == "Link Cards Automatically").SingleOrDefault();
            if (mandatorFunction != null)
            {
                // With automatic linking, the card number is always returned, but
                // DisplayCardNumber is true only when it differs from the login name. When both
                // are equal the flag stays false.
                if (user.CardNumber != null)
                {
                    cardNumber = user.CardNumber;
                    if (user.CardNumber != user.UserName)
                    {
                        displayCardNumber = true;
                    }
                    else if (user.CardNumber == user.UserName)
                    {
                        displayCardNumber = false;
                    }
                }
                // For the mandator whose mobile application id equals this app setting, the login
                // name is returned as the PAN.
                string mobileApplicationIdRALDEFEN = WebConfigurationManager.AppSettings["MobileApplicationIdRALDEFEN"];
                if (mandator != null && mandator.MobileApplicationId == mobileApplicationIdRALDEFEN)
                {
                    pan = user.UserName;
                }
            }
            else
            {
                // Without automatic linking, only mandators with one of these two configured ids
                // show a card number, and then always.
                string mobileApplicationIdEnergie = WebConfigurationManager.AppSettings["MobileApplicationIdEnergie"];
                string mobileApplicationIdBraletia = WebConfigurationManager.AppSettings["MobileApplicationIdBraletia"];
                if (mandator != null && (mandator.MobileApplicationId == mobileApplicationIdEnergie || mandator.MobileApplicationId == mobileApplicationIdBraletia))
                {
                    cardNumber = user.CardNumber;
                    displayCardNumber = true;
                }
            }
            var list = new List<CardListModel>();
            // Each linked card is fetched separately so that its Guid and PAN can be listed.
            if (user.AspNetUsers_Cards.Count() > 0)
            {
                foreach (AspNetUsers_Cards userCard in user.AspNetUsers_Cards)
                {
                    Card card = _unitOfWork.CardRepository.GetAll().Where(c => c.Guid == userCard.CardGuid).FirstOrDefault();
                    list.Add(new CardListModel
                    {
                        CardGuid = card.Guid,
                        PAN = card.PAN
                    });
                }
            }

            // RegistrationTime is returned here as stored, in UTC, unlike GetPendingCustomers,
            // which converts it to local time. The mandator row is queried twice more, for its
            // name and its active flag.
            var userModel = new UserRegisterModel
            {
                Id = user.Id,
                UserName = user.UserName,
                Email = user.Email,
                FirstName = user.FirstName,
                LastName = user.LastName,
                RegistrationTime = user.RegistrationTime,
                MandatorGuid = user.MandatorGuid,
                PendingRegistration = user.PendingRegistration,
                MandatorName = _unitOfWork.MandatorRepository.GetAll().Where(m => m.Guid == user.MandatorGuid).FirstOrDefault()?.Name,
                MandatorIsActive = _unitOfWork.MandatorRepository.GetAll().Where(m => m.Guid == user.MandatorGuid).FirstOrDefault()?.IsActive,
                CardNumber = cardNumber,
                PAN = pan,
                DisplayCardNumber = displayCardNumber,
                AutomaticLinking = user.AutomaticLinking,
                CardList = list,
                AdditionalInfo = user.AdditionalInfo
            };
            return userModel;
        }
        /// <summary>
        /// Return the user that is logged in and return his information.
        /// </summary>
        /// <returns></returns>
        public UserModel GetUserLoggedIn()
        {
            // Relies on HttpContext.Current, which is null outside an ASP.NET request. The current
            // identity's name is resolved through GetUserInfoByUsername.
            var loginInfo = HttpContext.Current.User;
            if (loginInfo.Identity.Name != null)
            {
                UserModel userInfo = GetUserInfoByUsername(loginInfo.Identity.Name);
                return userInfo;
            }
            else
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("UserClass/GetUserLoggedIn");
                Log.WebAPI.Error("User " + loginInfo.Identity.Name);
                return null;
            }
        }
        /// <summary>
        /// Sends an email to a customer after his password has been changed by administrator.
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="email"></param>
        /// <param name="email"></param>
        private void SendChangePasswordEmail(string lastName, string password, string userName, string email, Guid mandatorGuid)
        {
            // Mandator settings are read on a fresh context. The subject comes unchanged from
            // ChangePasswordEmailSubject, and the body fills the template with the plain password
            // while leaving link and code empty.
            _mandators = new MandatorClass(new MPPAEntities());
            MandatorModel mandator = _mandators.GetMandator(mandatorGuid);
            string subject = mandator.ChangePasswordEmailSubject;
            string body = ParseChangePasswordEmailBody(lastName, password, userName, email, mandator, "", "");
            // Web.config's system.net/mailSettings supplies the SSL, delivery method and
            // default-credential settings. Host and port always come from the mandator.
            Configuration rootWebConfig = System.Web.Configuration.WebConfigurationManager.OpenWebConfiguration(System.Web.HttpContext.Current.Request.ApplicationPath);
            MailSettingsSectionGroup mailSettings = (MailSettingsSectionGroup)rootWebConfig.GetSectionGroup("system.net/mailSettings");
            // MailAddress throws FormatException for a malformed sender or recipient, and that
            // error reaches the caller.
            MailAddress senderAddress = new MailAddress(mandator.SmtpSender, mandator.Name);
            MailAddress receiverAddress = new MailAddress(email, lastName);
            string senderPassword = mandator.SmtpPassword;
            SmtpClient smtpClient = new SmtpClient();

            // With neither SMTP username nor password on the mandator, the client uses the
            // configured default credentials. Otherwise it logs in with the SMTP username, or with
            // the sender address when only a password is set.
            if (string.IsNullOrEmpty(mandator.SmtpUsername) && string.IsNullOrEmpty(mandator.SmtpPassword))
            {
                smtpClient = new SmtpClient
                {
                    Host = mandator.SmtpHost,
                    Port = mandator.SmtpPort,
                    EnableSsl = mailSettings.Smtp.Network.EnableSsl,
                    DeliveryMethod = mailSettings.Smtp.DeliveryMethod,
                    UseDefaultCredentials = mailSettings.Smtp.Network.DefaultCredentials,
                    DeliveryFormat = mailSettings.Smtp.DeliveryFormat,
                };
            }
            else
            {
                smtpClient = new SmtpClient
                {
                    Host = mandator.SmtpHost,
                    Port = mandator.SmtpPort,
                    EnableSsl = mailSettings.Smtp.Network.EnableSsl,
                    DeliveryMethod = mailSettings.Smtp.DeliveryMethod,
                    UseDefaultCredentials = false,
                    Credentials = new System.Net.NetworkCredential(string.IsNullOrEmpty(mandator.SmtpUsername) ? senderAddress.Address : mandator.SmtpUsername, senderPassword)
                };
            }

            using (var message = new MailMessage(senderAddress, receiverAddress)
            {
                Subject = subject,
                Body = body
            })
            {
                // Sent synchronously as HTML. Any SMTP or address error propagates to the caller,
                // which decides whether it counts as a failure.
                message.IsBodyHtml = true;
                smtpClient.Send(message);
            }
        }
        /// <summary>
        /// Replace each placeholder from email body with the proper information
        /// </summary>
        /// <param name="lastName"></param>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        private string ParseChangePasswordEmailBody(string lastName, string password, string userName, string email, MandatorModel mandator, string link, string code)
        {
            //get the email body 
            string emailTemplate = mandator.ChangePasswordEmailBody;
            // Placeholders are replaced in this fixed order: %n% last name, %e% email, %u%
            // username, %p% password, %l% link, %d% code. A null value removes its placeholder, as
            // String.Replace does with a null replacement. A value that contains a later
            // placeholder, such as a last name containing %u%, gets that part replaced too.
            // Example: "Hi %n%, code %d%" with last name N and code 123456 gives "Hi N, code
            // 123456".
            string emailBody = emailTemplate
                .Replace("%n%", lastName)
                .Replace("%e%", email)
                .Replace("%u%", userName)
                .Replace("%p%", password)
                .Replace("%l%", link)
                .Replace("%d%", code);
            return emailBody;
        }
        /// <summary>
        /// Send an email to a mandator's contact when a new customer has registered
        /// </summary>
        /// <param name="mandator"></param>
        /// <returns></returns>
        private void SendRegistrationInProcessEmailForMandator(Mandator mandator)
        {
            // Subject and body are the same fixed texts from app settings for every mandator, and
            // no placeholders are filled.
            string parsedRegistrationInProcessEmailSubject = WebConfigurationManager.AppSettings["EmailSubjectRegistrationInProcess"];
            string parsedRegistrationInProcessEmailBody = WebConfigurationManager.AppSettings["EmailBodyRegistrationInProcess"];
            Configuration rootWebConfig = System.Web.Configuration.WebConfigurationManager.OpenWebConfiguration(System.Web.HttpContext.Current.Request.ApplicationPath);
            MailSettingsSectionGroup mailSettings = (MailSettingsSectionGroup)rootWebConfig.GetSectionGroup("system.net/mailSettings");
            string senderPassword = mandator.SmtpPassword;
            SmtpClient smtpClient = new SmtpClient();
            //break contact email into array
            string[] contactEmails = mandator.ContactEmail.Split(';');
            //loop the array
            for (int i = 0; i < contactEmails.Length; i++)
            {
                // One message goes to each entry of ContactEmail split on ';'. An empty entry, as
                // left by a trailing ';', makes MailAddress throw; that ends the loop, so the
                // later addresses get no mail.
                MailAddress senderAddress = new MailAddress(mandator.SmtpSender, mandator.Name);
                MailAddress receiverAddress = new MailAddress(contactEmails[i], mandator.Name);
                // Unlike SendChangePasswordEmail, this default-credentials branch also takes the
                // pickup directory from the configuration.
                if (string.IsNullOrEmpty(mandator.SmtpUsername) && string.IsNullOrEmpty(mandator.SmtpPassword))
                {
                    smtpClient = new SmtpClient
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
                    smtpClient = new SmtpClient
                    {
                        Host = mandator.SmtpHost,
                        Port = mandator.SmtpPort,
                        EnableSsl = mailSettings.Smtp.Network.EnableSsl,
                        DeliveryMethod = mailSettings.Smtp.DeliveryMethod,
                        UseDefaultCredentials = false,
                        Credentials = new System.Net.NetworkCredential(string.IsNullOrEmpty(mandator.SmtpUsername) ? senderAddress.Address : mandator.SmtpUsername, senderPassword)
                    };
                }

                using (var message = new MailMessage(senderAddress, receiverAddress)
                {
                    Subject = parsedRegistrationInProcessEmailSubject,
                    Body = parsedRegistrationInProcessEmailBody
                })
                {
                    message.IsBodyHtml = true;
                    smtpClient.Send(message);
                }
            }
        }
        /// <summary>
        /// Send an email to a user when a new customer has registered
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="email"></param>
        /// <param name="mandator"></param>
        /// <returns></returns>
        private void SendRegistrationInProcessEmail(string userName, string email, Mandator mandator)
        {
            // The subject template's %u% is filled with the user name, and the body gets %u% and
            // %e% through ParseRegistrationInProcessEmailBody.
            string parsedRegistrationInProcessEmailSubject = mandator.RegistrationInProcessEmailSubject.Replace("%u%", userName);
            string parsedRegistrationInProcessEmailBody = ParseRegistrationInProcessEmailBody(userName, email, mandator);
            Configuration rootWebConfig = System.Web.Configuration.WebConfigurationManager.OpenWebConfiguration(System.Web.HttpContext.Current.Request.ApplicationPath);
            MailSettingsSectionGroup mailSettings = (MailSettingsSectionGroup)rootWebConfig.GetSectionGroup("system.net/mailSettings");
            MailAddress senderAddress = new MailAddress(mandator.SmtpSender, mandator.Name);
            MailAddress receiverAddress = new MailAddress(email, userName);
            string senderPassword = mandator.SmtpPassword;
            SmtpClient smtpClient = new SmtpClient();

            if (string.IsNullOrEmpty(mandator.SmtpUsername) && string.IsNullOrEmpty(mandator.SmtpPassword))
            {
                smtpClient = new SmtpClient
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
                smtpClient = new SmtpClient
                {
                    Host = mandator.SmtpHost,
                    Port = mandator.SmtpPort,
                    EnableSsl = mailSettings.Smtp.Network.EnableSsl,
                    DeliveryMethod = mailSettings.Smtp.DeliveryMethod,
                    UseDefaultCredentials = false,
                    Credentials = new System.Net.NetworkCredential(string.IsNullOrEmpty(mandator.SmtpUsername) ? senderAddress.Address : mandator.SmtpUsername, senderPassword)
                };
            }

            using (var message = new MailMessage(senderAddress, receiverAddress)
            {
                Subject = parsedRegistrationInProcessEmailSubject,
                Body = parsedRegistrationInProcessEmailBody
            })
            {
                message.IsBodyHtml = true;
                smtpClient.Send(message);
            }
        }
        /// <summary>
        /// Replace each placeholder from email body with the proper information
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="email"></param>
        /// <returns></returns>
        private string ParseRegistrationInProcessEmailBody(string userName, string email, Mandator mandator)
        {
            // Only %u% and %e% are filled; any other placeholder in the template stays as written.
            string emailTemplate = mandator.RegistrationInProcessEmailBody;
            string emailBody = emailTemplate
                .Replace("%u%", userName)
                .Replace("%e%", email);
            return emailBody;
        }

        public ResponseObject SaveSession(SessionModel session)
        {
            // Website sessions always store IsPSP as null. App sessions keep the caller's IsPSP,
            // which GetUserInfoByUsername later reads from the first session that has a
            // DeviceIMEI.
            Session newSession = new Session
            {
                Guid = Guid.NewGuid(),
                ExpirationTime = session.ExpirationTime,
                DeviceIMEI = session.DeviceIMEI,
                CreationTime = session.CreationTime,
                UserGuid = session.UserGuid,
                Token = session.Token,
                ComesFromWebsite = session.ComesFromWebsite,
                HostName = session.HostName,
                IsPSP = session.ComesFromWebsite ? (bool?)null : session.IsPSP,
                AID = session.AID,
            };
            _unitOfWork.SessionRepository.Add(newSession);
            try
            {
                // Saving here also commits anything else pending in the unit of work. A failure
                // returns Save_FAILED with the full exception text.
                _unitOfWork.Save();
                ResponseObject response = new ResponseObject { Success = true, Message = "Save_SUCCESS", Exception = string.Empty };
                return response;
            }
            catch (Exception e)
            {
                ResponseObject response = new ResponseObject { Success = false, Message = "Save_FAILED", Exception = e.ToString() };
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("User/SaveSession");
                Log.WebAPI.Error("Save Session Failed");
                Log.WebAPI.Error("Message:" + e?.Message?.ToString());
                Log.WebAPI.Error("Inner Exception:" + e?.InnerException?.ToString());
                return response;
            }
        }
        /// <summary>
        /// Gets the user's mobile session
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public SessionModel GetUserMobileSession(string userId)
        {
            // Takes the first app session (ComesFromWebsite false) with no ordering, so which of
            // several sessions comes back depends on the database. Returns null when there is
            // none.
            Session userSession = _unitOfWork.SessionRepository.GetAll().Where(s => s.UserGuid == userId && s.ComesFromWebsite == false).FirstOrDefault();
            SessionModel session = new SessionModel();
            if (userSession != null)
            {
                session.Guid = userSession.Guid;
                session.ExpirationTime = userSession.ExpirationTime;
                session.CreationTime = userSession.CreationTime;
                session.DeviceIMEI = userSession.DeviceIMEI;
                session.Token = userSession.Token;
                session.ComesFromWebsite = userSession.ComesFromWebsite;
                session.HostName = userSession.HostName;
                session.AID = userSession.AID;
                session.IsPSP = userSession.IsPSP;
                return session;
            }
            return null;
        }

        public SessionModel GetUserWebSiteSession(string userId)
        {
            // Website counterpart of GetUserMobileSession. IsPSP is not copied, and SaveSession
            // stores it as null for website sessions anyway.
            Session userSession = _unitOfWork.SessionRepository.GetAll().Where(s => s.UserGuid == userId && s.ComesFromWebsite == true).FirstOrDefault();
            SessionModel session = new SessionModel();
            if (userSession != null)
            {
                session.Guid = userSession.Guid;
                session.ExpirationTime = userSession.ExpirationTime;
                session.CreationTime = userSession.CreationTime;
                session.DeviceIMEI = userSession.DeviceIMEI;
                session.Token = userSession.Token;
                session.ComesFromWebsite = userSession.ComesFromWebsite;
                session.HostName = userSession.HostName;
                session.AID = userSession.AID;
                return session;
            }
            return null;
        }

        public ResponseObject DeleteSession(Guid existingUserSessionGuid)
        {
            // Called once per session from the password methods. Each call runs its own Save, so
            // clearing N sessions means N commits, and each one also carries the caller's pending
            // changes.
            Session userSession = _unitOfWork.SessionRepository.GetAll().Where(s => s.Guid == existingUserSessionGuid).FirstOrDefault();
            try
            {
                _unitOfWork.SessionRepository.Delete(userSession);
                _unitOfWork.Save();
                ResponseObject response = new ResponseObject { Success = true, Message = "Delete_SUCCESS", Exception = string.Empty };
                return response;
            }
            catch (Exception e)
            {
                ResponseObject response = new ResponseObject { Success = false, Message = "Delete_FAILED", Exception = e.ToString() };
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("User/DeleteSession");
                Log.WebAPI.Error("Delete Session Failed");
                Log.WebAPI.Error("Message:" + e?.Message?.ToString());
                Log.WebAPI.Error("Inner Exception:" + e?.InnerException?.ToString());
                return response;
            }
        }

        public ResponseObject SendForgotPasswordEmail(EmailModel emailModel)
        {
            // A null model, an empty address and an unknown user all return NO_EMAIL, so the
            // response does not tell these cases apart.
            if (emailModel == null || string.IsNullOrEmpty(emailModel.Email))
            {
                ResponseObject response = new ResponseObject { Success = false, Message = "NO_EMAIL" };
                return response;
            }
            // The address is matched against UserName, not Email, so only accounts whose login
            // name is that address are found. SingleOrDefault throws if two accounts share it.
            AspNetUser user = _unitOfWork.UserRepository.GetAll().Where(x => x.UserName == emailModel.Email).Include(s => s.Sessions).SingleOrDefault();
            if (user == null)
            {
                ResponseObject response = new ResponseObject { Success = false, Message = "NO_EMAIL" };
                return response;
            }

            // The mandator is found by the user's id on a new context. Its change-password subject
            // and template are reused for this mail.
            _mandators = new MandatorClass(new MPPAEntities());
            MandatorModel mandator = _mandators.GetMandatorByUserId(user.Id);
            string subject = mandator.ChangePasswordEmailSubject;

            // An eight-character random password replaces the old hash, and every session is
            // dropped before mailing. The save comes first, so EMAIL_NOT_SENT still means the
            // password was changed.
            string newPassword = CreateRandomPassword(8);
            user.PasswordHash = HashPassword(newPassword);
            foreach (Session s in user.Sessions.ToList())
            {
                if (s != null)
                    DeleteSession(s.Guid);
            }
            _unitOfWork.Save();
            // The body fills %p% with the new password in plain form; link and code stay empty.
            string body = ParseChangePasswordEmailBody(user.LastName, newPassword, user.UserName, user.Email, mandator, "", "");
            Configuration rootWebConfig = System.Web.Configuration.WebConfigurationManager.OpenWebConfiguration(System.Web.HttpContext.Current.Request.ApplicationPath);
            MailSettingsSectionGroup mailSettings = (MailSettingsSectionGroup)rootWebConfig.GetSectionGroup("system.net/mailSettings");
            MailAddress senderAddress = new MailAddress(mandator.SmtpSender, mandator.Name);
            MailAddress receiverAddress = new MailAddress(user.Email, user.LastName);
            string senderPassword = mandator.SmtpPassword;
            SmtpClient smtpClient = new SmtpClient();

            if (string.IsNullOrEmpty(mandator.SmtpUsername) && string.IsNullOrEmpty(mandator.SmtpPassword))
            {
                smtpClient = new SmtpClient
                {
                    Host = mandator.SmtpHost,
                    Port = mandator.SmtpPort,
                    EnableSsl = mailSettings.Smtp.Network.EnableSsl,
                    DeliveryMethod = mailSettings.Smtp.DeliveryMethod,
                    UseDefaultCredentials = mailSettings.Smtp.Network.DefaultCredentials,
                    DeliveryFormat = mailSettings.Smtp.DeliveryFormat,
                };
            }
            else
            {
                smtpClient = new SmtpClient
                {
                    Host = mandator.SmtpHost,
                    Port = mandator.SmtpPort,
                    EnableSsl = mailSettings.Smtp.Network.EnableSsl,
                    DeliveryMethod = mailSettings.Smtp.DeliveryMethod,
                    UseDefaultCredentials = false,
                    Credentials = new System.Net.NetworkCredential(string.IsNullOrEmpty(mandator.SmtpUsername) ? senderAddress.Address : mandator.SmtpUsername, senderPassword)
                };
            }

            using (var message = new MailMessage(senderAddress, receiverAddress)
            {
                Subject = subject,
                Body = body
            })
            {
                // Only the send is inside this try. Errors while building addresses or the client
                // above propagate to the caller instead of returning EMAIL_NOT_SENT.
                try
                {
                    message.IsBodyHtml = true;
                    smtpClient.Send(message);
                    ResponseObject response = new ResponseObject { Success = true, Message = "EMAIL_SENT" };
                    return response;
                }
                catch (Exception e)
                {
                    ResponseObject response = new ResponseObject { Success = false, Message = "EMAIL_NOT_SENT" };
                    Log.WebAPI.Error("-----------------------------------------------");
                    Log.WebAPI.Error("User/SendForgotPasswordEmail");
                    Log.WebAPI.Error("There is an error in sending the email.");
                    Log.WebAPI.Error("Exception :" + e.ToString());
                    return response;
                }
            }
        }
        /// <summary>
        /// Sends an email with a code to be used to change the password
        /// </summary>
        /// <param name="usernameModel"></param>
        /// <returns></returns>
        public ResponseObject SendForgotPasswordEmailWithCode(UserNameModel usernameModel)
        {
            if (usernameModel == null || string.IsNullOrEmpty(usernameModel.UserName))
            {
                ResponseObject response = new ResponseObject { Success = false, Message = "NO_USERNAME" };
                return response;
            }
            AspNetUser user = _unitOfWork.UserRepository.GetAll().Where(x => x.UserName == usernameModel.UserName).Include(s => s.Sessions).SingleOrDefault();
            if (user == null)
            {
                ResponseObject response = new ResponseObject { Success = false, Message = "NO_USERNAME" };
                return response;
            }

            _mandators = new MandatorClass(new MPPAEntities());
            MandatorModel mandator = _mandators.GetMandatorByUserId(user.Id);
            string subject = mandator.ChangePasswordEmailSubject;
            // The six-digit code and its expiry are stored, and every session is dropped, before
            // any mail is built. A failed send therefore still leaves a valid code in place.
            string code = CreateRandomCode(6);
            // The expiry uses DateTime.Now, the server's local time, and CheckCode and
            // ChangeForgotPassword also compare against DateTime.Now, so all three use the same
            // clock.
            user.ForgotPasswordCode = code;
            //if its mobile, the expiration time is 30 minutes, otherwise it's 24 hours
            user.ForgotPasswordExpiration = usernameModel.IsMobile ? DateTime.Now.AddMinutes(30) : DateTime.Now.AddHours(24);
            foreach (Session s in user.Sessions.ToList())
            {
                if (s != null)
                    DeleteSession(s.Guid);
            }
            _unitOfWork.Save();

            Configuration rootWebConfig = System.Web.Configuration.WebConfigurationManager.OpenWebConfiguration(System.Web.HttpContext.Current.Request.ApplicationPath);
            MailSettingsSectionGroup mailSettings = (MailSettingsSectionGroup)rootWebConfig.GetSectionGroup("system.net/mailSettings");
            MailAddress senderAddress = new MailAddress(mandator.SmtpSender, mandator.Name);
            MailAddress receiverAddress = new MailAddress(user.Email, user.LastName);
            string senderPassword = mandator.SmtpPassword;
            SmtpClient smtpClient = new SmtpClient();

            if (string.IsNullOrEmpty(mandator.SmtpUsername) && string.IsNullOrEmpty(mandator.SmtpPassword))
            {
                smtpClient = new SmtpClient
                {
                    Host = mandator.SmtpHost,
                    Port = mandator.SmtpPort,
                    EnableSsl = mailSettings.Smtp.Network.EnableSsl,
                    DeliveryMethod = mailSettings.Smtp.DeliveryMethod,
                    UseDefaultCredentials = mailSettings.Smtp.Network.DefaultCredentials,
                    DeliveryFormat = mailSettings.Smtp.DeliveryFormat,
                };
            }
            else
            {
                smtpClient = new SmtpClient
                {
                    Host = mandator.SmtpHost,
                    Port = mandator.SmtpPort,
                    EnableSsl = mailSettings.Smtp.Network.EnableSsl,
                    DeliveryMethod = mailSettings.Smtp.DeliveryMethod,
                    UseDefaultCredentials = false,
                    Credentials = new System.Net.NetworkCredential(string.IsNullOrEmpty(mandator.SmtpUsername) ? senderAddress.Address : mandator.SmtpUsername, senderPassword)
                };
            }

            //user can receive a link in the email for the reset password
            string link = string.Empty;
            string body = string.Empty;
            // A mobile request puts the bare code in the body when the template has %d%. Otherwise
            // the code becomes the text of a link to the ResetPasswordLink setting, carrying code,
            // username and mandator name. A web request gets a link to ResetPasswordWebLink with
            // code and username, and the link shows the URL itself.
            if (usernameModel.IsMobile)
            {
                if (mandator.ChangePasswordEmailBody.Contains("%d%"))
                {
                    body = ParseChangePasswordEmailBody(user.LastName, "", user.UserName, user.Email, mandator, "", code);
                }
                else
                {
                    link = $"{WebConfigurationManager.AppSettings["ResetPasswordLink"]}?code={code}&username={user.UserName}&mandator={mandator.Name}";
                    link = $"<a href=\"{link}\">{code}</a>";
                    body = ParseChangePasswordEmailBody(user.LastName, "", user.UserName, user.Email, mandator, link, "");
                }
            }
            else
            {
                link = $"{WebConfigurationManager.AppSettings["ResetPasswordWebLink"]}?code={code}&username={user.UserName}";
                link = $"<a href=\"{link}\">{link}</a>";
                body = ParseChangePasswordEmailBody(user.LastName, "", user.UserName, user.Email, mandator, link, "");
            }
            // Same send pattern as SendForgotPasswordEmail: only the send is guarded, and a
            // failure still leaves the stored code.
            using (var message = new MailMessage(senderAddress, receiverAddress)
            {
                Subject = subject,
                Body = body
            })
            {
                try
                {
                    message.IsBodyHtml = true;
                    smtpClient.Send(message);
                    ResponseObject response = new ResponseObject { Success = true, Message = "EMAIL_SENT" };
                    return response;
                }
                catch (Exception e)
                {
                    ResponseObject response = new ResponseObject { Success = false, Message = "EMAIL_NOT_SENT" };
                    Log.WebAPI.Error("-----------------------------------------------");
                    Log.WebAPI.Error("User/SendForgotPasswordEmailWithCode");
                    Log.WebAPI.Error("There is an error in sending the email.");
                    Log.WebAPI.Error("Exception :" + e.ToString());
                    return response;
                }
            }
        }
        /// <summary>
        /// Checks if the code is the right one when a user wants to change the password
        /// </summary>
        /// <param name="codeModel"></param>
        /// <returns></returns>
        public ResponseObject CheckCode(CodeModel codeModel)
        {
            // Checks run in this order: username present, user found, code present on both sides
            // and equal (ordinal, case-sensitive), then not expired. A bad or expired code both
            // give INVALID_CODE.
            if (codeModel == null || string.IsNullOrEmpty(codeModel.UserName))
            {
                ResponseObject response = new ResponseObject { Success = false, Message = "NO_USERNAME" };
                return response;
            }
            AspNetUser user = _unitOfWork.UserRepository.GetAll().Where(x => x.UserName == codeModel.UserName).Include(s => s.Sessions).SingleOrDefault();
            if (user == null)
            {
                ResponseObject response = new ResponseObject { Success = false, Message = "NO_USERNAME" };
                return response;
            }
            if (
                string.IsNullOrEmpty(codeModel.Code) || string.IsNullOrEmpty(user.ForgotPasswordCode)
                    || !codeModel.Code.Equals(user.ForgotPasswordCode)
               )
            {
                ResponseObject response = new ResponseObject { Success = false, Message = "INVALID_CODE" };
                return response;
            }
            // A missing expiry becomes DateTime.MinValue, so the code always counts as expired.
            // The code also expires at the exact stored moment, not only after it.
            DateTime expirationDate = user.ForgotPasswordExpiration ?? new DateTime();
            //if the code has expired, remove the code and the expiration time
            if (DateTime.Compare(DateTime.Now, expirationDate) >= 0)
            {
                // An expired code is cleared and saved, so any later attempt fails at the code
                // comparison.
                ResponseObject response = new ResponseObject { Success = false, Message = "INVALID_CODE" };
                user.ForgotPasswordCode = null;
                user.ForgotPasswordExpiration = null;
                _unitOfWork.Save();
                return response;
            }
            // A valid code is left in place; ChangeForgotPassword clears it.
            try
            {
                ResponseObject response = new ResponseObject { Success = true, Message = "VALID_CODE" };
                return response;
            }
            catch (Exception e)
            {
                ResponseObject response = new ResponseObject { Success = false, Message = "CODE_NOT_VALIDATED" };
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("User/CheckCode");
                Log.WebAPI.Error("There is an error in validating the code for forgotten password.");
                Log.WebAPI.Error("Exception :" + e.ToString());
                return response;
            }
        }
        /// <summary>
        /// Changes the password, removes the code and the expiration date 
        /// </summary>
        /// <param name="userModel"></param>
        /// <returns></returns>
        public ResponseObject ChangeForgotPassword(UserPasswordModel userModel)
        {
            if (userModel == null || string.IsNullOrEmpty(userModel.UserName))
            {
                ResponseObject response = new ResponseObject { Success = false, Message = "NO_USERNAME" };
                return response;
            }
            AspNetUser user = _unitOfWork.UserRepository.GetAll().Where(x => x.UserName == userModel.UserName).Include(s => s.Sessions).SingleOrDefault();
            if (user == null)
            {
                ResponseObject response = new ResponseObject { Success = false, Message = "NO_USERNAME" };
                return response;
            }
            // A missing or past expiry clears the code and fails. This method therefore succeeds
            // only while an unexpired code from SendForgotPasswordEmailWithCode is stored.
            DateTime expirationDate = user.ForgotPasswordExpiration ?? new DateTime();
            //if the code has expired, remove the code and the expiration time
            if (DateTime.Compare(DateTime.Now, expirationDate) >= 0)
            {
                ResponseObject response = new ResponseObject { Success = false, Message = "INVALID_CODE" };
                user.ForgotPasswordCode = null;
                user.ForgotPasswordExpiration = null;
                _unitOfWork.Save();
                return response;
            }
            // Both fields must be non-empty and equal before the new hash is written.
            if (
                string.IsNullOrEmpty(userModel.Password) || string.IsNullOrEmpty(userModel.ConfirmPassword)
                    ||
                !userModel.Password.Equals(userModel.ConfirmPassword)
               )
            {
                ResponseObject response = new ResponseObject { Success = false, Message = "WRONG_CONFIRM_PASSWORD", Exception = "" };
                return response;
            }
            try
            {
                // A successful change clears code and expiry, so the same code cannot be used
                // twice. It also records LastLogin in UTC, and sessions are not touched.
                user.PasswordHash = HashPassword(userModel.Password);
                user.ForgotPasswordCode = null;
                user.ForgotPasswordExpiration = null;
                user.LastLogin = DateTime.UtcNow;
                _unitOfWork.Save();
                ResponseObject response = new ResponseObject { Success = true, Message = "PASSWORD_CHANGED" };
                return response;
            }
            catch (Exception e)
            {
                ResponseObject response = new ResponseObject { Success = false, Message = "PASSWORD_NOT_CHANGED" };
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("User/ChangeForgotPassword");
                Log.WebAPI.Error("There is an error in changing the password.");
                Log.WebAPI.Error("Exception :" + e.ToString());
                return response;
            }
        }
        /// <summary>
        /// Create a random password
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        private string CreateRandomPassword(int length)
        {
            // Builds the password in a fixed order: one special character first, one digit second,
            // then length - 2 characters from the 69-character set. Length 8 gives 1 + 1 + 6
            // characters. A length below 2 still returns the two leading characters.
            string s = "";
            // make sure to add a special char and a digit
            string specialChars = "!@#$%%^&";
            int randomNumber = GetSecureRandomNumber(specialChars.Length);
            s += specialChars[randomNumber];
            string digits = "0123456789";
            randomNumber = GetSecureRandomNumber(digits.Length);
            s += digits[randomNumber];
            //add the rest of the characters randomly
            string validChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789!@#$%^&";
            for (var i = 0; i < length - 2; i++)
            {
                randomNumber = GetSecureRandomNumber(validChars.Length);
                s += validChars[randomNumber];
            }
            return s;
        }

        /// <summary>
        /// Each position gets one of the ten digits, so length 6 gives a six-digit string. Leading
        /// zeros are kept because the code is built as text: 0, 4, 7, 0, 1, 9 gives "047019".
        /// </summary>
        private string CreateRandomCode(int length)
        {
            string code = "";
            int randomNumber = 0;
            string validChars = "0123456789";
            for (var i = 0; i < length; i++)
            {
                randomNumber = GetSecureRandomNumber(validChars.Length);
                code += validChars[randomNumber];
            }
            return code;
        }

        /// <summary>
        /// Returns a cryptographically secure random number between 0 and maxValue (exclusive)
        /// </summary>
        /// <param name="maxValue"></param>
        /// <returns></returns>
        private static int GetSecureRandomNumber(int maxValue)
        {
            // Rejection sampling: any value at or above the largest multiple of maxValue that fits
            // in 32 bits is drawn again, so every result is equally likely. For maxValue 10,
            // uint.MaxValue % 10 is 5, the limit is 4294967290, and the top six values are
            // redrawn. maxValue must be positive, since 0 throws DivideByZeroException.
            using (var rng = RandomNumberGenerator.Create())
            {
                byte[] bytes = new byte[4];
                uint limit = uint.MaxValue - (uint.MaxValue % (uint)maxValue);
                uint value;
                do
                {
                    rng.GetBytes(bytes);
                    value = BitConverter.ToUInt32(bytes, 0);
                } while (value >= limit);
                return (int)(value % (uint)maxValue);
            }
        }

        /// <summary>
        /// Sends an email with a link to activate a user
        /// </summary>
        /// <param name="Id"></param>
        public void SendActivateUserEmail(string Id, string userName, string email, Mandator mandator)
        {
            // The body is only the activation URL: the ActivateUserNoMandator setting plus
            // ?userGuid= and the user's id. The subject reuses the mandator's in-process subject
            // with %u% filled.
            string emailLink = WebConfigurationManager.AppSettings["ActivateUserNoMandator"] + "?userGuid=" + Id;
            string parsedRegistrationInProcessEmailSubject = mandator.RegistrationInProcessEmailSubject.Replace("%u%", userName);
            string parsedRegistrationInProcessEmailBody = emailLink;
            Configuration rootWebConfig = System.Web.Configuration.WebConfigurationManager.OpenWebConfiguration(System.Web.HttpContext.Current.Request.ApplicationPath);
            MailSettingsSectionGroup mailSettings = (MailSettingsSectionGroup)rootWebConfig.GetSectionGroup("system.net/mailSettings");
            MailAddress senderAddress = new MailAddress(mandator.SmtpSender, mandator.Name);
            MailAddress receiverAddress = new MailAddress(email, userName);
            string senderPassword = mandator.SmtpPassword;
            SmtpClient smtpClient = new SmtpClient();

            if (string.IsNullOrEmpty(mandator.SmtpUsername) && string.IsNullOrEmpty(mandator.SmtpPassword))
            {
                smtpClient = new SmtpClient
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
                smtpClient = new SmtpClient
                {
                    Host = mandator.SmtpHost,
                    Port = mandator.SmtpPort,
                    EnableSsl = mailSettings.Smtp.Network.EnableSsl,
                    DeliveryMethod = mailSettings.Smtp.DeliveryMethod,
                    UseDefaultCredentials = false,
                    Credentials = new System.Net.NetworkCredential(string.IsNullOrEmpty(mandator.SmtpUsername) ? senderAddress.Address : mandator.SmtpUsername, senderPassword)
                };
            }

            using (var message = new MailMessage(senderAddress, receiverAddress)
            {
                Subject = parsedRegistrationInProcessEmailSubject,
                Body = parsedRegistrationInProcessEmailBody
            })
            {
                message.IsBodyHtml = true;
                smtpClient.Send(message);
            }
        }
        /// <summary>
        /// Registers a new customer in the database. His activation is made by email. Returns messages depending on how the actions performed.
        /// </summary>
        /// <param name="customer"></param>
        /// <returns></returns>
        public ResponseObject RegisterCustomerNoMandator(RegisterCustomerNoMandator customer)
        {
            // The mandator comes from the MandatorGuid app setting; Guid.Parse throws if that
            // setting is missing or malformed. It is used only for mail settings, and the user's
            // own MandatorGuid is not assigned here.
            Guid mandatorGuid = Guid.Parse(WebConfigurationManager.AppSettings["MandatorGuid"]);
            Mandator mandator = _unitOfWork.MandatorRepository.Find(mandatorGuid);
            var user = new AspNetUser();
            user.Id = Guid.NewGuid().ToString();
            user.UserName = customer.Email;
            user.Email = customer.Email;
            user.IsActive = false;
            user.SecurityStamp = Guid.Empty.ToString();
            // A taken email returns before the password check, and neither failure adds anything
            // to the unit of work.
            bool userExists = UserExists(customer.Email);
            if (userExists)
            {
                ResponseObject response = new ResponseObject { Success = false, Message = "EMAIL_IN_USE", Exception = "" };
                return response;
            }
            if (!customer.Password.Equals(customer.ConfirmPassword))
            {
                ResponseObject response = new ResponseObject { Success = false, Message = "WRONG_CONFIRM_PASSWORD", Exception = "" };
                return response;
            }
            // The new account is inactive and pending but already has mobile access.
            // ActivateUserNoMandator later sets IsActive from the mailed link.
            user.PasswordHash = HashPassword(customer.Password);
            user.HasMobileAccess = true;
            user.PendingRegistration = true;
            user.RegistrationTime = DateTime.UtcNow;
            user.NumberOfCards = 0;
            user.FirstName = customer.FirstName;
            user.LastName = customer.LastName;
            _unitOfWork.UserRepository.Add(user);
            try
            {
                _unitOfWork.Save();
                ResponseObject response = new ResponseObject { Success = true, Message = "REGISTRATION_SUCCESS", Exception = string.Empty };
                try
                {
                    // A missing mandator only makes the mail fail, which is logged; the result is
                    // still REGISTRATION_SUCCESS.
                    SendActivateUserEmail(user.Id, customer.Email, customer.Email, mandator);
                }
                catch (Exception e)
                {
                    Log.WebAPI.Error("-----------------------------------------------");
                    Log.WebAPI.Error("User/RegisterCustomerByEmail");
                    Log.WebAPI.Error("There is an error in sending the email.");
                    Log.WebAPI.Error("Exception :" + e.ToString());
                }
                return response;
            }
            catch (Exception e)
            {
                ResponseObject response = new ResponseObject { Success = false, Message = "REGISTRATION_FAILED", Exception = e.ToString() };
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("User/RegisterCustomerByEmail");
                Log.WebAPI.Error("REGISTRATION_FAILED");
                Log.WebAPI.Error("Message:" + e.Message);
                Log.WebAPI.Error("Inner Exception:" + e.InnerException?.ToString());
                return response;
            }

        }
        /// <summary>
        /// Activates a user
        /// </summary>
        /// <param name="userGuid"></param>
        /// <returns></returns>
        public ResponseObject ActivateUserNoMandator(string userGuid)
        {
            // userGuid must parse as a Guid. Only IsActive changes, so PendingRegistration stays
            // true after activation. An already active user gets EMAIL_IS_ACTIVE.
            AspNetUser user = _unitOfWork.UserRepository.Find(Guid.Parse(userGuid));
            if (user.IsActive)
            {
                ResponseObject response = new ResponseObject { Success = false, Message = "EMAIL_IS_ACTIVE", Exception = "" };
                return response;
            }
            user.IsActive = true;
            try
            {
                _unitOfWork.Save();
                ResponseObject response = new ResponseObject { Success = true, Message = "SUCCESS", Exception = "" };
                return response;
            }
            catch (Exception e)
            {
                // Save errors return FAILED with the exception text and are not logged.
                ResponseObject response = new ResponseObject { Success = false, Message = "FAILED", Exception = e.ToString() };
                return response;
            }
        }
        /// <summary>
        /// Gets a list of users based on the number of filtered users
        /// </summary>
        /// <param name="filteredUsers"></param>
        /// <returns></returns>
        public List<ActiveUserModel> GetUsers(IQueryable<AspNetUser> filteredUsers)
        {
            var _usersList = new List<ActiveUserModel> { };
            if (filteredUsers.Count() > 0 || filteredUsers != null)
            {
                //get all pricies for every user
                foreach (AspNetUser user in filteredUsers)
                {
                    // Each user is mapped with first-role data. Its unique prices are counted with
                    // one count query per user.
                    var roles = user.AspNetRoles;
                    var usrModel = new ActiveUserModel();
                    usrModel.Id = user.Id;
                    usrModel.Email = user.Email;
                    usrModel.FirstName = user.FirstName;
                    usrModel.LastName = user.LastName;
                    usrModel.MandatorGuid = user.MandatorGuid;
                    var mandator = _unitOfWork.MandatorRepository.Find(usrModel.MandatorGuid);
                    usrModel.PhoneNumber = user.PhoneNumber;
                    usrModel.UserName = user.UserName;
                    usrModel.IsActive = user.IsActive;
                    usrModel.RoleName = roles.Count > 0 ? roles.FirstOrDefault().Name : "No Role";
                    usrModel.IsGlobalAdmin = roles.Count > 0 ? roles.FirstOrDefault().IsGlobalAdmin : false;
                    usrModel.IsPSP = user.IsPSP;
                    usrModel.CardNumber = user.CardNumber;
                    usrModel.HasMobileAccess = user.HasMobileAccess;
                    usrModel.CountPrices = 0;
                    // CountPrices counts every UniquePrice row of the user, whatever its validity
                    // period.
                    var vwValidityDatePrice = _unitOfWork.UniquePriceRepository.GetAll().Where(p => p.UserId == usrModel.Id);
                    if (vwValidityDatePrice != null)
                    {
                        usrModel.CountPrices = vwValidityDatePrice.Count();
                    }
                    _usersList.Add(usrModel);
                }
                return _usersList;
            }
            return null;
        }

        public IQueryable<CustomerModel> GetCustomerNameByMandator(Guid MandatorGuid)
        {
            List<CustomerModel> customers = new List<CustomerModel>();
            // The first function whose name contains PSP decides whether the mandator counts as a
            // PSP mandator; a missing function leaves functionId at 0.
            Function function = _unitOfWork.FunctionRepository.GetAll().Where(f => f.FunctionName.Contains("PSP")).FirstOrDefault();
            int functionId = 0;
            if (function != null)
            {
                functionId = function.Id;
            }
            bool isPspMandator = false;
            MandatorFunction mandatorFunction = _unitOfWork.MandatorFunctionRepository.GetAll().Where(mandFunc => mandFunc.MandatorGuid == MandatorGuid && mandFunc.FunctionId == functionId).FirstOrDefault();
            if (mandatorFunction != null)
            {
                isPspMandator = true;
            }
            List<AspNetUser> users = new List<AspNetUser>();
            //add guest users
            if (isPspMandator)
            {
                // For such mandators, the first user whose MandatorGuid is Guid.Empty and whose
                // email is null or empty is listed once as Guest User.
                AspNetUser guestUser = _unitOfWork.UserRepository.GetAll().Where(u => u.MandatorGuid == Guid.Empty && string.IsNullOrEmpty(u.Email)).FirstOrDefault();
                if (guestUser != null)
                {
                    var model = new CustomerModel
                    {
                        UserId = guestUser.Id,
                        Customer = "Guest User"
                    };
                    customers.Add(model);
                }
            }
            //get all users asigned to a specific mandator
            users = _unitOfWork.UserRepository.GetAll().Where(u => u.MandatorGuid == MandatorGuid && u.FirstName != null && u.LastName != null).ToList();
            foreach (AspNetUser user in users)
            {
                string name = user.FirstName + " " + user.LastName;
                customers.Add(new CustomerModel { UserId = user.Id, Customer = name });
            }
            // Sorting by the display text places the Guest User entry alphabetically among the
            // others, not first. The sorted list is then wrapped as an in-memory IQueryable.
            IQueryable<CustomerModel> customersModel = customers.OrderBy(c => c.Customer).AsQueryable();
            return customersModel;
        }

        public List<CardModel> GetUserCards(string UserGuid)
        {
            List<CardModel> cards = new List<CardModel>();
            // Each link's card is loaded separately. MandatorName is filled only when the card's
            // Mandator navigation is set, and IsDefault comes from the link row, not the card.
            AspNetUser user = _unitOfWork.UserRepository.GetAll().Where(u => u.Id == UserGuid).FirstOrDefault();
            ICollection<AspNetUsers_Cards> userCards = user.AspNetUsers_Cards;
            if (userCards.Count() > 0)
            {
                foreach (AspNetUsers_Cards userCard in userCards)
                {
                    Card card = _unitOfWork.CardRepository.GetAll().Where(c => c.Guid == userCard.CardGuid).FirstOrDefault();
                    var cardModel = new CardModel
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
                        UserId = user.Id,
                        FirstName = user.FirstName,
                        LastName = user.LastName,
                        UserName = user.UserName,
                        IsDefault = userCard.IsDefault
                    };
                    if (card.Mandator != null)
                    {
                        cardModel.MandatorName = card.Mandator.Name;
                    }
                    cards.Add(cardModel);
                }
            }
            return cards;
        }
        /// <summary>
        /// Activates a list of users for mobile app
        /// </summary>
        /// <param name="ManageUserModels"></param>
        /// <returns></returns>
        public ResponseObject ManageMobileAccess(List<ManageUserModel> ManageUserModels)
        {
            var responseObject = new ResponseObject();
            // A null list returns the new ResponseObject untouched, without a Save. Ids that match
            // no user are skipped silently.
            if (ManageUserModels != null)
            {
                foreach (ManageUserModel userModel in ManageUserModels)
                {
                    var user = _unitOfWork.UserRepository.GetAll().Where(u => u.Id == userModel.ModelId).FirstOrDefault();
                    if (user != null)
                    {
                        user.HasMobileAccess = userModel.HasMobileAccess;
                    }
                }
                try
                {
                    // One Save covers the whole list, so either every access flag is stored or
                    // none is.
                    _unitOfWork.Save();
                    responseObject.Success = true;
                    responseObject.Message = "users.SuccessManageUsers";
                }
                catch (Exception e)
                {
                    responseObject.Success = false;
                    responseObject.Message = "users.FailedManageUsers";
                    responseObject.Exception = e.Message;
                    Log.WebAPI.Error("-----------------------------------------------");
                    Log.WebAPI.Error("Users/Manage Users");
                    Log.WebAPI.Error("An error occured at updating the mobile access property for the selected users.");
                    Log.WebAPI.Error("Message:" + e.Message);
                    Log.WebAPI.Error("Inner Exception:" + e.InnerException?.ToString());
                }
            }
            return responseObject;
        }
        /// <summary>
        /// Assigns cards to users
        /// </summary>
        /// <param name="assignCardModel"></param>
        /// <returns></returns>
        public ResponseObject AssignCardsToUser(AssignCardModel assignCardModel)
        {
            var responseObject = new ResponseObject();
            var user = _unitOfWork.UserRepository.GetAll().Where(u => u.Id == assignCardModel.UserGuid).FirstOrDefault();
            // One link is added per selected Guid, with no check for an existing link. A card
            // already linked, or listed twice, gets another link row and raises NumberOfCards
            // again.
            foreach (var cardGuid in assignCardModel.SelectedCards)
            {
                Card card = _unitOfWork.CardRepository.GetAll().Where(c => c.Guid == cardGuid).FirstOrDefault();
                AspNetUsers_Cards newUserCard = new AspNetUsers_Cards();
                newUserCard.Guid = Guid.NewGuid();
                newUserCard.UserId = user.Id;
                newUserCard.CardGuid = card.Guid;
                user.AspNetUsers_Cards.Add(newUserCard);
                user.NumberOfCards = user.NumberOfCards + 1;
            }
            try
            {
                // The error branch sets only Success and Message; the exception itself goes to the
                // log.
                _unitOfWork.Save();
                responseObject.Success = true;
                responseObject.Message = "users.SuccessAssignCardsToUser";
            }
            catch (Exception e)
            {
                responseObject.Success = false;
                responseObject.Message = "users.FailedAssignCardsToUser";
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Users/AssignCardsToUser");
                Log.WebAPI.Error("An error occured when assigning cards to the user");
                Log.WebAPI.Error("Message:" + e.Message);
                Log.WebAPI.Error("Inner Exception:" + e.InnerException?.ToString());
            }
            return responseObject;
        }

        public bool GetUserMandatorStatus(string username)
        {
            // Returns the IsActive flag of the user's mandator. The user is found by plain
            // UserName equality, and both the user and its mandator are expected to exist.
            AspNetUser user = _unitOfWork.UserRepository.GetAll().Where(u => u.UserName == username).FirstOrDefault();
            Mandator mandator = _unitOfWork.MandatorRepository.GetAll().Where(m => m.Guid == user.MandatorGuid).FirstOrDefault();
            return mandator.IsActive;
        }
    }
}
