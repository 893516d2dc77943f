/*
 * Serves the mobile charging endpoints: it looks up a user's active charging transaction, asks a
 * remote charging service to start or stop charging at a station's EVSE, and returns receipts once
 * a transaction ends. The start, stop and receipt actions follow one pattern. Each parses the auth
 * token from the Cookie header, compares it with the user's stored mobile session, then calls
 * MPPAChargingServiceClient and copies its status and code onto the response model. After a start
 * or stop, the user's active transaction record is read to fill in the transaction Guid and to
 * write Socket log lines, and the receipt action later deletes that record. Service and card
 * failures come back as a failure status plus a numeric code, while authentication failures raise
 * 401 instead.
 */
using com.selvenex.services.mppa.logger;
using com.selvenex.services.mppa.api.ChargingService;
using com.selvenex.services.mppa.api.App_Start;
using com.selvenex.services.mppa.businessLayer.Models;
using com.selvenex.services.mppa.businessLayer.Models.BusinessLogic;
using com.selvenex.services.mppa.businessLayer.Models.Models;
using com.selvenex.services.mppa.datamodel;
using com.selvenex.services.mppa.datamodel.UnitOfWork;
using System;
using System.Collections.Generic;
using System.Data.Entity.Core;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using System.Web.UI;
using RestSharp;
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using com.selvenex.services.mppa.core.WebApi.Controllers;
using ReceiptModel = com.selvenex.services.mppa.businessLayer.Models.ReceiptModel;

namespace com.selvenex.services.mppa.api.Controllers
{
    /// <summary>
    /// Fields are built when the controller instance is constructed, so each instance starts with
    /// its own business-class objects and one newAid value; several actions then replace some of
    /// these fields with fresh instances for the current call.
    /// </summary>
    public class ChargingController : ApiController
    {
        /// <summary>
        /// The start and stop actions use this constructor-time instance for their session and user
        /// lookups, while GetTransactionDetails and GetReceiptDetails replace it with a new
        /// UserClass on a new MPPAEntities.
        /// </summary>
        UserClass _user = new UserClass(new MPPAEntities());
        /// <summary>
        /// Assigned only inside GetReceiptDetails, so it stays null during every other action.
        /// </summary>
        ReceiptClass _receipt;
        /// <summary>
        /// Reassigned in each action that uses it, with the same context that action later uses for
        /// its own station or transaction queries.
        /// </summary>
        ActiveTransactionStatusClass _activeTransactionStatusClass;
        /// <summary>
        /// _card and _session each wrap their own new MPPAEntities, separate from the contexts that
        /// the actions create.
        /// </summary>
        CardClass _card = new CardClass(new MPPAEntities());
        SessionClass _session = new SessionClass(new MPPAEntities());
        StationClass _station = new StationClass(new MPPAEntities());
        /// <summary>
        /// Assigned only in GetTransactionDetails, where it runs the user and active-transaction
        /// queries.
        /// </summary>
        UnitOfWork _unitOfWork;
        /// <summary>
        /// Generated once per controller instance and used to tag the 401 log lines, because no
        /// session AID exists yet at that point; once a session is found, the actions log with
        /// session.AID instead.
        /// </summary>
        String newAid = AccountV2Controller.RandomHexString();

        #region MobileAPI

        /// <summary>
        /// Gets the transaction details using the user name.
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        [CookieAuthorize]
        public GetTransactionGuidModel GetTransactionDetails([FromBody] UserModelForTransaction UserModel)
        {
            // Compares the requested user name with the authenticated identity ordinally and
            // ignoring case, so "UserA" and "usera" match, but any other user's name is refused
            // before the database is touched.
            if (!String.Equals(UserModel.userName, User.Identity.Name, StringComparison.OrdinalIgnoreCase))
            {
                // A mismatch ends the request with a 401 status and no model.
                throw new HttpResponseException(HttpStatusCode.Unauthorized);
            }
            _user = new UserClass(new MPPAEntities());

            var context = new MPPAEntities();
            _unitOfWork = new UnitOfWork(context);
            // Lowercases both sides to match the case-insensitive check above, and takes the first
            // matching row.
            var user = _unitOfWork.UserRepository.GetAll()
                .Where(x => x.UserName.ToLower().Equals(UserModel.userName.ToLower()))
                .FirstOrDefault();
            var context1 = new MPPAEntities();
            _activeTransactionStatusClass = new ActiveTransactionStatusClass(context1);

            // Only a record with a non-null HubjectSessionId counts here; a record for the user
            // without one is ignored, and if several qualify, the first one returned is used.
            var activeTransaction = _unitOfWork.ActiveTransactionStatusRepository.GetAll()
                .Where(s => s.UserId.Equals(user.Id) && s.HubjectSessionId != null)
                .FirstOrDefault();
            // The model carries only the transaction Guid, with no status or code.
            var model = new GetTransactionGuidModel();
            if (activeTransaction != null)
            {
                model.TransactionId = activeTransaction.TransactionGuid;
            }
            else
            {
                // Guid.Empty is the no-transaction answer; a client that passes it on to
                // GetReceiptDetails takes that action's last-receipt path and never reaches the
                // charging service.
                model.TransactionId = Guid.Empty;
            }
            return model;
        }

        /// <summary>
        /// Authorizes the remote start for the specified charging station.
        /// </summary>
        /// <param name="authorizeStartModel">The authorize start model.</param>
        /// <returns>Response message when the charging was started.</returns>
        /// <exception cref="System.Web.Http.HttpResponseException"></exception>
        [HttpPost]
        [CookieAuthorize]
        public async Task<StatusAuthorizeRemoteStart> AuthorizeRemoteStart([FromBody] AuthorizeRemoteStartModel authorizeStartModel)
        {
            #region [Authentication]
            // Takes the value of the first cookie: for "auth=abc123; lang=en", Split('=') gives
            // "auth", "abc123; lang" and "en", element 1 is "abc123; lang", and splitting it on
            // ';' or ',' yields "abc123". A header with no '=' throws at the index before the
            // session checks run.
            var cleanToken = HttpContext.Current.Request.Headers["Cookie"].Split('=')[1].Split(';', ',')[0];

            // The session is found through the logged-in user, not through the token; the token
            // only has to equal the one stored on that session.
            var userLoggedIn = _user.GetUserLoggedIn();
            var session = _user.GetUserMobileSession(userLoggedIn.Id);

            // A missing session or a token that differs from the stored one is refused before any
            // card or service work; both refusal branches log the same expired-session text.
            if (session == null || session.Token != cleanToken)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("AID: " + newAid + "  Charging/AuthorizeRemoteStart");
                Log.WebAPI.Error("AID: " + newAid + "  The session for the token has expired");
                throw new HttpResponseException(HttpStatusCode.Unauthorized);
            }
            else if (session.ExpirationTime < DateTime.Now)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("AID: " + newAid + "  Charging/AuthorizeRemoteStart");
                Log.WebAPI.Error("AID: " + newAid + "  The session for the token has expired");
                throw new HttpResponseException(HttpStatusCode.Unauthorized);
            }
            #endregion

            // From here on, log lines are tagged with the session's AID instead of newAid.
            string aid = session.AID;
            ChargingService.MPPAChargingServiceClient chargingService = new MPPAChargingServiceClient();
            // Code starts as an empty string, and every early return below also sets
            // TransactionGuid to Guid.Empty, so a rejected start never carries a transaction Guid.
            StatusAuthorizeRemoteStart responseStatus = new StatusAuthorizeRemoteStart { Code = String.Empty };
            try
            {
                var username = User.Identity.Name;
                var user = _user.GetUserInfoByUsername(username);
                var card = _card.GetCardByUserId(user.Id);
                // A user that SessionClass.IsPSP reports as PSP may start charging without any
                // card.
                var isPSP = _session.IsPSP(user.Id);
                // Three card checks run in order: no card and not PSP returns 1001, an inactive
                // card returns 1041, and a card with no EvcoId returns 1060. A PSP user without a
                // card skips the last two checks and goes on to the service call.
                if (card == null && !isPSP)
                {
                    responseStatus.Status = ResponseStatusEnum.failure.ToString();
                    responseStatus.Code = "1001"; //No RFIDs found for user. Please make sure to register atleast one RFID card in the user profile.
                    responseStatus.TransactionGuid = Guid.Empty;

                    Log.Socket.Error("-----------------------------------------------");
                    Log.Socket.Error("AID: " + aid + "  Authorize Remote Start");
                    Log.Socket.Error("AID: " + aid + "  Response Status:" + responseStatus.Status);
                    Log.Socket.Error("AID: " + aid + "  Response Status Code:" + responseStatus.Code);


                    return responseStatus;
                }
                else if (card != null)
                {
                    if (!card.IsActive)
                    {
                        responseStatus.Status = ResponseStatusEnum.failure.ToString();
                        responseStatus.Code = "1041"; //Card is not active
                        responseStatus.TransactionGuid = Guid.Empty;

                        Log.Socket.Error("-----------------------------------------------");
                        Log.Socket.Error("AID: " + aid + "  Authorize Remote Start");
                        Log.Socket.Error("AID: " + aid + "  Response Status:" + responseStatus.Status);
                        Log.Socket.Error("AID: " + aid + "  Response Status Code:" + responseStatus.Code);

                        return responseStatus;
                    }
                    if (card.EvcoId == null)
                    {
                        responseStatus.Status = ResponseStatusEnum.failure.ToString();
                        responseStatus.Code = "1060"; //No EVCOId found
                        responseStatus.TransactionGuid = Guid.Empty;
                        
                        Log.Socket.Error("-----------------------------------------------");
                        Log.Socket.Error("AID: " + aid + "  Authorize Remote Start");
                        Log.Socket.Error("AID: " + aid + "  Response Status:" + responseStatus.Status);
                        Log.Socket.Error("AID: " + aid + "  Response Status Code:" + responseStatus.Code);

                        return responseStatus;
                    }                    
                }

                // This context backs both the active transaction lookup and the station and
                // mandator queries that follow the service call.
                var context = new MPPAEntities();
                _activeTransactionStatusClass = new ActiveTransactionStatusClass(context);
                ChargingService.ResponseStatus serverResponseStatus = new ChargingService.ResponseStatus();
                try
                {
                    try
                    {
                        // The card's EvcoId is sent when a card exists, and a PSP user without a
                        // card sends null. StationGuid is passed as the client's string and is
                        // parsed only later for logging.
                        serverResponseStatus = await chargingService.AuthorizeRemoteStartAsync(user.Id, authorizeStartModel.StationGuid, authorizeStartModel.EvseId, card != null ? card.EvcoId : null);
                    }
                    catch (Exception ex)
                    {
                        // Any exception from the remote call returns failure with code 1046 and an
                        // empty Guid, and it is logged at Info level rather than as an error.
                        responseStatus.Code = "1046";
                        responseStatus.Status = ResponseStatusEnum.failure.ToString();
                        responseStatus.TransactionGuid = Guid.Empty;
                        Log.Socket.Info("There was an exception when sending message to the Charging server at Authorize Remote Start " + ex.Message);
                        return responseStatus;
                    }

                    if (serverResponseStatus != null)
                    {
                        // The service status is copied in its string form, so the later comparison
                        // with ResponseStatusEnum.success.ToString() succeeds only if the
                        // service's status member has the same spelling.
                        responseStatus.Status = serverResponseStatus.Status.ToString();
                        responseStatus.Code = serverResponseStatus.Code;
                    }
                    else
                    {
                        responseStatus.Code = "1044";//Internal error: No response status in AuthorizeRemoteStart!
                        responseStatus.Status = ResponseStatusEnum.failure.ToString();
                        responseStatus.TransactionGuid = Guid.Empty;
                        return responseStatus;
                    }
                }
                catch (Exception ex)
                {
                    // The inner catch already handles the call itself, so this outer catch only
                    // sees exceptions from reading the reply, and it answers with 1030.
                    responseStatus.Code = "1030";//Internal error: Invalid Guid in AuthorizeRemoteStart!
                    responseStatus.Status = ResponseStatusEnum.failure.ToString();
                    responseStatus.TransactionGuid = Guid.Empty;
                    Log.WebAPI.Error(ex.Message);
                    return responseStatus;
                }
                
                //Find the TransactionGuid
                var activeTransaction = _activeTransactionStatusClass.GetActiveTransaction(user.Id);

                //Log the results
                if (responseStatus.Status.Equals(ResponseStatusEnum.success.ToString()))
                {
                    if (activeTransaction != null)
                    {
                        // Guid.Parse throws FormatException on a malformed StationGuid; the
                        // outermost catch then logs and rethrows it, so the client gets an error
                        // instead of the status built so far.
                        Guid stationGuid = Guid.Parse(authorizeStartModel.StationGuid);
                        Station station = context.Stations.Where(s => s.Guid == stationGuid).FirstOrDefault();
                        // A record whose TransactionGuid is null is reported as Guid.Empty.
                        responseStatus.TransactionGuid = activeTransaction.TransactionGuid ?? Guid.Empty;
                        
                        Log.Socket.Info("-----------------------------------------------");
                        Log.Socket.Info("AID: " + aid + "  Authorize Remote Start");
                        Log.Socket.Info("AID: " + aid + "  User:" + username);
                        // A user whose MandatorGuid is Guid.Empty is logged as Guest; any other
                        // user is logged by MandatorName.
                        Log.Socket.Info("AID: " + aid + "  User Mandator:" + (user.MandatorGuid == Guid.Empty ? "Guest" : user.MandatorName));
                        
                        if (card != null)
                        {
                            Log.Socket.Info("AID: " + aid + "  PAN:" + card.PAN);
                            Log.Socket.Info("AID: " + aid + "  EvcoId:" + card.EvcoId);
                        }

                        if (!String.IsNullOrEmpty(station.Name))
                        {
                            Log.Socket.Info("AID: " + aid + "  Station Name:" + station.Name);
                        }

                        var mandator = context.Mandators.Where(m => m.Guid == station.MandatorGuid);

                        Log.Socket.Info("AID: " + aid + "  Station Mandator:" + station.MandatorGuid);
                        Log.Socket.Info("AID: " + aid + "  Evse Id:" + authorizeStartModel.EvseId);
                        
                        Log.Socket.Info("AID: " + aid + "  Response Status:" + responseStatus.Status);
                        Log.Socket.Info("AID: " + aid + "  Response Status Code:" + responseStatus.Code);
                    }
                    else
                    {
                        // A successful start with no active transaction record is logged as an
                        // error, yet the response keeps the success status with an empty Guid.
                        Log.Socket.Error("-----------------------------------------------");
                        Log.Socket.Error("AID: " + aid + "  Authorize Remote Start");
                        Log.Socket.Error("AID: " + aid + "  No active transactions were found for the user:" + username);
                        responseStatus.TransactionGuid = Guid.Empty;
                    }
                }
                else
                {
                    // A non-success status from the service with an active record still present
                    // logs full details at Info level and returns that record's Guid.
                    if (activeTransaction != null)
                    {
                        Log.Socket.Info("-----------------------------------------------");
                        Log.Socket.Info("AID: " + aid + "  Authorize Remote Start");
                        Log.Socket.Info("AID: " + aid + "  Response Status:" + responseStatus.Status);
                        Log.Socket.Info("AID: " + aid + "  Response Status Code:" + responseStatus.Code);
                        Log.Socket.Info("AID: " + aid + "  User:" + username);
                        Log.Socket.Info("AID: " + aid + "  User Mandator:" + (user.MandatorGuid == Guid.Empty ? "Guest" : user.MandatorName));
                        if (card != null)
                        {
                            Log.Socket.Info("AID: " + aid + "  PAN:" + card.PAN);
                            Log.Socket.Info("AID: " + aid + "  Evco Id:" + card.EvcoId);
                        }
                        responseStatus.TransactionGuid = activeTransaction.TransactionGuid ?? Guid.Empty;

                        Guid stationGuid = Guid.Parse(authorizeStartModel.StationGuid);
                        Station station = context.Stations.Where(s => s.Guid == stationGuid).FirstOrDefault();

                        if (!String.IsNullOrEmpty(station.Name))
                        {
                            Log.Socket.Info("AID: " + aid + "  Station Name:" + station.Name);
                        }

                        var mandator = context.Mandators.Where(m => m.Guid == station.MandatorGuid);

                        Log.Socket.Info("AID: " + aid + "  Station Mandator:" + station.MandatorGuid);
                        Log.Socket.Info("AID: " + aid + "  Evse Id:" + authorizeStartModel.EvseId);
                    }
                    else
                    {
                        // Without an active record, the failure is logged at Error level and the
                        // Guid stays empty; the station lines that follow still go to Info.
                        Log.Socket.Error("-----------------------------------------------");
                        Log.Socket.Error("AID: " + aid + "  Authorize Remote Start");
                        Log.Socket.Error("AID: " + aid + "  Response Status:" + responseStatus.Status);
                        Log.Socket.Error("AID: " + aid + "  Response Status Code:" + responseStatus.Code);
                        Log.Socket.Error("AID: " + aid + "  User:" + username);
                        Log.Socket.Error("AID: " + aid + "  User Mandator:" + (user.MandatorGuid == Guid.Empty ? "Guest" : user.MandatorName));
                        responseStatus.TransactionGuid = Guid.Empty;

                        if (card != null)
                        {
                            Log.Socket.Error("AID: " + aid + "  PAN:" + card.PAN);
                        }

                        Guid stationGuid = Guid.Parse(authorizeStartModel.StationGuid);
                        Station station = context.Stations.Where(s => s.Guid == stationGuid).FirstOrDefault();

                        if (!String.IsNullOrEmpty(station.Name))
                        {
                            Log.Socket.Info("AID: " + aid + "  Station Name:" + station.Name);
                        }

                        var mandator = context.Mandators.Where(m => m.Guid == station.MandatorGuid);

                        Log.Socket.Info("AID: " + aid + "  Station Mandator:" + station.MandatorGuid);
                        Log.Socket.Info("AID: " + aid + "  Evse Id:" + authorizeStartModel.EvseId);
                    }
                }
            }
            catch (Exception e)
            {
                // Catches what the inner blocks do not handle, such as a failed user lookup or
                // station Guid parsing, logs it with the AID and rethrows it, so Web API answers
                // with an error instead of a status model.
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("AID: " + aid + "  Charging/RemoteAuthStart");
                Log.WebAPI.Error("AID: " + aid + "  Error at Authorize Remote Start Service.");
                throw e;
            }
            return responseStatus;
        }

        /// <summary>
        /// Authorizes the remote stop for the specified charging station.
        /// </summary>
        /// <param name="authorizeStopModel">The authorize stop model.</param>
        /// <returns>Response message when the charging was stopped.</returns>
        [HttpPost]
        [CookieAuthorize]
        public async Task<StatusAuthorizeRemoteStop> AuthorizeRemoteStop([FromBody] AuthorizeRemoteStopModel authorizeStopModel)
        {
            #region [Authentication]
            // Same cookie parsing and session checks as AuthorizeRemoteStart; a change to the
            // token format has to be made in all three actions.
            var cleanToken = HttpContext.Current.Request.Headers["Cookie"].Split('=')[1].Split(';', ',')[0];

            var userLoggedIn = _user.GetUserLoggedIn();
            var session = _user.GetUserMobileSession(userLoggedIn.Id);

            if (session == null || session.Token != cleanToken)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("AID: " + newAid + "  Charging/AuthorizeRemoteStop");
                Log.WebAPI.Error("AID: " + newAid + "  The session for the token has expired");
                throw new HttpResponseException(HttpStatusCode.Unauthorized);
            }
            else if (session.ExpirationTime < DateTime.Now)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("AID: " + newAid + "  Charging/AuthorizeRemoteStop");
                Log.WebAPI.Error("AID: " + newAid + "  The session for the token has expired");
                throw new HttpResponseException(HttpStatusCode.Unauthorized);
            }
            #endregion

            string aid = session.AID;
            ChargingService.MPPAChargingServiceClient chargingService = new MPPAChargingServiceClient();
            // Unlike the start response, this model never gets a TransactionGuid; the client's
            // TransactionId goes to the service and nothing is echoed back.
            StatusAuthorizeRemoteStop responseStatus = new StatusAuthorizeRemoteStop { Code = String.Empty };
            try
            {
                var username = User.Identity.Name;
                var user = _user.GetUserInfoByUsername(username);
                var card = _card.GetCardByUserId(user.Id);
                var isPSP = _session.IsPSP(user.Id);
                // Stop applies only the no-card and inactive-card checks. A card without an EvcoId
                // is accepted here, because EvcoId is not part of the stop call.
                if (card == null && !isPSP)
                {
                    responseStatus.Status = ResponseStatusEnum.failure.ToString();
                    responseStatus.Code = "1001"; //No RFIDs found for user. Please make sure to register atleast one RFID card in the user profile.

                    Log.Socket.Error("-----------------------------------------------");
                    Log.Socket.Error("AID: " + aid + "  Authorize Remote Stop");
                    Log.Socket.Error("AID: " + aid + "  Response Status:" + responseStatus.Status);
                    Log.Socket.Error("AID: " + aid + "  Response Status Code:" + responseStatus.Code);

                    return responseStatus;
                }
                else if (card != null)
                {
                    if (!card.IsActive)
                    {
                        responseStatus.Status = ResponseStatusEnum.failure.ToString();
                        responseStatus.Code = "1041"; //Card is not active

                        Log.Socket.Error("-----------------------------------------------");
                        Log.Socket.Error("AID: " + aid + "  Authorize Remote Stop");
                        Log.Socket.Error("AID: " + aid + "  Response Status:" + responseStatus.Status);
                        Log.Socket.Error("AID: " + aid + "  Response Status Code:" + responseStatus.Code);

                        return responseStatus;
                    }
                }
                
                var context = new MPPAEntities();
                _activeTransactionStatusClass = new ActiveTransactionStatusClass(context);
                ChargingService.ResponseStatus serverResponseStatus = new ChargingService.ResponseStatus();
                try
                {
                    try
                    {
                        // The transaction to stop is named by the TransactionId the client sends,
                        // not by the active transaction record that is read afterwards.
                        serverResponseStatus = await chargingService.AuthorizeRemoteStopAsync(user.Id, authorizeStopModel.StationGuid, authorizeStopModel.EvseId, authorizeStopModel.TransactionId);
                    }
                    catch (Exception ex)
                    {
                        // Same mapping as in the start action: any exception from the call returns
                        // 1046, and a null reply below returns 1044.
                        responseStatus.Code = "1046";
                        responseStatus.Status = ResponseStatusEnum.failure.ToString();
                        Log.Socket.Info("There was an exception when sending message to the Charging server at Authorize Remote Stop " + ex.Message);
                        return responseStatus;
                    }

                    //Error handling on the client to se if a message came back from the server
                    if (serverResponseStatus != null)
                    {
                        responseStatus.Status = serverResponseStatus.Status.ToString();
                        responseStatus.Code = serverResponseStatus.Code;
                    }
                    else
                    {
                        responseStatus.Code = "1044";//Internal error: No response status in AuthorizeRemoteStop!
                        responseStatus.Status = ResponseStatusEnum.failure.ToString();
                        return responseStatus;
                    }
                }
                catch (Exception ex)
                {
                    responseStatus.Code = "1030";//Internal error: Invalid Guid in AuthorizeRemoteStop!
                    responseStatus.Status = ResponseStatusEnum.failure.ToString();
                    Log.WebAPI.Error(ex.Message);
                    return responseStatus;
                }
                
                //Find the TransactionGuid
                var activeTransaction = _activeTransactionStatusClass.GetActiveTransaction(user.Id);

                //Log the results
                if (responseStatus.Status.Equals(ResponseStatusEnum.success.ToString()))
                {
                    // If the user still has an active record after a successful stop, it is logged
                    // as a normal stop. If none is left, it is logged as an error, but the
                    // response stays a success.
                    if (activeTransaction != null)
                    {
                        Guid stationGuid = Guid.Parse(authorizeStopModel.StationGuid);
                        Station station = context.Stations.Where(s => s.Guid == stationGuid).FirstOrDefault();

                        Log.Socket.Info("-----------------------------------------------");
                        Log.Socket.Info("AID: " + aid + "  Authorize Remote Stop");
                        Log.Socket.Info("AID: " + aid + "  User:" + username);
                        Log.Socket.Info("AID: " + aid + "  User Mandator:" + (user.MandatorGuid == Guid.Empty ? "Guest" : user.MandatorName));

                        if (card != null)
                        {
                            Log.Socket.Info("AID: " + aid + "  PAN:" + card.PAN);
                            Log.Socket.Info("AID: " + aid + "  EvcoId:" + card.EvcoId);
                        }

                        if (!String.IsNullOrEmpty(station.Name))
                        {
                            Log.Socket.Info("AID: " + aid + "  Station Name:" + station.Name);
                        }

                        var mandator = context.Mandators.Where(m => m.Guid == station.MandatorGuid);

                        Log.Socket.Info("AID: " + aid + "  Station Mandator:" + station.MandatorGuid);
                        Log.Socket.Info("AID: " + aid + "  Evse Id:" + authorizeStopModel.EvseId);

                        Log.Socket.Info("AID: " + aid + "  Response Status:" + responseStatus.Status);
                        Log.Socket.Info("AID: " + aid + "  Response Status Code:" + responseStatus.Code);
                    }
                    else
                    {
                        Log.Socket.Error("-----------------------------------------------");
                        Log.Socket.Error("AID: " + aid + "  Authorize Remote Stop");
                        Log.Socket.Error("AID: " + aid + "  No active transactions were found for the user:" + username);
                    }
                }
                else
                {
                    // A failed stop logs user, card and station details at Info level when a
                    // record exists, and at Error level when none does; the response is the same
                    // in both cases.
                    if (activeTransaction != null)
                    {
                        Log.Socket.Info("-----------------------------------------------");
                        Log.Socket.Info("AID: " + aid + "  Authorize Remote Stop");
                        Log.Socket.Info("AID: " + aid + "  Response Status:" + responseStatus.Status);
                        Log.Socket.Info("AID: " + aid + "  Response Status Code:" + responseStatus.Code);
                        Log.Socket.Info("AID: " + aid + "  User:" + username);
                        Log.Socket.Info("AID: " + aid + "  User Mandator:" + (user.MandatorGuid == Guid.Empty ? "Guest" : user.MandatorName));
                        if (card != null)
                        {
                            Log.Socket.Info("AID: " + aid + "  PAN:" + card.PAN);
                            Log.Socket.Info("AID: " + aid + "  Evco Id:" + card.EvcoId);
                        }

                        Guid stationGuid = Guid.Parse(authorizeStopModel.StationGuid);
                        Station station = context.Stations.Where(s => s.Guid == stationGuid).FirstOrDefault();

                        if (!String.IsNullOrEmpty(station.Name))
                        {
                            Log.Socket.Info("AID: " + aid + "  Station Name:" + station.Name);
                        }

                        var mandator = context.Mandators.Where(m => m.Guid == station.MandatorGuid);

                        Log.Socket.Info("AID: " + aid + "  Station Mandator:" + station.MandatorGuid);
                        Log.Socket.Info("AID: " + aid + "  Evse Id:" + authorizeStopModel.EvseId);
                    }
                    else
                    {
                        Log.Socket.Error("-----------------------------------------------");
                        Log.Socket.Error("AID: " + aid + "  Authorize Remote Stop");
                        Log.Socket.Error("AID: " + aid + "  Response Status:" + responseStatus.Status);
                        Log.Socket.Error("AID: " + aid + "  Response Status Code:" + responseStatus.Code);
                        Log.Socket.Error("AID: " + aid + "  User:" + username);
                        Log.Socket.Error("AID: " + aid + "  User Mandator:" + (user.MandatorGuid == Guid.Empty ? "Guest" : user.MandatorName));

                        if (card != null)
                        {
                            Log.Socket.Error("AID: " + aid + "  PAN:" + card.PAN);
                        }

                        Guid stationGuid = Guid.Parse(authorizeStopModel.StationGuid);
                        Station station = context.Stations.Where(s => s.Guid == stationGuid).FirstOrDefault();

                        if (!String.IsNullOrEmpty(station.Name))
                        {
                            Log.Socket.Info("AID: " + aid + "  Station Name:" + station.Name);
                        }

                        var mandator = context.Mandators.Where(m => m.Guid == station.MandatorGuid);

                        Log.Socket.Info("AID: " + aid + "  Station Mandator:" + station.MandatorGuid);
                        Log.Socket.Info("AID: " + aid + "  Evse Id:" + authorizeStopModel.EvseId);
                    }
                }
            }
            catch (Exception e)
            {
                // Logs with the AID and rethrows, exactly as the start action does.
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("AID: " + aid + "  Charging/RemoteAuthStop");
                Log.WebAPI.Error("AID: " + aid + "  Error at Authorize Remote Stop Service.");
                throw e;
            }
            return responseStatus;
        }
        
        /// <summary>
        /// Gets the list of charging costs for the specified transaction.
        /// </summary>
        /// <param name="transactionGuid">The unique identifier.</param>
        /// <returns>List of charging costs for a transaction.</returns>
        /// <exception cref="System.Web.Http.HttpResponseException"></exception>
        [HttpPost]
        [CookieAuthorize]
        public async Task<StatusGetChargingDetails> GetReceiptDetails([FromBody] GuidModel transactionGuid)
        {
            #region [Authentication]
            // Same cookie parsing and session checks as the start and stop actions, with log lines
            // labelled Filling/GetReceipt.
            var cleanToken = HttpContext.Current.Request.Headers["Cookie"].Split('=')[1].Split(';', ',')[0];

            var userLoggedIn = _user.GetUserLoggedIn();
            var session = _user.GetUserMobileSession(userLoggedIn.Id);

            if (session == null || session.Token != cleanToken)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("AID: " + newAid + "  Filling/GetReceipt");
                Log.WebAPI.Error("AID: " + newAid + " The session for the token has expired");
                throw new HttpResponseException(HttpStatusCode.Unauthorized);
            }
            else if (session.ExpirationTime < DateTime.Now)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("AID: " + newAid + "  Filling/GetReceipt");
                Log.WebAPI.Error("AID: " + newAid + " The session for the token has expired");
                throw new HttpResponseException(HttpStatusCode.Unauthorized);
            }
            #endregion

            // Uses a fresh ReceiptClass and UserClass on new contexts, so this action does not
            // reuse the constructor-time _user.
            _receipt = new ReceiptClass(new MPPAEntities());
            _user = new UserClass(new MPPAEntities());
            string aid = session.AID;

            // ModelGuid selects the mode. Guid.Empty asks only the database for the user's last
            // receipt, while any other value first asks the charging service for that
            // transaction's charging details.
            Guid reqTransactionGuid = transactionGuid.ModelGuid;

            // userId comes from the authenticated name, so receipts are always looked up for the
            // caller, whatever transaction Guid is sent.
            var userId = _user.GetUserInfoByUsername(User.Identity.Name).Id;

            //Prepare an empty code value to return error messages
            List<ReceiptModel> receipts = new List<ReceiptModel>();
            // On the Guid.Empty path, Status is never set and Code stays empty, so the client gets
            // receipts with no status value.
            StatusGetChargingDetails responseStatus = new StatusGetChargingDetails { Code = String.Empty };

            if (reqTransactionGuid == Guid.Empty)
            {

                // The result is materialised with ToList and then exposed as an IQueryable over
                // that in-memory list, so no query stays open after the action returns.
                receipts = _receipt.GetLastReceiptFromTransaction(userId).ToList();
                responseStatus.receipts = receipts.AsQueryable();
            }
            else
            {
                ChargingService.MPPAChargingServiceClient chargingService = new MPPAChargingServiceClient();
                try
                {
                    var username = User.Identity.Name;

                    var context = new MPPAEntities();
                    _activeTransactionStatusClass = new ActiveTransactionStatusClass(context);
                    ChargingService.ResponseStatus serverResponseStatus = new ChargingService.ResponseStatus();

                    try
                    {
                        try
                        {
                            // transactionGuid.ModelGuid is the same value as reqTransactionGuid
                            // and is known here to be non-empty.
                            serverResponseStatus = await chargingService.GetChargingDetailsAsync(transactionGuid.ModelGuid);
                        }
                        catch (Exception ex)
                        {
                            // The service-call failures keep the same codes as the start and stop
                            // actions: 1046 when the call throws, 1044 when the reply is null, and
                            // 1030 when copying the reply fails.
                            responseStatus.Code = "1046";
                            responseStatus.Status = ResponseStatusEnum.failure.ToString();
                            Log.Socket.Info("There was an exception when sending message to the Charging server at Get Charging Details " + ex.Message);
                            return responseStatus;
                        }

                        //Error handling on the client to se if a message came back from the server
                        if (serverResponseStatus != null)
                        {
                            responseStatus.Status = serverResponseStatus.Status.ToString();
                            responseStatus.Code = serverResponseStatus.Code;
                        }
                        else
                        {
                            responseStatus.Code = "1044";//Internal error: No response status in GetChargingDetails!
                            responseStatus.Status = ResponseStatusEnum.failure.ToString();
                            // Every failure return sets receipts to the still-empty list, so the
                            // client gets an empty collection rather than null.
                            responseStatus.receipts = receipts.AsQueryable();
                            return responseStatus;
                        }
                    }
                    catch (Exception ex)
                    {
                        responseStatus.Code = "1030";//Internal error: Invalid Guid in GetChargingDetails!
                        responseStatus.Status = ResponseStatusEnum.failure.ToString();
                        responseStatus.receipts = receipts.AsQueryable();
                        Log.WebAPI.Error(ex.Message);
                        return responseStatus;
                    }

                    if (responseStatus.Status.Equals(ResponseStatusEnum.success.ToString()))
                    {
                        // Receipts are loaded for the caller and the requested transaction only
                        // when the service reports success; otherwise the empty list is returned
                        // with the service's status and code.
                        receipts = _receipt.GetReceiptFromTransaction(userId, reqTransactionGuid).ToList();
                        responseStatus.receipts = receipts.AsQueryable();

                        Log.Socket.Info("-----------------------------------------------");
                        Log.Socket.Info("AID: " + aid + "  Get Charging Details Receipt");
                        Log.Socket.Info("AID: " + aid + "  User:" + username);
                        // Status and code are written to the error log on both the success and
                        // failure branches.
                        Log.Socket.Error("AID: " + aid + "  Response Status:" + responseStatus.Status);
                        Log.Socket.Error("AID: " + aid + "  Response Status Code:" + responseStatus.Code);

                    }
                    else
                    {
                        responseStatus.receipts = receipts.AsQueryable();

                        Log.Socket.Info("-----------------------------------------------");
                        Log.Socket.Info("AID: " + aid + "  Get Charging Details Receipt");
                        Log.Socket.Info("AID: " + aid + "  User:" + username);
                        Log.Socket.Error("AID: " + aid + "  Response Status:" + responseStatus.Status);
                        Log.Socket.Error("AID: " + aid + "  Response Status Code:" + responseStatus.Code);
                    }

                    // Runs once the service has answered with either status, so any
                    // GetReceiptDetails call with a real Guid that gets this far removes whatever
                    // record GetActiveTransaction returns for the caller.
                    var activeTransaction = _activeTransactionStatusClass.GetActiveTransaction(userId);

                    if (activeTransaction != null)
                    {
                        // Removed through the same context that ActiveTransactionStatusClass was
                        // given; DbSet.Remove marks an entity that context tracks, and SaveChanges
                        // writes the delete.
                        context.TransactionActiveStatus.Remove(activeTransaction);
                        context.SaveChanges();
                    }
                }
                catch
                {
                    // This bare catch takes any exception from the receipt query, the logging or
                    // the delete, and returns the response as it stands, with the receipts
                    // gathered so far, so the client gets no error from this block.
                    responseStatus.receipts = receipts.AsQueryable();

                    Log.Socket.Info("-----------------------------------------------");
                    Log.Socket.Info("AID: " + aid + "  Get Charging Details Receipt");
                    Log.Socket.Info("AID: " + aid + "  UserId:" + userId);
                    Log.Socket.Error("AID: " + aid + "  Response Status:" + responseStatus.Status);
                    Log.Socket.Error("AID: " + aid + "  Response Status Code:" + responseStatus.Code);
                }
            }
            // Both modes end here; the last-receipt path reaches this line without ever contacting
            // the charging service.
            return responseStatus;
        }

        #endregion MobileAPI
    }
}
