/*
 * Manages notifications for each mandator, either push notifications or news, and tells a user at
 * login whether news is waiting. Start and end dates are written in UTC and turned into server
 * local time when read back. A notification counts as active from its start up to, but not
 * including, its end, measured against the current UTC time. The class creates its own context and
 * unit of work, and AddNotification hands that same context to UserClass to find the logged-in
 * author. The write methods report the outcome through a ResponseObject whose message is a key
 * such as messages.SuccessAddNotification rather than display text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.selvenex.services.mppa.datamodel;
using com.selvenex.services.mppa.datamodel.UnitOfWork;
using com.selvenex.services.mppa.logger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using com.selvenex.services.mppa.datamodel.UnitOfWork;
using com.selvenex.services.mppa.logger;

namespace com.selvenex.services.mppa.businessLayer.Models.BusinessLogic
{
        public class NotificationClass
        {
            UnitOfWork _unitOfWork;
            /// <summary>
            /// Kept beside the unit of work so that AddNotification can give UserClass the same
            /// context the saves go through.
            /// </summary>
            MPPAEntities _context;

            public NotificationClass()
            {
                _context = new MPPAEntities();
                _unitOfWork = new UnitOfWork(_context);
            }

            public IQueryable<Notification> GetMandatorNotifications(string MandatorGuid)
            {
                try
                {
                    // Filters by mandator only. The query is built here but runs when the caller
                    // enumerates it, so the catch covers only building it; on failure an empty
                    // query is returned.
                    var NotificationQuery = _unitOfWork.NotificationRepository.GetAll()
                        .Where(x => x.MandatorGuid == MandatorGuid).AsQueryable();

                 
                    return NotificationQuery;
                }
                catch (Exception ex)
                {
                    Log.WebAPI.Error("Error getting mandator notificatoins. " + ex.Message);
                    return new List<Notification>().AsQueryable();
                }
         
            }

            public ResponseObject AddNotification(NotificationModel notificationModel)
            {
                ResponseObject response = new ResponseObject();
                try
                {

                    // Finds the current user through the shared context; that user's Id and
                    // UserName become the notification's author fields further down.
                    UserClass userClass = new UserClass(_context);
                    UserModel Usermodel = userClass.GetUserLoggedIn();
                    var newNotification = new Notification()
                    {
                        Guid = Guid.NewGuid(),
                        MandatorGuid = notificationModel.MandatorGuid,
                        MessageType = notificationModel.MessageType,
                        HeaderText = notificationModel.HeaderText,
                        MessageText = notificationModel.MessageText,


                    };
                    // The type string decides the dates. A push notification gets start and end
                    // both set to the creation time, news takes the requested range in UTC, and
                    // any other type leaves both dates unset. A null MessageType throws here and
                    // ends in the error response.
                    if (newNotification.MessageType.Equals(NotificationEnum.PushNotification.ToString()))
                    {
                        newNotification.StartDate = DateTime.UtcNow;
                        newNotification.EndDate = DateTime.UtcNow;

                    }
                    else if (newNotification.MessageType.Equals(NotificationEnum.News.ToString()))
                    {
                        // ConvertTime to UTC goes by the value's Kind: a Local or Unspecified time
                        // is shifted from the server's zone, so 10:00 on a UTC+2 server is stored
                        // as 08:00, while a UTC value is kept as it is.
                        DateTime startDateConverted = TimeZoneInfo.ConvertTime(notificationModel.StartDate, TimeZoneInfo.Utc);
                        DateTime endDateConverted = TimeZoneInfo.ConvertTime(notificationModel.EndDate, TimeZoneInfo.Utc);

                        newNotification.StartDate = startDateConverted;
                        newNotification.EndDate = endDateConverted;
                    }

                    // The author comes from the logged-in user, not from the request model.
                    newNotification.UserGuid = Usermodel.Id;
                    newNotification.UserName = Usermodel.UserName;




                    // Nothing is written until Save; a failure in either call is caught below and
                    // turned into the error message key.
                    _unitOfWork.NotificationRepository.Add(newNotification);
                    _unitOfWork.Save();

                    response.Success = true;
                    response.Message = "messages.SuccessAddNotification";

                }
                catch (Exception ex)
                {
                    Log.WebAPI.Error("Error adding a new notification. " + ex.Message);
                    response.Success = false;
                    response.Message = "messages.ErrorAddNotification";

                }

                return response;
            }

            /// <summary>
            /// Maps a list of Notification to a list of NotificationViewModel
            /// </summary>
            /// <param name="filteredNotification"></param>
            /// <returns></returns>
            public IQueryable<NotificationViewModel> MapToNotificationModel(IQueryable<Notification> filteredNotification)
            {
                var NotificationListModel = new List<NotificationViewModel>();

                // Enumerating the argument runs its query. The results are copied into an
                // in-memory list, so any further LINQ on the returned IQueryable runs in memory,
                // not in the database.
                foreach (var notification in filteredNotification)
                {
                var notificationModel = new NotificationViewModel();
                    notificationModel.Guid = notification.Guid;
                    notificationModel.MessageType = notification.MessageType;
                    notificationModel.MessageText = notification.MessageText;
                    // Only push notifications and news get dates here; for other types StartDate
                    // and EndDate keep their defaults. Both branches read .Value, so stored
                    // notifications of these types are expected to have both dates.
                    if (notificationModel.MessageType.Equals(NotificationEnum.PushNotification.ToString()))
                    {
                    notificationModel.StartDate = notification.StartDate.Value.ToLocalTime();
                    notificationModel.EndDate = notification.EndDate.Value.ToLocalTime();



                }
                    else if (notificationModel.MessageType.Equals(NotificationEnum.News.ToString()))
                    {
                    notificationModel.StartDate = notification.StartDate.Value.ToLocalTime();
                    notificationModel.EndDate = notification.EndDate.Value.ToLocalTime();

                    // IsActive is set only for news, against the stored UTC values before
                    // conversion. For example, start 08:00 and end 12:00 UTC give true at 11:59
                    // and false at 12:00, because the end is excluded. Push notifications keep
                    // IsActive's default.
                    if (DateTime.UtcNow >= notification.StartDate && DateTime.UtcNow < notification.EndDate)
                        {
                            notificationModel.IsActive = true;
                        }
                        else
                        {
                            notificationModel.IsActive = false;
                        }

                    }
                   
                    notificationModel.MandatorGuid = notification.MandatorGuid;
                    notificationModel.HeaderText = notification.HeaderText;
                    notificationModel.UserGuid = notification.UserGuid;
                    // An empty or null author name is shown as a dash.
                    notificationModel.UserName = !string.IsNullOrEmpty(notification.UserName) ? notification.UserName : "-";


                    NotificationListModel.Add(notificationModel);
                }

                return NotificationListModel.AsQueryable();
            }

            public NotificationViewModel GetNotification(Guid NotificationGuid)
            {
            // Looks the notification up by key; an unknown Guid makes the method return null.
            var notification = _unitOfWork.NotificationRepository.Find(NotificationGuid);
                if (notification == null)
                {
                    return null;
                }
                var active = false;

                // Unlike MapToNotificationModel, activity is checked for every type. A push
                // notification that was never edited has start and end both equal to its creation
                // time, so it fails the end-exclusive test and reads as inactive.
                if (DateTime.UtcNow >= notification.StartDate && DateTime.UtcNow < notification.EndDate)
                {
                    active = true;
                }

                // Dates are handed out in server local time, and UserName is passed through
                // unchanged, without the dash used in the list mapping.
                var notificationModel = new NotificationViewModel
                {
                    Guid = notification.Guid,
                    UserGuid = notification.UserGuid,
                    MessageType = notification.MessageType,
                    MessageText = notification.MessageText,
                    StartDate = notification.StartDate.Value.ToLocalTime(),
                    EndDate = notification.EndDate.Value.ToLocalTime(),
                    MandatorGuid = notification.MandatorGuid,
                    HeaderText = notification.HeaderText,
                    UserName = notification.UserName,
                    IsActive = active
                   
                };
                return notificationModel;
            }

            //edit either news or push notification
            public ResponseObject EditNotification(Guid notificationGuid, NotificationModel notificationModel)
            {
                ResponseObject response = new ResponseObject();

                var notification = _unitOfWork.NotificationRepository.Find(notificationGuid);

                // When no notification has this Guid, nothing is saved and the ResponseObject is
                // returned as it was constructed.
                if (notification != null)
                {
                    try
                    {
                        // MessageType stays as stored; only the texts and dates change. The dates
                        // are converted to UTC in the same way as for news in AddNotification,
                        // whatever the type.
                        notification.HeaderText = notificationModel.HeaderText;
                        notification.MessageText = notificationModel.MessageText;
                        DateTime startDateConverted = TimeZoneInfo.ConvertTime(notificationModel.StartDate, TimeZoneInfo.Utc);
                        DateTime endDateConverted = TimeZoneInfo.ConvertTime(notificationModel.EndDate, TimeZoneInfo.Utc);

                        notification.StartDate = startDateConverted;
                        notification.EndDate = endDateConverted;
                        
                        // The changes are made on the object Find returned and are written by
                        // Save, with no separate update call.
                        _unitOfWork.Save();

                        response.Success = true;
                        response.Message = "messages.MessageEditedSuccessfully";

                    }
                    catch (Exception ex)
                    {
                        response.Success = false;
                        response.Message = "messages.ErrorEditMessage";
                        Log.WebAPI.Error("-----------------------------------------------");
                        Log.WebAPI.Error("Host/EditMessage");
                        Log.WebAPI.Error("There is an error at editing this message.");
                        Log.WebAPI.Error("Message:" + ex.Message);
                        Log.WebAPI.Error("Inner Exception:" + ex.InnerException?.ToString());


                    }


                }

                return response;
            }

            public ResponseObject DeleteNotification(Guid NewsGuid)
            {
                ResponseObject response = new ResponseObject();

                // As in EditNotification, an unknown Guid skips the delete and returns the
                // response untouched.
                var news = _unitOfWork.NotificationRepository.Find(NewsGuid);

                if (news != null)
                {
                    try
                    {
                        _unitOfWork.NotificationRepository.Delete(news);
                        _unitOfWork.Save();

                        response.Success = true;
                        response.Message = "messages.MessageDeletedSuccessfully";

                    }
                    catch (Exception ex)
                    {
                        response.Success = false;
                        response.Message = "messages.ErrorDeleteMessage";

                        Log.WebAPI.Error("-----------------------------------------------");
                        Log.WebAPI.Error("Host/EditMessage");
                        Log.WebAPI.Error("There is an error at editing this message.");
                        Log.WebAPI.Error("Message:" + ex.Message);
                        Log.WebAPI.Error("Inner Exception:" + ex.InnerException?.ToString());


                    }


                }

                return response;
            }

            //returns true if user have any news
            //will use this method when login
            public bool GetLatestNews(string UserId)
            {
                try
                {
                    // UserId must parse as a Guid. A bad format, like any other error below, is
                    // logged and answered with false.
                    var Id = new Guid(UserId);
                    var user = _unitOfWork.UserRepository.Find(Id);
                    // News only applies when the user's mandator is linked to the function named
                    // News. Without that link the method returns false and leaves LastNewsCheck
                    // untouched.
                    var newsFunction = _unitOfWork.FunctionRepository.GetAll().Where(x => x.FunctionName == "News").FirstOrDefault();
                    var mandatorFunction = _unitOfWork.MandatorFunctionRepository.GetAll().Where(x => x.FunctionId == newsFunction.Id && x.MandatorGuid == user.MandatorGuid).FirstOrDefault();

                if (mandatorFunction != null)
                    {
                        // There are two rules. After an earlier check, any news whose start falls
                        // between that check and now counts, whatever its end date. On a first
                        // check, only news that is active right now counts. Either way,
                        // LastNewsCheck is moved to now and saved before the answer is returned.
                        if (user.LastNewsCheck.HasValue)
                        {
                        // The notification stores the mandator as a string, so the user's mandator
                        // Guid is compared in string form.
                        var mandatorId = user.MandatorGuid.ToString();
                        // For example, LastNewsCheck 09:00, a news item starting at 10:00 and a
                        // call at 11:00 give true and move LastNewsCheck to 11:00. A call at 12:00
                        // then finds nothing starting from 11:00 and gives false.
                        List<Notification> notificationList = _unitOfWork.NotificationRepository.GetAll().Where(x => x.StartDate >= user.LastNewsCheck && x.StartDate <= DateTime.UtcNow && x.MandatorGuid == mandatorId && x.MessageType == "News").ToList();

                            user.LastNewsCheck = DateTime.UtcNow;
                            _unitOfWork.Save();

                            if (notificationList.Count > 0)
                            {
                                return true;

                            }
                            else
                            {
                                return false;
                            }

                        }
                        else
                        {

                        var mandatorId = user.MandatorGuid.ToString();
                        // On a first check, news counts only if it is live now: its start is at or
                        // before now and its end is still ahead.
                        List<Notification> notificationList = _unitOfWork.NotificationRepository.GetAll().Where(x => x.StartDate <= DateTime.UtcNow && x.EndDate > DateTime.UtcNow && x.MandatorGuid == mandatorId && x.MessageType == "News").ToList();
                        if (notificationList.Count > 0)
                        {
                            user.LastNewsCheck = DateTime.UtcNow;
                            _unitOfWork.Save();
                            return true;
                        }

                        user.LastNewsCheck = DateTime.UtcNow;
                        _unitOfWork.Save();
                        return false;
                    }

                    }
                  
                        // Reached only when the mandator lacks the News function.
                        return false;
                    

                }
                catch (Exception ex)
                {
                    Log.WebAPI.Error(ex.Message);
                    return false;
                }
            }



        }
    
}
