using com.selvenex.services.mppa.api.App_Start;
using com.selvenex.services.mppa.api.Assets;
using com.selvenex.services.mppa.api.MPPAServer;
using com.selvenex.services.mppa.api.Models;
using com.selvenex.services.mppa.businessLayer.Models;
using com.selvenex.services.mppa.businessLayer.Models.BusinessLogic;
using com.selvenex.services.mppa.businessLayer.Models.MPPAServer;
using com.selvenex.services.mppa.core.WebApi.Controllers;
using com.selvenex.services.mppa.datamodel;
using com.selvenex.services.mppa.logger;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using Microsoft.AspNet.OData;
using MPPAServicesClient = com.selvenex.services.mppa.api.MPPAServer.MPPAServicesClient;

namespace com.selvenex.services.mppa.api.Controllers
{
    public class FillingController : ApiController
    {
        private List<string> ErrorList = new List<string>() { "102", "104", "115", "116", "117", "122", "185", "186", "193" };
        /// <summary>
        /// Each helper class gets its own MPPAEntities context when the controller is built. Web
        /// API creates a controller per request by default, so these contexts last for one request.
        /// Several endpoints replace _user with a new instance after authentication, so later reads
        /// use a fresh context.
        /// </summary>
        private UserClass _user = new UserClass(new MPPAEntities());
        private CardClass _card = new CardClass(new MPPAEntities());
        private StationClass _station = new StationClass(new MPPAEntities());
        /// <summary>
        /// Null until an endpoint assigns it. Every method that uses _receipt or
        /// _activeTransactionStatusClass first builds a new instance over a new context, so nothing
        /// read by an earlier call leaks into its queries.
        /// </summary>
        private ReceiptClass _receipt;
        private ActiveTransactionStatusClass _activeTransactionStatusClass;
        private SessionClass _session = new SessionClass(new MPPAEntities());
        private TerminalClass _terminal = new TerminalClass(new MPPAEntities());
        private HostClass _host = new HostClass(new MPPAEntities());
        /// <summary>
        /// Random hex used only to label the log lines written when the session check fails. At
        /// that point no session AID is available, because the session is missing, expired or does
        /// not match the cookie token.
        /// </summary>
        private string newAid = AccountV2Controller.RandomHexString();
        private PINConverter PINConverter = new PINConverter();
        private CarEWalletController carEWalletController = new CarEWalletController();

        #region Services

        #region Post
        /// <summary>
        /// Validates that the selected pump is available for the current user, in order for the fueling to start.
        /// </summary>
        /// <param name="reservePumpModel">Model that suppors the reservePump action.</param>
        /// <returns>BusinessLayer.Models.StatusReservePumpModel</returns>
        [HttpPost]
        [CookieAuthorize]
        public async Task<StatusReservePumpModel> ReservePump([FromBody]ReservePumpModel reservePumpModel)
        {
            #region Authenticate
            // Takes the value of the first cookie in the header. For "tok=ab12; lang=en",
            // Split('=')[1] gives "ab12; lang" and the split on ';' or ',' leaves "ab12". A
            // request without a Cookie header, or without any '=', throws here before any logging.
            var cleanToken = HttpContext.Current.Request.Headers["Cookie"].Split('=')[1].Split(';', ',')[0];
            // The cookie token is compared with the stored mobile session of the logged-in user.
            // The request is refused with 401 if there is no session, the token differs, or
            // ExpirationTime is earlier than the local DateTime.Now.
            var userLoggedIn = _user.GetUserLoggedIn();
            var session = _user.GetUserMobileSession(userLoggedIn.Id);
            if(session == null || session.Token != cleanToken || session.ExpirationTime < DateTime.Now)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("AID: " + this.newAid + "  Filling/ReservePump");
                Log.WebAPI.Error("AID: " + this.newAid + "  The session for the given token has expired");
                throw new HttpResponseException(HttpStatusCode.Unauthorized);
            }
            #endregion
            // Every later log line for this request is tagged with the session's AID, so one
            // user's reservation can be followed across the Socket and WebAPI logs.
            string aid = session.AID;

            // Stays false when there is no card, as for a PSP user. IgnorePin is then sent back as
            // true.
            bool requestPin = false;

            // A new service client is made for each call. The bare braces below only scope the
            // response model and do not dispose the client.
            MPPAServicesClient mppaServices = new MPPAServicesClient();
            {
                // Code starts empty and Status starts null. Every exit path below sets Status
                // before returning, because the final logging compares Status with Success.
                StatusReservePumpModel responseStatus = new StatusReservePumpModel
                {
                    Code = string.Empty,
                };

                try
                {
                    // The user record is loaded from the authenticated identity name, not from
                    // userLoggedIn. Both must refer to the same account for the session check
                    // above to mean anything for this user.
                    string username = this.User.Identity.Name;

                    UserModel user = _user.GetUserInfoByUsername(username);
                    // The station record is read by the card acceptor id sent by the app. If the
                    // lookup comes back null, the Protocol read below throws inside the inner try,
                    // and the call ends with code 1046.
                    var station = _station.GetStationByCardAcceptorId(reservePumpModel.CardAcceptorID);
                    var card = _card.GetCardByUserId(user.Id);
                    // A PSP session may reserve without a stored card. Every other user needs an
                    // active card.
                    var isPSP = _session.IsPSP(user.Id);

                    #region Check if a card has been selected
                    // Code 1001: no card and not a PSP session. Nothing is sent to the server.
                    if (card == null && !isPSP)
                    {
                        responseStatus.Status = ResponseStatusEnum.Failed.ToString();
                        responseStatus.Code = "1001";

                        Log.Socket.Error("-----------------------------------------------");
                        Log.Socket.Error("AID: " + aid + "  Reserve Pump");
                        Log.Socket.Error("AID: " + aid + "  Response Status:" + responseStatus.Status);
                        Log.Socket.Error("AID: " + aid + "  Response Status Code:" + responseStatus.Code);

                        return responseStatus;
                    }

                    if (card != null)
                    {
                        // Code 1041: a card is stored but marked inactive. The check runs only
                        // when a card exists, so PSP users without a card pass straight through.
                        if (!card.IsActive)
                        {
                            responseStatus.Status = ResponseStatusEnum.Failed.ToString();
                            responseStatus.Code = "1041";

                            Log.Socket.Error("-----------------------------------------------");
                            Log.Socket.Error("AID: " + aid + "  Reserve Pump");
                            Log.Socket.Error("AID: " + aid + "  Response Status:" + responseStatus.Status);
                            Log.Socket.Error("AID: " + aid + "  Response Status Code:" + responseStatus.Code);

                            return responseStatus;
                        }
                    }

                    #endregion

                    // The context built here stays inside _activeTransactionStatusClass and is
                    // read again after the server call, when the active transaction is looked up
                    // for logging.
                    MPPAEntities context = new MPPAEntities();
                    _activeTransactionStatusClass = new ActiveTransactionStatusClass(context);
                    string userId = _activeTransactionStatusClass.GetActiveTransactionUserByPump(reservePumpModel.PumpNumber, reservePumpModel.CardAcceptorID);
                    ResponseStatus serverResponseStatus = new ResponseStatus();
                    // Two nested handlers. The inner one catches failures while sending to the
                    // server and returns 1046. The outer one catches failures while mapping the
                    // reply (for example a null card where RequestPIN is read) and returns 1030.
                    try
                    {
                        try
                        {
                            // The route is chosen in this order. A VELTATRO station always uses a
                            // VELTATRO session, even when the card carries a VIN. Otherwise a card
                            // with a VIN goes through the CarEWallet start. Everything else uses
                            // the normal pump reservation.
                            if (station.Protocol == "VELTATRO")
                            {
                                // The terminal is found from the workstation and card acceptor
                                // ids. Its certificate thumbprint is passed to the session start
                                // together with the pump number and the pre-authorization amount.
                                var terminal = _terminal.GetTerminalByWorkstationAndCardAcceptorId(reservePumpModel.CardAcceptorID, reservePumpModel.WorkstationID);
                                serverResponseStatus = mppaServices.StartVeltatroSession(reservePumpModel.CardAcceptorID, terminal.CertificateThumbprint, user.Id, reservePumpModel.PumpNumber, reservePumpModel.PreAuthAmount);
                            }
                            else if (card != null && card.VIN != null)
                            {
                                // The CarEWallet start uses the provider and point-of-interest ids
                                // sent by the app, the card's VIN as vehicle id, and the pump
                                // number as a string, for example pump 3 becomes "3".
                                var startTransactionModel = new com.selvenex.services.mppa.businessLayer.Models.Models.CarEWalletStartTransactionModel();

                                startTransactionModel.provider_id = reservePumpModel.CeWProviderId;
                                startTransactionModel.ppoi_id = reservePumpModel.CeWpPOIID;
                                startTransactionModel.vehicle_id = card.VIN;
                                startTransactionModel.pump_nr = reservePumpModel.PumpNumber.ToString();

                                serverResponseStatus = await mppaServices.StartCarEWalletTransactionAsync(startTransactionModel.provider_id, startTransactionModel.ppoi_id, startTransactionModel.vehicle_id, startTransactionModel.pump_nr);
                                Log.WebAPI.Debug("CarEWallet the reserve pump model is: providerId " + reservePumpModel.CeWProviderId ?? " , pPOIId " + reservePumpModel.CeWpPOIID ?? "");
                            }
                            else
                            {
                                // Normal outdoor reservation for the user at the given acceptor,
                                // workstation and pump with the pre-authorization amount. The
                                // three trailing arguments are left null.
                                serverResponseStatus = await mppaServices.ReservePumpAsync(user.Id, reservePumpModel.CardAcceptorID, reservePumpModel.WorkstationID, reservePumpModel.PumpNumber, reservePumpModel.PreAuthAmount, null, null, null);

                            }
                        }
                        catch (Exception ex)
                        {
                            responseStatus.Code = "1046";
                            responseStatus.Status = ResponseStatusEnum.Failed.ToString();
                            Log.Socket.Info("There was an exception when sending message to the server at Reserve Pump " + ex.Message);
                            return responseStatus;
                        }

                        // Only non-PSP users get RequestMileage. Those users have already been
                        // shown to have a card, so card is non-null here.
                        if (!isPSP)
                        {
                            responseStatus.RequestMileage = card.RequestMileage;
                        }

                        if (card != null)
                            requestPin = (bool)card.RequestPIN;

                        // Code 1044: the server call finished but returned no status object.
                        if (serverResponseStatus != null)
                        {
                            responseStatus.Status = serverResponseStatus.Status.ToString();
                            responseStatus.Code = serverResponseStatus.Code;
                            responseStatus.RedirectUrl = serverResponseStatus.RedirectUrl;
                            responseStatus.Token = serverResponseStatus.Token;
                            // IgnorePin is the inverse of the card's RequestPIN. A card with
                            // RequestPIN true gives IgnorePin false; without a card, requestPin
                            // stays false and IgnorePin is true.
                            responseStatus.IgnorePin = !requestPin;
                        }
                        else
                        {
                            responseStatus.Code = "1044";
                            responseStatus.Status = ResponseStatusEnum.Failed.ToString();
                            return responseStatus;
                        }
                    }
                    catch (Exception e)
                    {
                        responseStatus.Code = "1030";
                        responseStatus.Status = ResponseStatusEnum.Failed.ToString();
                        Log.WebAPI.Error(e.Message);
                        return responseStatus;
                    }

                    // The active transaction is read again only to choose the log level and
                    // content. It does not change the response returned to the app.
                    TransactionActiveStatu activeTransaction = _activeTransactionStatusClass.GetActiveTransaction(user.Id);
                    // The server status was turned into a string above, so success is detected by
                    // comparing it with the enum member name.
                    if (responseStatus.Status.Equals(ResponseStatusEnum.Success.ToString()))
                    {

                        // Success together with an active row gives full Info logging. Success
                        // without any row is logged as an error, because the reservation left no
                        // transaction behind.
                        if (activeTransaction != null)
                        {
                            Log.Socket.Info("-----------------------------------------------");
                            Log.Socket.Info("AID: " + aid + "  Reserve Pump");
                            Log.Socket.Info("AID: " + aid + "  User:" + username);
                            // Users without a mandator (empty guid) appear as "Guest" in the logs.
                            Log.Socket.Info("AID: " + aid + "  User Mandator:" + (user.MandatorGuid == Guid.Empty ? "Guest" : user.MandatorName));
                            if (card != null)
                            {
                                Log.Socket.Info("AID: " + aid + "  PAN:" + card.PAN);
                            }
                            if (!String.IsNullOrEmpty(reservePumpModel.StationName))
                            {
                                Log.Socket.Info("AID: " + aid + "  Station Name:" + reservePumpModel.StationName);
                            }
                            Log.Socket.Info("AID: " + aid + "  Station Mandator:" + station.MandatorName);
                            Log.Socket.Info("AID: " + aid + "  Pump Number:" + reservePumpModel.PumpNumber);
                            Log.Socket.Info("AID: " + aid + "  Workstation ID:" + reservePumpModel.WorkstationID);
                            Log.Socket.Info("AID: " + aid + "  Card Acceptor ID:" + reservePumpModel.CardAcceptorID);
                            Log.Socket.Info("AID: " + aid + "  Response Status:" + responseStatus.Status);
                            Log.Socket.Info("AID: " + aid + "  Response Status Code:" + responseStatus.Code);
                        }
                        else
                        {
                            Log.Socket.Error("-----------------------------------------------");
                            Log.Socket.Error("AID: " + aid + "  Reserve Pump");
                            Log.Socket.Error("AID: " + aid + "  No active transactions were found for the user:" + username);
                        }
                    }
                    else
                    {
                        // On failure, a remaining active row is logged at Info level; with no row,
                        // the same details go to the error log. Either way the server's status and
                        // code are returned unchanged.
                        if (activeTransaction != null)
                        {
                            Log.Socket.Info("-----------------------------------------------");
                            Log.Socket.Info("AID: " + aid + "  Reserve Pump");
                            Log.Socket.Info("AID: " + aid + "  Response Status:" + responseStatus.Status);
                            Log.Socket.Info("AID: " + aid + "  Response Status Code:" + responseStatus.Code);
                            Log.Socket.Info("AID: " + aid + "  User:" + username);
                            Log.Socket.Info("AID: " + aid + "  User Mandator:" + (user.MandatorGuid == Guid.Empty ? "Guest" : user.MandatorName));
                            if (card != null)
                            {
                                Log.Socket.Info("AID: " + aid + "  PAN:" + card.PAN);
                            }
                            if (!String.IsNullOrEmpty(reservePumpModel.StationName))
                            {
                                Log.Socket.Info("AID: " + aid + "  Station Name:" + reservePumpModel.StationName);
                            }
                            Log.Socket.Info("AID: " + aid + "  Station Mandator:" + station.MandatorName);
                            Log.Socket.Info("AID: " + aid + "  Pump Number:" + reservePumpModel.PumpNumber);
                            Log.Socket.Info("AID: " + aid + "  Workstation ID:" + reservePumpModel.WorkstationID);
                            Log.Socket.Info("AID: " + aid + "  Card Acceptor ID:" + reservePumpModel.CardAcceptorID);
                        }
                        else
                        {
                            Log.Socket.Error("-----------------------------------------------");
                            Log.Socket.Error("AID: " + aid + "  Reserve Pump");
                            Log.Socket.Error("AID: " + aid + "  Response Status:" + responseStatus.Status);
                            Log.Socket.Error("AID: " + aid + "  Response Status Code:" + responseStatus.Code);
                            Log.Socket.Error("AID: " + aid + "  User:" + username);
                            Log.Socket.Error("AID: " + aid + "  User Mandator:" + (user.MandatorGuid == Guid.Empty ? "Guest" : user.MandatorName));
                            if (card != null)
                            {
                                Log.Socket.Error("AID: " + aid + "  PAN:" + card.PAN);
                            }
                            if (!String.IsNullOrEmpty(reservePumpModel.StationName))
                            {
                                Log.Socket.Error("AID: " + aid + "  Station Name:" + reservePumpModel.StationName);
                            }
                            Log.Socket.Error("AID: " + aid + "  Station Mandator:" + station.MandatorName);
                            Log.Socket.Error("AID: " + aid + "  Pump Number:" + reservePumpModel.PumpNumber);
                            Log.Socket.Error("AID: " + aid + "  Workstation ID:" + reservePumpModel.WorkstationID);
                            Log.Socket.Error("AID: " + aid + "  Card Acceptor ID:" + reservePumpModel.CardAcceptorID);
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.WebAPI.Error("-----------------------------------------------");
                    Log.WebAPI.Error("AID: " + aid + "  Filling/ReservePump");
                    Log.WebAPI.Error("AID: " + aid + "  Error at ReservePump Service.");
                    // Any exception outside the handled server paths, such as a failed user or
                    // card lookup, is logged with the session AID and rethrown to Web API.
                    throw e;
                }
                // The reply carries the server's status, code, redirect URL and token, or a local
                // failure code set above.
                return responseStatus;
            }
        }

        /// <summary>
        /// Authorize the card that is selected by the user.
        /// </summary>
        /// <returns>BusinessLayer.Models.AuthorizeCardModel</returns>
        [HttpGet]
        [CookieAuthorize]
        public async Task<AuthorizeCardModel> AuthorizeMileageCard()
        {
            #region Authenticate
            // Same cookie-token and session check as the other mobile endpoints. A failure is
            // logged under newAid and answered with 401.
            var cleanToken = HttpContext.Current.Request.Headers["Cookie"].Split('=')[1].Split(';', ',')[0];
            var userLoggedIn = _user.GetUserLoggedIn();
            var session = _user.GetUserMobileSession(userLoggedIn.Id);
            if(session == null || session.Token != cleanToken || session.ExpirationTime < DateTime.Now)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("AID: " + this.newAid + "  MobileAuth");
                Log.WebAPI.Error("AID: " + this.newAid + "  Filling/AuthorizeMileageCard");
                Log.WebAPI.Error("AID: " + this.newAid + "  The session for the given token has expired");
                throw new HttpResponseException(HttpStatusCode.Unauthorized);
            }
            #endregion
            // Session AID used to tag this request's log lines.
            string aid = session.AID;

            MPPAServicesClient mppaServices = new MPPAServicesClient();
            {
                AuthorizeCardModel responseStatus = new AuthorizeCardModel();
                try
                {
                    string username = this.User.Identity.Name;
                    UserModel user = _user.GetUserInfoByUsername(username);

                    // The user's active transaction row decides what happens. With no row the call
                    // fails with 1008 and nothing is sent to the server.
                    _activeTransactionStatusClass = new ActiveTransactionStatusClass(new MPPAEntities());
                    TransactionActiveStatu transactionStatus = _activeTransactionStatusClass.GetActiveTransaction(user.Id);
                    if (transactionStatus == null)
                    {
                        responseStatus.Status = ResponseStatusEnum.Failed.ToString();
                        responseStatus.Code = "1008";
                        responseStatus.TransactionGuid = Guid.Empty;
                    }
                    else
                    {
                        var station = _station.GetStationByCardAcceptorId(transactionStatus.CardAcceptorID);
                        // On VELTATRO stations mileage authorization is not sent to the server.
                        // The call always answers success with code "000" and an empty transaction
                        // guid.
                        if (station.Protocol == "VELTATRO")
                        {
                            responseStatus.Status = ResponseStatusEnum.Success.ToString();
                            responseStatus.Code = "000";
                            responseStatus.TransactionGuid = Guid.Empty;
                        }
                        else
                        {
                            // PUMP_RESERVED: mileage authorization is sent to the server. If
                            // sending throws, Code is set to 1046 and the two ternaries below keep
                            // the local values; otherwise they copy the server's status and code.
                            // For example, a server reply of Success with "000" is passed through
                            // as is.
                            if (transactionStatus.Status == TransactionStatusEnum.PUMP_RESERVED.ToString())
                            {
                                ResponseStatus serverResponseStatus = new ResponseStatus();
                                try
                                {
                                    serverResponseStatus = await mppaServices.AuthorizeMileageCardAsync(user.Id);
                                }
                                catch (Exception ex)
                                {
                                    responseStatus.Code = "1046";
                                    responseStatus.Status = ResponseStatusEnum.Failed.ToString();
                                    Log.Socket.Info("There was an exception when sending message to the server at Authorize Mileage" + ex.Message);
                                }
                                responseStatus.Status = responseStatus.Code == "1046" ? responseStatus.Status : serverResponseStatus.Status.ToString();
                                responseStatus.Code = responseStatus.Code == "1046" ? responseStatus.Code : serverResponseStatus.Code;
                                // The row is read again over a new context so the returned guid is
                                // the one stored after the server call. If the row has gone, or
                                // its guid is null, Guid.Empty is returned.
                                _activeTransactionStatusClass = new ActiveTransactionStatusClass(new MPPAEntities());
                                transactionStatus = _activeTransactionStatusClass.GetActiveTransaction(user.Id);
                                if (transactionStatus != null)
                                {
                                    responseStatus.TransactionGuid = transactionStatus.TransactionGuid ?? Guid.Empty;
                                }
                                else
                                {
                                    responseStatus.TransactionGuid = Guid.Empty;
                                }
                            }
                            else if (transactionStatus.Status == TransactionStatusEnum.WAITING_FOR_MOBILEAUTH_RESPONSE.ToString())
                            {
                                ResponseStatus serverResponseStatus = new ResponseStatus();
                                try
                                {
                                    serverResponseStatus = await mppaServices.AuthorizeMileageCardAsync(user.Id);
                                }

                                catch (Exception ex)
                                {
                                    responseStatus.Code = "1046";
                                    responseStatus.Status = ResponseStatusEnum.Failed.ToString();
                                    Log.Socket.Info("There was an exception when sending message to the server at Authorize Mileage" + ex.Message);
                                }
                                responseStatus.Status = responseStatus.Code == "1046" ? responseStatus.Status : serverResponseStatus.Status.ToString();
                                responseStatus.Code = responseStatus.Code == "1046" ? responseStatus.Code : serverResponseStatus.Code;
                                _activeTransactionStatusClass = new ActiveTransactionStatusClass(new MPPAEntities());
                                transactionStatus = _activeTransactionStatusClass.GetActiveTransaction(user.Id);
                                if (transactionStatus != null)
                                {
                                    responseStatus.TransactionGuid = transactionStatus.TransactionGuid ?? Guid.Empty;
                                }
                                else
                                {
                                    responseStatus.TransactionGuid = Guid.Empty;
                                }
                            }
                            else if (transactionStatus.Status == TransactionStatusEnum.STARTED.ToString())
                            {
                                responseStatus.Status = ResponseStatusEnum.Success.ToString();
                                responseStatus.TransactionGuid = transactionStatus.TransactionGuid;
                            }
                            else if (transactionStatus.Status == TransactionStatusEnum.ABORTED.ToString())
                            {
                                responseStatus.Status = ResponseStatusEnum.Failed.ToString();
                                responseStatus.Code = transactionStatus.ActionCode == null ? "1019" : transactionStatus.ActionCode;
                                responseStatus.TransactionGuid = Guid.Empty;

                                if (transactionStatus.TransactionGuid != null)
                                {
                                    _activeTransactionStatusClass.DeleteStatus(transactionStatus.TransactionGuid.Value);
                                }
                            }
                            else
                            {
                                responseStatus.Status = ResponseStatusEnum.Failed.ToString();
                                responseStatus.Code = transactionStatus.ActionCode == null ? "1019" : transactionStatus.ActionCode;
                                responseStatus.TransactionGuid = Guid.Empty;
                            }
                        }
                    }

                    // Logging only. The log level follows the final status, and the logged guid is
                    // the one returned to the app.
                    if (responseStatus.Status.Equals(ResponseStatusEnum.Success.ToString()))
                    {
                        if (transactionStatus != null)
                        {
                            Log.Socket.Info("-----------------------------------------------");
                            Log.WebAPI.Info("AID: " + aid + "  MobileAuth");
                            Log.Socket.Info("AID: " + aid + "  Authorize Mileage Card");
                            Log.Socket.Info("AID: " + aid + "  User:" + username);
                            Log.Socket.Info("AID: " + aid + "  User Mandator:" + (user.MandatorGuid == Guid.Empty ? "Guest" : user.MandatorName));
                            Log.Socket.Info("AID: " + aid + "  Response Status:" + responseStatus.Status);
                            Log.Socket.Info("AID: " + aid + "  Response Status Code:" + responseStatus.Code);
                            Log.Socket.Info("AID: " + aid + "  Transaction Guid:" + responseStatus.TransactionGuid);
                            Log.Socket.Info("AID: " + aid + "  Receipt info:" + responseStatus.TransactionGuid);
                        }
                        else
                        {
                            Log.Socket.Error("-----------------------------------------------");
                            Log.WebAPI.Error("AID: " + aid + "  MobileAuth");
                            Log.Socket.Error("AID: " + aid + "  Authorize Mileage Card");
                            Log.Socket.Error("AID: " + aid + "  No active transactions were found for the user:" + username);
                        }
                    }
                    else
                    {
                        if (transactionStatus != null)
                        {
                            Log.Socket.Error("-----------------------------------------------");
                            Log.WebAPI.Error("AID: " + aid + "  MobileAuth");
                            Log.Socket.Error("AID: " + aid + "  Authorize Mileage Card");
                            Log.Socket.Error("AID: " + aid + "  Response Status:" + responseStatus.Status);
                            Log.Socket.Error("AID: " + aid + "  Response Status Code:" + responseStatus.Code);
                        }
                        else
                        {
                            Log.Socket.Error("-----------------------------------------------");
                            Log.WebAPI.Error("AID: " + aid + "  MobileAuth");
                            Log.Socket.Error("AID: " + aid + "  Authorize Mileage Card");
                            Log.Socket.Error("AID: " + aid + "  Response Status:" + responseStatus.Status);
                            Log.Socket.Error("AID: " + aid + "  Response Status Code:" + responseStatus.Code);
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.WebAPI.Error("-----------------------------------------------");
                    Log.WebAPI.Error("AID: " + aid + "  MobileAuth");
                    Log.WebAPI.Error("AID: " + aid + "  Filling/AuthorizeMileageCard");
                    Log.WebAPI.Error("AID: " + aid + "  Error at AuthorizeMileageCard Service.");
                    // Unexpected failures, such as a null station or server status, are logged
                    // with the session AID and rethrown.
                    throw e;
                }

                return responseStatus;
            }
        }

        [HttpPost]
        [CookieAuthorize]
        public async Task<AuthorizeCardModel> AuthorizeCard([FromBody]PinModel pinModel)
        {
            // This context is used only in the VELTATRO branch, where the Transaction and active
            // status rows are read and changed directly and then saved in one SaveChanges call.
            MPPAEntities db = new MPPAEntities();

            #region Authenticate
            var cleanToken = HttpContext.Current.Request.Headers["Cookie"].Split('=')[1].Split(';', ',')[0];
            var userLoggedIn = _user.GetUserLoggedIn();
            var session = _user.GetUserMobileSession(userLoggedIn.Id);
            if(session == null || session.Token != cleanToken || session.ExpirationTime < DateTime.Now)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("AID: " + this.newAid + "  MobileAuth");
                Log.WebAPI.Error("AID: " + this.newAid + "  Filling/AuthorizeCard");
                Log.WebAPI.Error("AID: " + this.newAid + "  The session for the given token has expired");
                throw new HttpResponseException(HttpStatusCode.Unauthorized);
            }
            #endregion
            string aid = session.AID;

            MPPAServicesClient mppaServices = new MPPAServicesClient();
            {
                AuthorizeCardModel responseStatus = new AuthorizeCardModel();
                try
                {
                    string username = this.User.Identity.Name;
                    UserModel user = _user.GetUserInfoByUsername(username);

                    _activeTransactionStatusClass = new ActiveTransactionStatusClass(new MPPAEntities());
                    TransactionActiveStatu transactionStatus = _activeTransactionStatusClass.GetActiveTransaction(user.Id);

                    // The station is looked up only when an active transaction exists. It is
                    // dereferenced only in the branch where the transaction is non-null.
                    var station = transactionStatus != null ? _station.GetStationByCardAcceptorId(transactionStatus.CardAcceptorID) : null;

                    // Receipt lines are filled only for transactions that are already past
                    // reservation, and are written to the log on success.
                    List<ReceiptModel> receiptLines = new List<ReceiptModel>();

                    CardModel card = _card.GetCardByUserId(user.Id);

                    // A mileage of -1 means no reading. Any other value is written to the user's
                    // card before the transaction state is checked, so it is stored even when the
                    // authorization that follows fails or there is no active transaction.
                    if (pinModel != null)
                    {
                        if (pinModel.Mileage != -1)
                        {
                            _card.UpdateCardMileage(card.Guid, pinModel.Mileage);
                        }
                    }

                    // Code 1008: no active transaction for this user.
                    if (transactionStatus == null)
                    {
                        responseStatus.Status = ResponseStatusEnum.Failed.ToString();
                        responseStatus.Code = "1008";
                        responseStatus.TransactionGuid = Guid.Empty;
                    }
                    else
                    {
                        // VELTATRO path: the payment is sent for the stored pump number with the
                        // PIN from the request. Both PumpNumber and pinModel must be set here, or
                        // the call throws and ends in the 1030 handler.
                        if (station.Protocol == "VELTATRO")
                        {
                            ResponseStatus serverResponseStatus = new ResponseStatus();

                            try
                            {
                                serverResponseStatus = mppaServices.SendVeltatroPayment(transactionStatus.PumpNumber.Value, user.Id, pinModel.PIN);
                            }
                            catch (Exception ex)
                            {
                                responseStatus.Code = "1046";
                                responseStatus.Status = ResponseStatusEnum.Failed.ToString();
                                Log.Socket.Info("There was an exception when sending message to the server at Authorize Card" + ex.Message);
                            }
                            // The active row is read through the local db context so that it can
                            // be changed and saved together with the Transaction row below.
                            var activeTrans = db.TransactionActiveStatus.Where(t => t.UserId == user.Id).FirstOrDefault();
                            // Code 1044: no status object came back. The active transaction is
                            // removed so the user can reserve again. If the call threw instead,
                            // the reply object is the empty one created above, so this branch is
                            // skipped and 1046 is kept.
                            if (serverResponseStatus == null)
                            {
                                responseStatus.Status = ResponseStatusEnum.Failed.ToString();
                                responseStatus.Code = "1044";
                                if (activeTrans != null)
                                {
                                    _activeTransactionStatusClass.DeleteActiveTransaction(activeTrans.UserId);
                                }
                            }
                            else if (responseStatus.Code != "1046")
                            {
                                responseStatus.Status = serverResponseStatus.Status.ToString();
                                responseStatus.Code = serverResponseStatus.Code;
                                // On success the Transaction row is marked SUCCEEDED and the
                                // active row RECEIPT_RECEIVED in a single save. The returned guid
                                // is the one read at the start of the call.
                                if (responseStatus.Status == ResponseStatusEnum.Success.ToString())
                                {
                                    Transaction trans = db.Transactions.Where(t => t.Guid == activeTrans.TransactionGuid).FirstOrDefault();
                                    trans.Status = "SUCCEEDED";
                                    activeTrans.Status = "RECEIPT_RECEIVED";
                                    db.SaveChanges();
                                    if (transactionStatus != null)
                                    {
                                        responseStatus.TransactionGuid = transactionStatus.TransactionGuid ?? Guid.Empty;
                                    }
                                    else
                                    {
                                        responseStatus.TransactionGuid = Guid.Empty;
                                    }
                                }
                                else
                                {
                                    // On a refused payment the active transaction is deleted and
                                    // no guid is returned.
                                    _activeTransactionStatusClass.DeleteActiveTransaction(activeTrans.UserId);
                                    responseStatus.TransactionGuid = Guid.Empty;
                                }
                            }
                        }
                        else
                        {
                            // PUMP_RESERVED outdoor case. There are four variants, depending on
                            // whether PIN data was sent and whether the station is AboveSite with
                            // a non-PSP session. Each variant maps the reply with the same 1046
                            // ternaries and then reads the row again for the guid.
                            if (transactionStatus.Status == TransactionStatusEnum.PUMP_RESERVED.ToString())
                            {
                                if (pinModel != null)
                                {

                                    // AboveSite stations use the synchronous AboveSiteAuth unless
                                    // the mobile session is a PSP one. PSP sessions and other
                                    // stations use the regular or CarEWallet authorization.
                                    if (station.AboveSite == true && session.IsPSP == false)
                                    {
                                        ResponseStatus serverResponseStatus = new ResponseStatus();
                                        try
                                        {
                                            // PIN, mileage and chosen product from the request are
                                            // forwarded to the above-site authorization.
                                            serverResponseStatus = mppaServices.AboveSiteAuth(user.Id, pinModel.PIN, pinModel.Mileage, pinModel.ProductGuid);
                                        }
                                        catch (Exception ex)
                                        {
                                            responseStatus.Code = "1046";
                                            responseStatus.Status = ResponseStatusEnum.Failed.ToString();
                                            Log.Socket.Info("There was an exception when sending message to the server at Authorize Card" + ex.Message);
                                        }
                                        responseStatus.Status = responseStatus.Code == "1046" ? responseStatus.Status : serverResponseStatus.Status.ToString();
                                        responseStatus.Code = responseStatus.Code == "1046" ? responseStatus.Code : serverResponseStatus.Code;
                                        _activeTransactionStatusClass = new ActiveTransactionStatusClass(new MPPAEntities());
                                        transactionStatus = _activeTransactionStatusClass.GetActiveTransaction(user.Id);
                                        if (transactionStatus != null)
                                        {
                                            responseStatus.TransactionGuid = transactionStatus.TransactionGuid ?? Guid.Empty;
                                        }
                                        else
                                        {
                                            responseStatus.TransactionGuid = Guid.Empty;
                                        }
                                    }
                                    else
                                    {
                                        ResponseStatus serverResponseStatus = new ResponseStatus();
                                        try
                                        {
                                            // A card with a VIN is authorized through CarEWallet
                                            // with only the user id. The PIN, mileage and product
                                            // in the request are not forwarded.
                                            if (card != null && card.VIN != null)
                                            {
                                                Log.WebAPI.Debug("CarEWallet Card has VIN");
                                                serverResponseStatus = await mppaServices.CeWAuthorizCardAsync(user.Id);
                                            }
                                            else serverResponseStatus = await mppaServices.AuthorizCardAsync(user.Id, pinModel.PIN, pinModel.Mileage, pinModel.ProductGuid);
                                        }
                                        catch (Exception ex)
                                        {
                                            responseStatus.Code = "1046";
                                            responseStatus.Status = ResponseStatusEnum.Failed.ToString();
                                            Log.Socket.Info("There was an exception when sending message to the server at Authorize Card" + ex.Message);
                                        }
                                        responseStatus.Status = responseStatus.Code == "1046" ? responseStatus.Status : serverResponseStatus.Status.ToString();
                                        responseStatus.Code = responseStatus.Code == "1046" ? responseStatus.Code : serverResponseStatus.Code;
                                        // Fresh context so the guid reflects the row after
                                        // authorization. A missing row or null guid gives
                                        // Guid.Empty.
                                        _activeTransactionStatusClass = new ActiveTransactionStatusClass(new MPPAEntities());
                                        transactionStatus = _activeTransactionStatusClass.GetActiveTransaction(user.Id);
                                        if (transactionStatus != null)
                                        {
                                            responseStatus.TransactionGuid = transactionStatus.TransactionGuid ?? Guid.Empty;
                                        }
                                        else
                                        {
                                            responseStatus.TransactionGuid = Guid.Empty;
                                        }
                                    }
                                }
                                else
                                {
                                    if (station.AboveSite == true && session.IsPSP == false)
                                    {
                                        ResponseStatus serverResponseStatus = new ResponseStatus();
                                        try
                                        {
                                            serverResponseStatus = mppaServices.AboveSiteAuth(user.Id, string.Empty, -1, null);
                                        }
                                        catch (Exception ex)
                                        {
                                            responseStatus.Code = "1046";
                                            responseStatus.Status = ResponseStatusEnum.Failed.ToString();
                                            Log.Socket.Info("There was an exception when sending message to the server at Authorize Card" + ex.Message);
                                        }
                                        responseStatus.Status = responseStatus.Code == "1046" ? responseStatus.Status : serverResponseStatus.Status.ToString();
                                        responseStatus.Code = responseStatus.Code == "1046" ? responseStatus.Code : serverResponseStatus.Code;
                                        _activeTransactionStatusClass = new ActiveTransactionStatusClass(new MPPAEntities());
                                        transactionStatus = _activeTransactionStatusClass.GetActiveTransaction(user.Id);
                                        if (transactionStatus != null)
                                        {
                                            responseStatus.TransactionGuid = transactionStatus.TransactionGuid ?? Guid.Empty;
                                        }
                                        else
                                        {
                                            responseStatus.TransactionGuid = Guid.Empty;
                                        }
                                    }
                                    else
                                    {
                                        ResponseStatus serverResponseStatus = new ResponseStatus();
                                        try
                                        {
                                            if (card != null && card.VIN != null)
                                            {
                                                // Same VIN routing as above, used when no PIN data
                                                // was sent.
                                                Log.WebAPI.Debug("CarEWallet Card has VIN - 2");
                                                serverResponseStatus = await mppaServices.CeWAuthorizCardAsync(user.Id);
                                            }
                                            else serverResponseStatus = await mppaServices.AuthorizCardAsync(user.Id, string.Empty, -1, null);
                                        }
                                        catch (Exception ex)
                                        {
                                            responseStatus.Code = "1046";
                                            responseStatus.Status = ResponseStatusEnum.Failed.ToString();
                                            Log.Socket.Info("There was an exception when sending message to the server at Authorize Card" + ex.Message);
                                        }
                                        responseStatus.Status = responseStatus.Code == "1046" ? responseStatus.Status : serverResponseStatus.Status.ToString();
                                        responseStatus.Code = responseStatus.Code == "1046" ? responseStatus.Code : serverResponseStatus.Code;
                                        _activeTransactionStatusClass = new ActiveTransactionStatusClass(new MPPAEntities());
                                        transactionStatus = _activeTransactionStatusClass.GetActiveTransaction(user.Id);
                                        if (transactionStatus != null)
                                        {
                                            responseStatus.TransactionGuid = transactionStatus.TransactionGuid ?? Guid.Empty;
                                        }
                                        else
                                        {
                                            responseStatus.TransactionGuid = Guid.Empty;
                                        }
                                    }
                                }
                            }
                            else if (transactionStatus.Status == TransactionStatusEnum.INDOOR_RESERVED.ToString())
                            {
                                if (pinModel != null)
                                {

                                    if (station.AboveSite == true && session.IsPSP == false)
                                    {
                                        ResponseStatus serverResponseStatus = new ResponseStatus();
                                        try
                                        {
                                            serverResponseStatus = mppaServices.AboveSiteAuth(user.Id, pinModel.PIN, pinModel.Mileage, pinModel.ProductGuid);
                                        }
                                        catch (Exception ex)
                                        {
                                            responseStatus.Code = "1046";
                                            responseStatus.Status = ResponseStatusEnum.Failed.ToString();
                                            Log.Socket.Info("There was an exception when sending message to the server at Authorize Card" + ex.Message);
                                        }
                                        responseStatus.Status = responseStatus.Code == "1046" ? responseStatus.Status : serverResponseStatus.Status.ToString();
                                        responseStatus.Code = responseStatus.Code == "1046" ? responseStatus.Code : serverResponseStatus.Code;
                                        _activeTransactionStatusClass = new ActiveTransactionStatusClass(new MPPAEntities());
                                        transactionStatus = _activeTransactionStatusClass.GetActiveTransaction(user.Id);
                                        if (transactionStatus != null)
                                        {
                                            responseStatus.TransactionGuid = transactionStatus.TransactionGuid ?? Guid.Empty;
                                        }
                                        else
                                        {
                                            responseStatus.TransactionGuid = Guid.Empty;
                                        }
                                    }
                                    else
                                    {
                                        ResponseStatus serverResponseStatus = new ResponseStatus();
                                        try
                                        {
                                            serverResponseStatus = await mppaServices.AuthorizCardAsync(user.Id, pinModel.PIN, pinModel.Mileage, pinModel.ProductGuid);
                                        }
                                        catch (Exception ex)
                                        {
                                            responseStatus.Code = "1046";
                                            responseStatus.Status = ResponseStatusEnum.Failed.ToString();
                                            Log.Socket.Info("There was an exception when sending message to the server at Authorize Card" + ex.Message);
                                        }
                                        responseStatus.Status = responseStatus.Code == "1046" ? responseStatus.Status : serverResponseStatus.Status.ToString();
                                        responseStatus.Code = responseStatus.Code == "1046" ? responseStatus.Code : serverResponseStatus.Code;
                                        _activeTransactionStatusClass = new ActiveTransactionStatusClass(new MPPAEntities());
                                        transactionStatus = _activeTransactionStatusClass.GetActiveTransaction(user.Id);
                                        if (transactionStatus != null)
                                        {
                                            responseStatus.TransactionGuid = transactionStatus.TransactionGuid ?? Guid.Empty;
                                        }
                                        else
                                        {
                                            responseStatus.TransactionGuid = Guid.Empty;
                                        }
                                    }
                                }
                                else
                                {
                                    if (station.AboveSite == true && session.IsPSP == false)
                                    {
                                        ResponseStatus serverResponseStatus = new ResponseStatus();
                                        try
                                        {
                                            serverResponseStatus = mppaServices.AboveSiteAuth(user.Id, string.Empty, -1, null);
                                        }
                                        catch (Exception ex)
                                        {
                                            responseStatus.Code = "1046";
                                            responseStatus.Status = ResponseStatusEnum.Failed.ToString();
                                            Log.Socket.Info("There was an exception when sending message to the server at Authorize Card" + ex.Message);
                                        }
                                        responseStatus.Status = responseStatus.Code == "1046" ? responseStatus.Status : serverResponseStatus.Status.ToString();
                                        responseStatus.Code = responseStatus.Code == "1046" ? responseStatus.Code : serverResponseStatus.Code;
                                        _activeTransactionStatusClass = new ActiveTransactionStatusClass(new MPPAEntities());
                                        transactionStatus = _activeTransactionStatusClass.GetActiveTransaction(user.Id);
                                        if (transactionStatus != null)
                                        {
                                            responseStatus.TransactionGuid = transactionStatus.TransactionGuid ?? Guid.Empty;
                                        }
                                        else
                                        {
                                            responseStatus.TransactionGuid = Guid.Empty;
                                        }
                                    }
                                    else
                                    {
                                        ResponseStatus serverResponseStatus = new ResponseStatus();
                                        try
                                        {
                                            // Indoor authorization without PIN data: empty PIN,
                                            // mileage -1, no product.
                                            serverResponseStatus = await mppaServices.AuthorizCardAsync(user.Id, string.Empty, -1, null);
                                        }
                                        catch (Exception ex)
                                        {
                                            responseStatus.Code = "1046";
                                            responseStatus.Status = ResponseStatusEnum.Failed.ToString();
                                            Log.Socket.Info("There was an exception when sending message to the server at Authorize Card" + ex.Message);
                                        }
                                        responseStatus.Status = responseStatus.Code == "1046" ? responseStatus.Status : serverResponseStatus.Status.ToString();
                                        responseStatus.Code = responseStatus.Code == "1046" ? responseStatus.Code : serverResponseStatus.Code;
                                        _activeTransactionStatusClass = new ActiveTransactionStatusClass(new MPPAEntities());
                                        transactionStatus = _activeTransactionStatusClass.GetActiveTransaction(user.Id);
                                        if (transactionStatus != null)
                                        {
                                            responseStatus.TransactionGuid = transactionStatus.TransactionGuid ?? Guid.Empty;
                                        }
                                        else
                                        {
                                            responseStatus.TransactionGuid = Guid.Empty;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Any other state is not sent to the server. The receipt is read
                                // for logging, using Guid.Empty if the row has no guid, and lines
                                // are ordered by OrderNumber so the log prints them in receipt
                                // order.
                                _receipt = new ReceiptClass(new MPPAEntities());
                                receiptLines = _receipt.GetReceiptFromTransaction(user.Id, transactionStatus.TransactionGuid ?? Guid.Empty).OrderBy(r => r.OrderNumber).ToList();

                                // STARTED is reported as success with its guid. Every other state
                                // fails with the stored action code or 1019, and unlike
                                // AuthorizeMileageCard the row is not deleted here.
                                if (transactionStatus.Status == TransactionStatusEnum.STARTED.ToString())
                                {
                                    responseStatus.Status = ResponseStatusEnum.Success.ToString();
                                    responseStatus.TransactionGuid = transactionStatus.TransactionGuid;
                                }
                                else
                                {
                                    responseStatus.Status = ResponseStatusEnum.Failed.ToString();
                                    responseStatus.Code = transactionStatus.ActionCode == null ? "1019" : transactionStatus.ActionCode;
                                    responseStatus.TransactionGuid = Guid.Empty;
                                }
                            }
                        }
                    }

                    if (responseStatus.Status.Equals(ResponseStatusEnum.Success.ToString()))
                    {
                        if (transactionStatus != null)
                        {
                            Log.Socket.Info("-----------------------------------------------");
                            Log.WebAPI.Info("AID: " + aid + "  MobileAuth");
                            Log.Socket.Info("AID: " + aid + "  Authorize Card");
                            Log.Socket.Info("AID: " + aid + "  User:" + username);
                            Log.Socket.Info("AID: " + aid + "  User Mandator:" + (user.MandatorGuid == Guid.Empty ? "Guest" : user.MandatorName));
                            if (pinModel != null)
                            {
                                Log.Socket.Info("AID: " + aid + "  Mileage:" + pinModel.Mileage);
                                // The PIN itself is never logged. The line shows "****" when the
                                // card asks for a PIN, otherwise "No PIN Request".
                                Log.Socket.Info("AID: " + aid + "  PIN:" + ((card.RequestPIN == true) ? "****" : "No PIN Request"));
                            }
                            Log.Socket.Info("AID: " + aid + "  Response Status:" + responseStatus.Status);
                            Log.Socket.Info("AID: " + aid + "  Response Status Code:" + responseStatus.Code);
                            Log.Socket.Info("AID: " + aid + "  Transaction Guid:" + responseStatus.TransactionGuid);
                            // Receipt lines appear in the log only on success and only when the
                            // state branch above loaded them; otherwise the list stays empty.
                            foreach (ReceiptModel line in receiptLines)
                            {
                                Log.Socket.Info("AID: " + aid + "  " + line.TextLine);
                            }
                        }
                        else
                        {
                            Log.Socket.Error("-----------------------------------------------");
                            Log.WebAPI.Error("AID: " + aid + "  MobileAuth");
                            Log.Socket.Error("AID: " + aid + "  Authorize Card");
                            Log.Socket.Error("AID: " + aid + "  No active transactions were found for the user:" + username);
                        }
                    }
                    else
                    {
                        if (transactionStatus != null)
                        {
                            Log.Socket.Error("-----------------------------------------------");
                            Log.WebAPI.Error("AID: " + aid + "  MobileAuth");
                            Log.Socket.Error("AID: " + aid + "  Authorize Card");
                            Log.Socket.Error("AID: " + aid + "  Response Status:" + responseStatus.Status);
                            Log.Socket.Error("AID: " + aid + "  Response Status Code:" + responseStatus.Code);
                        }
                        else
                        {
                            Log.Socket.Error("-----------------------------------------------");
                            Log.WebAPI.Error("AID: " + aid + "  MobileAuth");
                            Log.Socket.Error("AID: " + aid + "  Authorize Card");
                            Log.Socket.Error("AID: " + aid + "  Response Status:" + responseStatus.Status);
                            Log.Socket.Error("AID: " + aid + "  Response Status Code:" + responseStatus.Code);
                        }
                    }
                }
                catch (Exception)
                {
                    Log.WebAPI.Error("-----------------------------------------------");
                    Log.WebAPI.Error("AID: " + aid + "  MobileAuth");
                    Log.WebAPI.Error("AID: " + aid + "  Filling/AuthorizeCard");
                    Log.WebAPI.Error("AID: " + aid + "  Error at AuthorizeCard Service.");
                    if (responseStatus.Status == null)
                    {
                        responseStatus.Status = ResponseStatusEnum.Failed.ToString();
                        responseStatus.Code = "1030";
                    }
                }

                return responseStatus;
            }
        }

        [HttpPost]
        [CookieAuthorize]
        public async Task<AuthorizeCardModel> AuthorizeIndoor([FromBody]PinModel pinModel)
        {

            #region Authenticate
            // Same session check. The log labels reuse the AuthorizeCard name.
            var cleanToken = HttpContext.Current.Request.Headers["Cookie"].Split('=')[1].Split(';', ',')[0];
            var userLoggedIn = _user.GetUserLoggedIn();
            var session = _user.GetUserMobileSession(userLoggedIn.Id);
            if(session == null || session.Token != cleanToken || session.ExpirationTime < DateTime.Now)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("AID: " + this.newAid + "  MobileAuth");
                Log.WebAPI.Error("AID: " + this.newAid + "  Filling/AuthorizeCard");
                Log.WebAPI.Error("AID: " + this.newAid + "  The session for the given token has expired");
                throw new HttpResponseException(HttpStatusCode.Unauthorized);
            }
            #endregion
            string aid = session.AID;

            MPPAServicesClient mppaServices = new MPPAServicesClient();
            {
                AuthorizeCardModel responseStatus = new AuthorizeCardModel();
                try
                {
                    string username = this.User.Identity.Name;
                    UserModel user = _user.GetUserInfoByUsername(username);

                    _activeTransactionStatusClass = new ActiveTransactionStatusClass(new MPPAEntities());
                    // Indoor authorization works on the same active transaction row as the outdoor
                    // flow. With no row it fails with 1008.
                    TransactionActiveStatu transactionStatus = _activeTransactionStatusClass.GetActiveTransaction(user.Id);

                    List<ReceiptModel> receiptLines = new List<ReceiptModel>();

                    if (transactionStatus == null)
                    {
                        responseStatus.Status = ResponseStatusEnum.Failed.ToString();
                        responseStatus.Code = "1008";
                        responseStatus.TransactionGuid = Guid.Empty;
                    }
                    else
                    {    
                        var station = _station.GetStationByCardAcceptorId(transactionStatus.CardAcceptorID);
                        // WAITING_FOR_MOBILEAUTH_RESPONSE and INDOOR_RESERVED are handled the same
                        // way: AboveSite stations use AboveSiteAuthIndoorAsync and others use
                        // AuthorizeIndoorAsync. There is no PSP or VIN check here, unlike
                        // AuthorizeCard.
                        if (transactionStatus.Status == TransactionStatusEnum.WAITING_FOR_MOBILEAUTH_RESPONSE.ToString())
                        {
                            if (pinModel != null)
                            {
                                ResponseStatus serverResponseStatus = new ResponseStatus();
                                try
                                {
                                    if (station.AboveSite == true)
                                    {
                                        serverResponseStatus = await mppaServices.AboveSiteAuthIndoorAsync(user.Id, pinModel.PIN, pinModel.Mileage);
                                    }
                                    else
                                    {
                                        serverResponseStatus = await mppaServices.AuthorizeIndoorAsync(user.Id, pinModel.PIN, pinModel.Mileage);
                                    }

                                }

                                catch (Exception ex)
                                {
                                    responseStatus.Code = "1046";
                                    responseStatus.Status = ResponseStatusEnum.Failed.ToString();
                                    Log.Socket.Info("There was an exception when sending message to the server at Authorize Indoor Card" + ex.Message);
                                }
                                // If sending threw, the local 1046 failure is kept; otherwise the
                                // server's status and code are copied. The row is then reread for
                                // the guid.
                                responseStatus.Status = responseStatus.Code == "1046" ? responseStatus.Status : serverResponseStatus.Status.ToString();
                                responseStatus.Code = responseStatus.Code == "1046" ? responseStatus.Code : serverResponseStatus.Code;
                                _activeTransactionStatusClass = new ActiveTransactionStatusClass(new MPPAEntities());
                                transactionStatus = _activeTransactionStatusClass.GetActiveTransaction(user.Id);
                                if (transactionStatus != null)
                                {
                                    responseStatus.TransactionGuid = transactionStatus.TransactionGuid ?? Guid.Empty;
                                }
                                else
                                {
                                    responseStatus.TransactionGuid = Guid.Empty;
                                }
                            }
                            else
                            {                 
                                ResponseStatus serverResponseStatus = new ResponseStatus();
                                try
                                {
                                    if (station.AboveSite == true)
                                    {
                                        // No PIN data: an empty PIN and mileage -1 are sent, as in
                                        // the outdoor flow.
                                        serverResponseStatus = await mppaServices.AboveSiteAuthIndoorAsync(user.Id, string.Empty, -1);
                                    }
                                    else
                                    {
                                        serverResponseStatus = await mppaServices.AuthorizeIndoorAsync(user.Id, string.Empty, -1);
                                    }

                                }

                                catch (Exception ex)
                                {
                                    responseStatus.Code = "1046";
                                    responseStatus.Status = ResponseStatusEnum.Failed.ToString();
                                    Log.Socket.Info("There was an exception when sending message to the server at Authorize Indoor Card" + ex.Message);
                                }
                                responseStatus.Status = responseStatus.Code == "1046" ? responseStatus.Status : serverResponseStatus.Status.ToString();
                                responseStatus.Code = responseStatus.Code == "1046" ? responseStatus.Code : serverResponseStatus.Code;
                                _activeTransactionStatusClass = new ActiveTransactionStatusClass(new MPPAEntities());
                                transactionStatus = _activeTransactionStatusClass.GetActiveTransaction(user.Id);
                                if (transactionStatus != null)
                                {
                                    responseStatus.TransactionGuid = transactionStatus.TransactionGuid ?? Guid.Empty;
                                }
                                else
                                {
                                    responseStatus.TransactionGuid = Guid.Empty;
                                }
                            }
                        }
                        else if (transactionStatus.Status == TransactionStatusEnum.INDOOR_RESERVED.ToString())
                        {
                            if (pinModel != null)
                            {
                                ResponseStatus serverResponseStatus = new ResponseStatus();
                                try
                                {
                                    if (station.AboveSite == true)
                                    {
                                        serverResponseStatus = await mppaServices.AboveSiteAuthIndoorAsync(user.Id, pinModel.PIN, pinModel.Mileage);
                                    }
                                    else
                                    {
                                        serverResponseStatus = await mppaServices.AuthorizeIndoorAsync(user.Id, pinModel.PIN, pinModel.Mileage);
                                    }

                                }

                                catch (Exception ex)
                                {
                                    responseStatus.Code = "1046";
                                    responseStatus.Status = ResponseStatusEnum.Failed.ToString();
                                    Log.Socket.Info("There was an exception when sending message to the server at Authorize Indoor Card" + ex.Message);
                                }
                                responseStatus.Status = responseStatus.Code == "1046" ? responseStatus.Status : serverResponseStatus.Status.ToString();
                                responseStatus.Code = responseStatus.Code == "1046" ? responseStatus.Code : serverResponseStatus.Code;
                                _activeTransactionStatusClass = new ActiveTransactionStatusClass(new MPPAEntities());
                                transactionStatus = _activeTransactionStatusClass.GetActiveTransaction(user.Id);
                                if (transactionStatus != null)
                                {
                                    responseStatus.TransactionGuid = transactionStatus.TransactionGuid ?? Guid.Empty;
                                }
                                else
                                {
                                    responseStatus.TransactionGuid = Guid.Empty;
                                }
                            }
                            else
                            {
                                ResponseStatus serverResponseStatus = new ResponseStatus();
                                try
                                {
                                    if (station.AboveSite == true)
                                    {
                                        serverResponseStatus = await mppaServices.AboveSiteAuthIndoorAsync(user.Id, string.Empty, -1);
                                    }
                                    else
                                    {
                                        serverResponseStatus = await mppaServices.AuthorizeIndoorAsync(user.Id, string.Empty, -1);
                                    }

                                }
                                catch (Exception ex)
                                {
                                    responseStatus.Code = "1046";
                                    responseStatus.Status = ResponseStatusEnum.Failed.ToString();
                                    Log.Socket.Info("There was an exception when sending message to the server at Authorize Indoor Card" + ex.Message);
                                }
                                responseStatus.Status = responseStatus.Code == "1046" ? responseStatus.Status : serverResponseStatus.Status.ToString();
                                responseStatus.Code = responseStatus.Code == "1046" ? responseStatus.Code : serverResponseStatus.Code;
                                _activeTransactionStatusClass = new ActiveTransactionStatusClass(new MPPAEntities());
                                transactionStatus = _activeTransactionStatusClass.GetActiveTransaction(user.Id);
                                if (transactionStatus != null)
                                {
                                    responseStatus.TransactionGuid = transactionStatus.TransactionGuid ?? Guid.Empty;
                                }
                                else
                                {
                                    responseStatus.TransactionGuid = Guid.Empty;
                                }
                            }
                        }
                        else if (transactionStatus.Status == TransactionStatusEnum.ABORTED.ToString())
                        {
                            // ABORTED copies the stored action code as is, so Code can be null
                            // here, unlike the 1019 default used elsewhere. The status row is then
                            // deleted so the user can start over.
                            responseStatus.Status = ResponseStatusEnum.Failed.ToString();
                            responseStatus.Code = transactionStatus.ActionCode;
                            responseStatus.TransactionGuid = Guid.Empty;
                            if (transactionStatus.TransactionGuid != null)
                            {
                                _activeTransactionStatusClass.DeleteStatus(transactionStatus.TransactionGuid.Value);
                            }
                        }
                        else
                        {
                            _receipt = new ReceiptClass(new MPPAEntities());
                            // Later states need a transaction guid to load the receipt. STARTED
                            // gives success with that guid; other states fail with the action code
                            // or 1019.
                            if (transactionStatus.TransactionGuid != null)
                            {
                                receiptLines = _receipt.GetReceiptFromTransaction(user.Id, (Guid)transactionStatus.TransactionGuid).OrderBy(r => r.OrderNumber).ToList();

                                if (transactionStatus.Status == TransactionStatusEnum.STARTED.ToString())
                                {
                                    responseStatus.Status = ResponseStatusEnum.Success.ToString();
                                    responseStatus.TransactionGuid = transactionStatus.TransactionGuid;
                                }
                                else
                                {
                                    responseStatus.Status = ResponseStatusEnum.Failed.ToString();
                                    responseStatus.Code = transactionStatus.ActionCode == null ? "1019" : transactionStatus.ActionCode;
                                    responseStatus.TransactionGuid = Guid.Empty;
                                }
                            }
                            else
                            {
                                // A row in a later state without any transaction guid fails with
                                // the action code, or 1037 if there is none.
                                responseStatus.Status = ResponseStatusEnum.Failed.ToString();
                                responseStatus.Code = transactionStatus.ActionCode == null ? "1037" : transactionStatus.ActionCode;
                                responseStatus.TransactionGuid = Guid.Empty;
                            }
                        }
                    }

                    // The card is read after the flow and used only for the masked PIN log line,
                    // which is written when PIN data was sent.
                    CardModel card = _card.GetCardByUserId(user.Id);

                    if (responseStatus.Status.Equals(ResponseStatusEnum.Success.ToString()))
                    {
                        if (transactionStatus != null)
                        {
                            Log.Socket.Info("-----------------------------------------------");
                            Log.WebAPI.Info("AID: " + aid + "  MobileAuth");
                            Log.Socket.Info("AID: " + aid + "  Authorize Card");
                            Log.Socket.Info("AID: " + aid + "  User:" + username);
                            if (pinModel != null)
                            {
                                Log.Socket.Info("AID: " + aid + "  Mileage:" + pinModel.Mileage);
                                Log.Socket.Info("AID: " + aid + "  PIN:" + ((card.RequestPIN == true) ? "****" : "No PIN Request"));
                            }
                            Log.Socket.Info("AID: " + aid + "  Response Status:" + responseStatus.Status);
                            Log.Socket.Info("AID: " + aid + "  Response Status Code:" + responseStatus.Code);
                            Log.Socket.Info("AID: " + aid + "  Transaction Guid:" + responseStatus.TransactionGuid);
                            foreach (ReceiptModel line in receiptLines)
                            {
                                Log.Socket.Info("AID: " + aid + "  " + line.TextLine);
                            }
                        }
                        else
                        {
                            Log.Socket.Error("-----------------------------------------------");
                            Log.WebAPI.Error("AID: " + aid + "  MobileAuth");
                            Log.Socket.Error("AID: " + aid + "  Authorize Card");
                            Log.Socket.Error("AID: " + aid + "  No active transactions were found for the user:" + username);
                        }
                    }
                    else
                    {
                        if (transactionStatus != null)
                        {
                            Log.Socket.Error("-----------------------------------------------");
                            Log.WebAPI.Error("AID: " + aid + "  MobileAuth");
                            Log.Socket.Error("AID: " + aid + "  Authorize Card");
                            Log.Socket.Error("AID: " + aid + "  Response Status:" + responseStatus.Status);
                            Log.Socket.Error("AID: " + aid + "  Response Status Code:" + responseStatus.Code);
                        }
                        else
                        {
                            Log.Socket.Error("-----------------------------------------------");
                            Log.WebAPI.Error("AID: " + aid + "  MobileAuth");
                            Log.Socket.Error("AID: " + aid + "  Authorize Card");
                            Log.Socket.Error("AID: " + aid + "  Response Status:" + responseStatus.Status);
                            Log.Socket.Error("AID: " + aid + "  Response Status Code:" + responseStatus.Code);
                        }
                    }
                }
                catch (Exception)
                {
                    Log.WebAPI.Error("-----------------------------------------------");
                    Log.WebAPI.Error("AID: " + aid + "  MobileAuth");
                    Log.WebAPI.Error("AID: " + aid + "  Filling/AuthorizeCard");
                    Log.WebAPI.Error("AID: " + aid + "  Error at AuthorizeCard Service.");
                    if (responseStatus.Status == null)
                    {
                        responseStatus.Status = ResponseStatusEnum.Failed.ToString();
                        responseStatus.Code = "1030";
                    }
                }

                return responseStatus;
            }
        }

        [HttpPost]
        [CookieAuthorize]
        public StatusModel FillingStatus(GuidModel guidModel)
        {
            #region Authenticate
            // Same session check, logged under the FillingStatus label.
            var cleanToken = HttpContext.Current.Request.Headers["Cookie"].Split('=')[1].Split(';', ',')[0];
            var userLoggedIn = _user.GetUserLoggedIn();
            var session = _user.GetUserMobileSession(userLoggedIn.Id);
            if(session == null || session.Token != cleanToken || session.ExpirationTime < DateTime.Now)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("AID: " + this.newAid + "  Filling/FillingStatus");
                Log.WebAPI.Error("AID: " + this.newAid + "  The session for the given token has expired");
                throw new HttpResponseException(HttpStatusCode.Unauthorized);
            }
            #endregion

            _activeTransactionStatusClass = new ActiveTransactionStatusClass(new MPPAEntities());

            // _user is replaced with a new instance over a fresh context before the caller's id is
            // read.
            _user = new UserClass(new MPPAEntities());
            string userId = _user.GetUserInfoByUsername(this.User.Identity.Name).Id;
            // 403 if a row with this guid exists and belongs to another user. When no row has the
            // guid, the check passes and the lookup below decides the result.
            if (new MPPAEntities().TransactionActiveStatus.Any(t => t.TransactionGuid == guidModel.ModelGuid && t.UserId != userId))
            {
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            // The status model comes back exactly as the lookup builds it for the guid.
            StatusModel responseStatus = _activeTransactionStatusClass.GetStatusByTransactionGuid(guidModel.ModelGuid);
            return responseStatus;
        }

        [HttpPost]
        [CookieAuthorize]
        public IndoorStatusModel IndoorStatus(TransactionMatchCodeModel matchCode)
        {
            #region Authenticate
            // Same session check. The log label reuses FillingStatus.
            var cleanToken = HttpContext.Current.Request.Headers["Cookie"].Split('=')[1].Split(';', ',')[0];
            var userLoggedIn = _user.GetUserLoggedIn();
            var session = _user.GetUserMobileSession(userLoggedIn.Id);
            if(session == null || session.Token != cleanToken || session.ExpirationTime < DateTime.Now)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("AID: " + this.newAid + "  Filling/FillingStatus");
                Log.WebAPI.Error("AID: " + this.newAid + "  The session for the given token has expired");
                throw new HttpResponseException(HttpStatusCode.Unauthorized);
            }
            #endregion

            _activeTransactionStatusClass = new ActiveTransactionStatusClass(new MPPAEntities());

            _user = new UserClass(new MPPAEntities());
            string userId = _user.GetUserInfoByUsername(this.User.Identity.Name).Id;
            // Unlike FillingStatus, the match code must belong to a row owned by the caller.
            // Otherwise the reply is the literal "failure" status with code 1039.
            if (!new MPPAEntities().TransactionActiveStatus.Any(t => t.TransactionMatchCode == matchCode.TransactionMatchCode && t.UserId == userId))
            {
                return new IndoorStatusModel { Status = "failure", Code = "1039" };
            }

            IndoorStatusModel responseStatus = _activeTransactionStatusClass.GetStatusByTransactionMatchCode(matchCode.TransactionMatchCode);
            if (responseStatus != null)
            {
                // An ABORTED indoor transaction is deleted by its match code after it has been
                // read. This reply still reports ABORTED, and the next poll with that code gets
                // 1039.
                if (responseStatus.Status == TransactionStatusEnum.ABORTED.ToString())
                {
                    _activeTransactionStatusClass.DeleteTransactionByMatchCode(matchCode.TransactionMatchCode);
                }
            }
            // Returns the lookup result unchanged, which may be null.
            return responseStatus;
        }

        [HttpPost]
        [CookieAuthorize]
        public IQueryable<ReceiptModel> GetReceipt([FromBody]GuidModel transactionGuid)
        {
            #region Authenticate
            // Same session check, logged under the GetReceipt label.
            var cleanToken = HttpContext.Current.Request.Headers["Cookie"].Split('=')[1].Split(';', ',')[0];
            var userLoggedIn = _user.GetUserLoggedIn();
            var session = _user.GetUserMobileSession(userLoggedIn.Id);
            if(session == null || session.Token != cleanToken || session.ExpirationTime < DateTime.Now)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("AID: " + this.newAid + "  Filling/GetReceipt");
                Log.WebAPI.Error("AID: " + this.newAid + " The session for the given token has expired");
                throw new HttpResponseException(HttpStatusCode.Unauthorized);
            }
            #endregion

            _receipt = new ReceiptClass(new MPPAEntities());

            _user = new UserClass(new MPPAEntities());
            Guid transactionId = transactionGuid.ModelGuid;
            string userId = _user.GetUserInfoByUsername(this.User.Identity.Name).Id;
            List<ReceiptModel> responseStatus = new List<ReceiptModel>();

            // An empty guid asks for the user's most recent receipt. Any other guid asks for that
            // transaction's receipt, scoped to the caller's user id.
            if (transactionId == Guid.Empty)
            {
                responseStatus = _receipt.GetLastReceiptFromTransaction(userId).ToList();
            }
            else
            {
                responseStatus = _receipt.GetReceiptFromTransaction(userId, transactionId).ToList();
            }
            // The list is already filled, so the returned IQueryable runs any further query in
            // memory.
            return responseStatus.AsQueryable();
        }

        [HttpPost]
        [CookieAuthorize]
        public IQueryable<ReceiptModel> GetWebReceipt([FromBody]GuidModel transactionGuid)
        {
            #region Authenticate
            // The website flow checks the session through Utils.CheckSessionValidity and reads the
            // website session instead of matching the cookie token.
            var userLoggedIn = _user.GetUserLoggedIn();
            Assets.Utils.CheckSessionValidity(_user, userLoggedIn);
            var session = _user.GetUserWebSiteSession(userLoggedIn.Id);
            #endregion
            _receipt = new ReceiptClass(new MPPAEntities());

            _user = new UserClass(new MPPAEntities());
            Guid transactionId = transactionGuid.ModelGuid;
            string userId = _user.GetUserInfoByUsername(this.User.Identity.Name).Id;
            List<ReceiptModel> responseStatus = new List<ReceiptModel>();

            // The web receipt is looked up by transaction id alone. The userId read above is not
            // passed to this lookup.
            responseStatus = _receipt.GetWebReceiptFromTransaction(transactionId).ToList();
            
            return responseStatus.AsQueryable();
        }

        [HttpPost]
        [CookieAuthorize]
        public ReceiptListsModel GetLatestReceiptsAndUpdates([FromBody]IncompleteReceiptsStartDateModel receiptsModel)
        {
            #region Authenticate
            var cleanToken = HttpContext.Current.Request.Headers["Cookie"].Split('=')[1].Split(';', ',')[0];
            var userLoggedIn = _user.GetUserLoggedIn();
            var session = _user.GetUserMobileSession(userLoggedIn.Id);
            if(session == null || session.Token != cleanToken || session.ExpirationTime < DateTime.Now)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("AID: " + this.newAid + "  Filling/GetLatestReceiptsAndUpdates");
                Log.WebAPI.Error("AID: " + this.newAid + "  The session for the given token has expired");
                throw new HttpResponseException(HttpStatusCode.Unauthorized);
            }
            #endregion

            _receipt = new ReceiptClass(new MPPAEntities());

            _user = new UserClass(new MPPAEntities());
            string userId = _user.GetUserInfoByUsername(this.User.Identity.Name).Id;
            // StartDate is a string of milliseconds since the Unix epoch in UTC. For example
            // "86400000" becomes 1970-01-02 00:00 UTC. A non-numeric or null value makes
            // long.Parse throw, and the request fails.
            long epoch = long.Parse(receiptsModel.StartDate);
            var dt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            dt = dt.AddMilliseconds(epoch);

            // Two lists are built from the same start time: receipts of transactions since then,
            // and updates for the transaction guids the app sent in TransactionGuidList.
            IQueryable<LatestReceiptModel> responseReceipt = _receipt.GetLatestReceiptsFromTransactionByUserId(userId, dt).AsQueryable();
            IQueryable<LatestReceiptModel> updatedReceipt = _receipt.GetUpdatedReceiptsFromTransactionByUserId(userId, dt, receiptsModel.TransactionGuidList).AsQueryable();

            ReceiptListsModel returnValues = new ReceiptListsModel();

            returnValues.LatestReceipts = responseReceipt;
            returnValues.UpdatedReceipts = updatedReceipt;

            return returnValues;
        }

        /// <summary>
        /// Aborts the transaction, frees the pump, kills authorization sessions.
        /// </summary>
        /// <returns>BusinessLayer.StatusAbortTransactionModel</returns>
        [HttpGet]
        [CookieAuthorize]
        public async Task<StatusAbortTransactionModel> AbortTransaction()
        {
            #region Authenticate
            // Same session check, logged under the AbortTransaction label.
            var cleanToken = HttpContext.Current.Request.Headers["Cookie"].Split('=')[1].Split(';', ',')[0];
            var userLoggedIn = _user.GetUserLoggedIn();
            var session = _user.GetUserMobileSession(userLoggedIn.Id);
            if(session == null || session.Token != cleanToken || session.ExpirationTime < DateTime.Now)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("AID: " + this.newAid + "  Filling/AbortTransaction");
                Log.WebAPI.Error("AID: " + this.newAid + "  The session for the given token has expired");
                throw new HttpResponseException(HttpStatusCode.Unauthorized);
            }
            #endregion
            string aid = session.AID;

            MPPAServicesClient mppaServices = new MPPAServicesClient();
            {
                StatusAbortTransactionModel responseStatus = new StatusAbortTransactionModel();

                try
                {
                    string username = this.User.Identity.Name;
                    UserModel user = _user.GetUserInfoByUsername(username);
                    CardModel card = _card.GetCardByUserId(user.Id);

                    _activeTransactionStatusClass = new ActiveTransactionStatusClass(new MPPAEntities());
                    TransactionActiveStatu transactionStatus = _activeTransactionStatusClass.GetActiveTransaction(user.Id);
                    // Code 1008: nothing to abort.
                    if (transactionStatus == null)
                    {
                        responseStatus.Status = ResponseStatusEnum.Failed.ToString();
                        responseStatus.Code = "1008";

                        Log.Socket.Error("-----------------------------------------------");
                        Log.Socket.Error("AID: " + aid + "  Abort Transaction");
                        Log.Socket.Error("AID: " + aid + "  No active transactions were found for the user:" + username);
                    }
                    else
                    {
                        var station = _station.GetStationByCardAcceptorId(transactionStatus.CardAcceptorID);
                        // VELTATRO aborts are handled only in the database, without a server call.
                        // The transaction record is updated by its guid, the active row is
                        // removed, and the call answers success with "0000".
                        if (station.Protocol == "VELTATRO")
                        {
                            _activeTransactionStatusClass.UpdateTransaction(transactionStatus.TransactionGuid);
                            _activeTransactionStatusClass.DeleteActiveTransaction(user.Id);

                            responseStatus.Status = ResponseStatusEnum.Success.ToString();
                            responseStatus.Code = "0000";

                            Log.Socket.Info("-----------------------------------------------");
                            Log.Socket.Info("AID: " + aid + "  Abort Transaction");
                            Log.Socket.Info("AID: " + aid + "  User:" + username);
                            Log.Socket.Info("AID: " + aid + "  User Mandator:" + (user.MandatorGuid == Guid.Empty ? "Guest" : user.MandatorName));
                            Log.Socket.Info("AID: " + aid + "  Response Status:" + responseStatus.Status);
                            Log.Socket.Info("AID: " + aid + "  Response Status Code:" + responseStatus.Code);
                            Log.Socket.Info("AID: " + aid + "  Transaction Guid:" + transactionStatus.TransactionGuid);
                        }
                        else
                        {
                            // An abort is sent only before TRIGGER_PULLED, COMPLETED or
                            // RECEIPT_RECEIVED. In those three states the call fails with the
                            // stored action code or 1026.
                            if (transactionStatus.Status != TransactionStatusEnum.TRIGGER_PULLED.ToString() && transactionStatus.Status != TransactionStatusEnum.COMPLETED.ToString() && transactionStatus.Status != TransactionStatusEnum.RECEIPT_RECEIVED.ToString())
                            {
                                ResponseStatus serverResponseStatus = new ResponseStatus();
                                try
                                {
                                    // For a VIN card the CarEWallet transaction is stopped first,
                                    // using the stored CeW transaction id, and the server is then
                                    // told of the abort. If the stop throws, the server call is
                                    // skipped and the reply is 1046.
                                    if (card != null && card.VIN != null)
                                    {
                                        CarEWalletController cewC = new CarEWalletController();
                                        var model = new com.selvenex.services.mppa.businessLayer.Models.Models.CarEWalletStopTransactionModel();
                                        model.business_transaction_id = transactionStatus.CeWTransactionID;
                                        cewC.CarEWalletStopTransaction(model);
                                        Log.WebAPI.Debug("CarEWallet : Abort Case");
                                        serverResponseStatus = await mppaServices.CeWAbortTransactionMobileAsync(user.Id);
                                        Log.WebAPI.Debug("CarEWallet : Abort Case after receiving the response from Server " + serverResponseStatus.Status.ToString() ) ;
                                    }
                                    else serverResponseStatus = await mppaServices.AbortTransactionAsync(user.Id, transactionStatus.CardAcceptorID, transactionStatus.WorkstationID, transactionStatus.PumpNumber ?? 0);
                                }
                                catch (Exception ex)
                                {
                                    responseStatus.Code = "1046";
                                    responseStatus.Status = ResponseStatusEnum.Failed.ToString();
                                    Log.Socket.Info("There was an exception when sending message to the server at Abort transaction" + ex.Message);
                                }
                                // A 1046 failure is kept; otherwise the server's answer is copied.
                                // A refusal from the server is logged at Info level with a note
                                // that the abort was refused.
                                responseStatus.Status = responseStatus.Code == "1046" ? responseStatus.Status : serverResponseStatus.Status.ToString();
                                responseStatus.Code = responseStatus.Code == "1046" ? responseStatus.Code : serverResponseStatus.Code;

                                if (responseStatus.Status == ResponseStatusEnum.Success.ToString())
                                {
                                    Log.Socket.Info("-----------------------------------------------");
                                    Log.Socket.Info("AID: " + aid + "  Abort Transaction");
                                    Log.Socket.Info("AID: " + aid + "  User:" + username);
                                    Log.Socket.Info("AID: " + aid + "  User Mandator:" + (user.MandatorGuid == Guid.Empty ? "Guest" : user.MandatorName));
                                    Log.Socket.Info("AID: " + aid + "  Response Status:" + responseStatus.Status);
                                    Log.Socket.Info("AID: " + aid + "  Response Status Code:" + responseStatus.Code);
                                    Log.Socket.Info("AID: " + aid + "  Transaction Guid:" + transactionStatus.TransactionGuid);
                                }
                                else
                                {
                                    Log.Socket.Info("-----------------------------------------------");
                                    Log.Socket.Info("AID: " + aid + "  Abort Transaction");
                                    Log.Socket.Info("AID: " + aid + "  " + "Abort operation failed. The OPT refused Abort transaction request.");
                                    Log.Socket.Info("AID: " + aid + "  User:" + username);
                                    Log.Socket.Info("AID: " + aid + "  User Mandator:" + (user.MandatorGuid == Guid.Empty ? "Guest" : user.MandatorName));
                                    Log.Socket.Info("AID: " + aid + "  Response Status:" + responseStatus.Status);
                                    Log.Socket.Info("AID: " + aid + "  Response Status Code:" + responseStatus.Code);
                                    Log.Socket.Info("AID: " + aid + "  Transaction Guid:" + transactionStatus.TransactionGuid);
                                }
                            }
                            else
                            {
                                responseStatus.Status = ResponseStatusEnum.Failed.ToString();
                                responseStatus.Code = transactionStatus.ActionCode == null ? "1026" : transactionStatus.ActionCode;

                                Log.Socket.Error("-----------------------------------------------");
                                Log.Socket.Error("AID: " + aid + "  Abort Transaction");
                                Log.Socket.Error("AID: " + aid + "  Transaction status doesn't allow abort operation");
                                Log.Socket.Error("AID: " + aid + "  Response Status:" + responseStatus.Status);
                                Log.Socket.Error("AID: " + aid + "  Response Status Code:" + responseStatus.Code);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.WebAPI.Error("-----------------------------------------------");
                    Log.WebAPI.Error("AID: " + aid + "  Filling/AbortTransaction");
                    Log.WebAPI.Error("AID: " + aid + "  Error at AbortTransaction Service.");
                    // Unexpected failures are logged with the session AID and rethrown.
                    throw e;
                }

                return responseStatus;
            }
        }

        [HttpPost]
        [CookieAuthorize]
        public async Task<StatusReserveIndoorModel> ReserveIndoor([FromBody]ReserveIndoorModel reserveIndoorModel)
        {
            #region Authenticate
            // Same session check. The log label reuses AbortTransaction.
            var cleanToken = HttpContext.Current.Request.Headers["Cookie"].Split('=')[1].Split(';', ',')[0];
            var userLoggedIn = _user.GetUserLoggedIn();
            var session = _user.GetUserMobileSession(userLoggedIn.Id);
            if(session == null || session.Token != cleanToken || session.ExpirationTime < DateTime.Now)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("AID: " + this.newAid + "  Filling/AbortTransaction");
                Log.WebAPI.Error("AID: " + this.newAid + "  The session for the given token has expired");
                throw new HttpResponseException(HttpStatusCode.Unauthorized);
            }
            #endregion
            string aid = session.AID;

            StatusReserveIndoorModel responseStatus = new StatusReserveIndoorModel();

            try
            {
                string username = this.User.Identity.Name;
                UserModel user = _user.GetUserInfoByUsername(username);

                CardModel card = _card.GetCardByUserId(user.Id);
                var isPSP = _session.IsPSP(user.Id);

                // Same card rules as ReservePump: 1001 without a card unless PSP, and 1041 for an
                // inactive card. The log label reuses "Reserve Pump".
                if (card == null && !isPSP)
                {
                    responseStatus.Status = ResponseStatusEnum.Failed.ToString();
                    responseStatus.Code = "1001";

                    Log.Socket.Error("-----------------------------------------------");
                    Log.Socket.Error("AID: " + aid + "  Reserve Pump");
                    Log.Socket.Error("AID: " + aid + "  Response Status:" + responseStatus.Status);
                    Log.Socket.Error("AID: " + aid + "  Response Status Code:" + responseStatus.Code);

                    return responseStatus;
                }

                if (card != null)
                {
                    if (!card.IsActive)
                    {
                        responseStatus.Status = ResponseStatusEnum.Failed.ToString();
                        responseStatus.Code = "1041";

                        Log.Socket.Error("-----------------------------------------------");
                        Log.Socket.Error("AID: " + aid + "  Reserve Pump");
                        Log.Socket.Error("AID: " + aid + "  Response Status:" + responseStatus.Status);
                        Log.Socket.Error("AID: " + aid + "  Response Status Code:" + responseStatus.Code);

                        return responseStatus;
                    }
                }

                _activeTransactionStatusClass = new ActiveTransactionStatusClass(new MPPAEntities());
                // An existing active row decides whether a recent indoor reservation can be
                // resumed or a new one has to be requested.
                var activeTransactionStatus = _activeTransactionStatusClass.GetActiveTransaction(user.Id);

                IndoorResponseStatus serverResponseStatus = new IndoorResponseStatus();
                if (activeTransactionStatus != null)
                {
                    // An INDOOR_RESERVED row is resumed when it was requested no more than 150
                    // seconds ago, measured against DateTime.UtcNow, so the stored time is read as
                    // UTC. For example, 100 seconds returns the old match code with "000" and no
                    // server call; 200 seconds requests a new reservation. The cast needs
                    // ReservePumpRequestTime to be set.
                    if (activeTransactionStatus.Status == TransactionStatusEnum.INDOOR_RESERVED.ToString() && (DateTime.UtcNow - (DateTime)activeTransactionStatus.ReservePumpRequestTime).TotalSeconds <= 150)
                    {
                        responseStatus.Code = "000";
                        responseStatus.Status = ResponseStatusEnum.Success.ToString();
                        responseStatus.TransactionMatchCode = activeTransactionStatus.TransactionMatchCode;

                        Log.WebAPI.Error("-----------------------------------------------");
                        Log.WebAPI.Error("AID: " + aid + "  Filling/ReserveIndoor");
                        Log.WebAPI.Error("AID: " + aid + "  There is an existing indoor transaction for this user and it will be resumed.");

                    }
                    else
                    {
                        MPPAServicesClient mppaServices = new MPPAServicesClient();
                        try
                        {
                            // Rows in any other state, or older than the limit, lead to a new
                            // indoor reservation at the given acceptor and station. The last
                            // argument is null.
                            serverResponseStatus = await mppaServices.ReserveIndoorAsync(user.Id, reserveIndoorModel.CardAcceptorID, reserveIndoorModel.StationGuid, null);
                        }
                        catch (Exception ex)
                        {
                            responseStatus.Code = "1046";
                            responseStatus.Status = ResponseStatusEnum.Failed.ToString();
                            Log.Socket.Info("There was an exception when sending message to the server at Reserve indoor" + ex.Message);
                        }
                        // Server fields, including the new match code, are copied only when the
                        // call did not throw.
                        if (responseStatus.Code != "1046")
                        {
                            responseStatus.Code = serverResponseStatus.Code;
                            responseStatus.Status = serverResponseStatus.Status.ToString();
                            responseStatus.TransactionMatchCode = serverResponseStatus.TransactionMatchCode;
                        }

                        Log.WebAPI.Error("-----------------------------------------------");
                        Log.WebAPI.Error("AID: " + aid + "  Filling/ReserveIndoor");
                        Log.WebAPI.Error("AID: " + aid + "  There is an existing indoor transaction for this user but expired. A new transaction will be created.");
                    }
                }
                else
                {
                    // With no active row, a new indoor reservation is requested in the same way.
                    MPPAServicesClient mppaServices = new MPPAServicesClient();
                    try
                    {
                        serverResponseStatus = await mppaServices.ReserveIndoorAsync(user.Id, reserveIndoorModel.CardAcceptorID, reserveIndoorModel.StationGuid, null);
                    }
                    catch (Exception ex)
                    {
                        responseStatus.Code = "1046";
                        responseStatus.Status = ResponseStatusEnum.Failed.ToString();
                        Log.Socket.Info("There was an exception when sending message to the server at Reserve indoor" + ex.Message);
                    }
                    if (responseStatus.Code != "1046")
                    {
                        responseStatus.Code = serverResponseStatus.Code;
                        responseStatus.Status = serverResponseStatus.Status.ToString();
                        responseStatus.TransactionMatchCode = serverResponseStatus.TransactionMatchCode;
                    }
                }
            }
            catch (Exception e)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("AID: " + aid + "  Filling/AbortTransaction");
                Log.WebAPI.Error("AID: " + aid + "  Error at AbortTransaction Service.");
                // Unexpected failures are logged and rethrown. The labels reuse the
                // AbortTransaction names.
                throw e;
            }

            return responseStatus;
        }

        [HttpPost]
        [CookieAuthorize]
        public async Task<VeltatroResponseModel> StartVeltatroSession([FromBody]VeltatroSessionModel sessionModel)
        {
            VeltatroResponseModel responseStatus = new VeltatroResponseModel();

            #region Authenticate
            // Same session check, logged under the VELTATRO session label.
            var cleanToken = HttpContext.Current.Request.Headers["Cookie"].Split('=')[1].Split(';', ',')[0];
            var userLoggedIn = _user.GetUserLoggedIn();
            var session = _user.GetUserMobileSession(userLoggedIn.Id);
            if(session == null || session.Token != cleanToken || session.ExpirationTime < DateTime.Now)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("AID: " + this.newAid + "  Start VELTATRO Session");
                Log.WebAPI.Error("AID: " + this.newAid + "  The session for the given token has expired");
                throw new HttpResponseException(HttpStatusCode.Unauthorized);
            }
            #endregion
            string aid = session.AID;

            try
            {
                string username = this.User.Identity.Name;
                UserModel user = _user.GetUserInfoByUsername(username);
                CardModel card = _card.GetCardByUserId(user.Id);
                var isPSP = _session.IsPSP(user.Id);

                // Same card rules as ReservePump: 1001 without a card unless PSP, and 1041 for an
                // inactive card.
                if (card == null && !isPSP)
                {
                    responseStatus.Status = ResponseStatusEnum.Failed.ToString();
                    responseStatus.Code = "1001";

                    Log.Socket.Error("-----------------------------------------------");
                    Log.Socket.Error("AID: " + aid + "  Start VELTATRO Session");
                    Log.Socket.Error("AID: " + aid + "  Response Status:" + responseStatus.Status);
                    Log.Socket.Error("AID: " + aid + "  Response Status Code:" + responseStatus.Code);

                    return responseStatus;
                }

                if (card != null)
                {
                    if (!card.IsActive)
                    {
                        responseStatus.Status = ResponseStatusEnum.Failed.ToString();
                        responseStatus.Code = "1041";

                        Log.Socket.Error("-----------------------------------------------");
                        Log.Socket.Error("AID: " + aid + "  Start VELTATRO Session");
                        Log.Socket.Error("AID: " + aid + "  Response Status:" + responseStatus.Status);
                        Log.Socket.Error("AID: " + aid + "  Response Status Code:" + responseStatus.Code);

                        return responseStatus;
                    }
                }

                ResponseStatus serverResponseStatus = new ResponseStatus();

                MPPAServicesClient mppaServices = new MPPAServicesClient();
                try
                {
                    // The app's TSNumber is passed as card acceptor id and its AuthToken takes the
                    // place of the thumbprint that ReservePump passes. The pump is -1 and the
                    // amount "0".
                    serverResponseStatus = mppaServices.StartVeltatroSession(sessionModel.TSNumber, sessionModel.AuthToken, user.Id, -1, "0");
                    responseStatus.Code = serverResponseStatus.Code;
                    responseStatus.Status = serverResponseStatus.Status.ToString();

                    // The station lookup and logging run inside the same handler as the server
                    // call. A null station or other failure here replaces a successful reply with
                    // 1046.
                    var station = _station.GetStationByCardAcceptorId(sessionModel.TSNumber);
                    Log.Socket.Info("-----------------------------------------------");
                    Log.Socket.Info("AID: " + aid + "  Start Veltatro Session");
                    Log.Socket.Info("AID: " + aid + "  User:" + username);
                    Log.Socket.Info("AID: " + aid + "  User Mandator:" + (user.MandatorGuid == Guid.Empty ? "Guest" : user.MandatorName));
                    if (card != null)
                    {
                        Log.Socket.Info("AID: " + aid + "  PAN:" + card.PAN);
                    }
                    Log.Socket.Info("AID: " + aid + "  Station Name:" + station.Name);
                    Log.Socket.Info("AID: " + aid + "  Station Mandator:" + station.MandatorName);
                    Log.Socket.Info("AID: " + aid + "  Card Acceptor ID:" + station.CardAcceptorID);
                    Log.Socket.Info("AID: " + aid + "  Response Status:" + responseStatus.Status);
                    Log.Socket.Info("AID: " + aid + "  Response Status Code:" + responseStatus.Code);
                }
                catch (Exception ex)
                {
                    responseStatus.Code = "1046";
                    responseStatus.Status = ResponseStatusEnum.Failed.ToString();
                    Log.Socket.Info("There was an exception when sending message to the server at Start Session " + ex.Message);
                }

                // Returns the server's status and code, or 1046.
                return responseStatus;
            }
            catch (Exception e)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("AID: " + aid + "  Start VELTATRO Session");
                Log.WebAPI.Error("AID: " + aid + "  Error at starting the session.");
                // Rethrows failures outside the server handler, such as a failed user or card
                // lookup.
                throw e;
            }
        }

        [HttpPost]
        [CookieAuthorize]
        public async Task<VeltatroResponseModel> SendVeltatroPayment([FromBody]VeltatroPaymentModel paymentModel)
        {
            VeltatroResponseModel responseStatus = new VeltatroResponseModel();

            #region Authenticate
            // Same session check, logged under the VELTATRO payment label.
            var cleanToken = HttpContext.Current.Request.Headers["Cookie"].Split('=')[1].Split(';', ',')[0];
            var userLoggedIn = _user.GetUserLoggedIn();
            var session = _user.GetUserMobileSession(userLoggedIn.Id);
            if(session == null || session.Token != cleanToken || session.ExpirationTime < DateTime.Now)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("AID: " + this.newAid + "  Send VELTATRO Payment");
                Log.WebAPI.Error("AID: " + this.newAid + "  The session for the given token has expired");
                throw new HttpResponseException(HttpStatusCode.Unauthorized);
            }
            #endregion
            string aid = session.AID;

            try
            {
                string username = this.User.Identity.Name;
                UserModel user = _user.GetUserInfoByUsername(username);
                CardModel card = _card.GetCardByUserId(user.Id);
                var isPSP = _session.IsPSP(user.Id);

                // Same card rules as the other reservation endpoints.
                if (card == null && !isPSP)
                {
                    responseStatus.Status = ResponseStatusEnum.Failed.ToString();
                    responseStatus.Code = "1001";

                    Log.Socket.Error("-----------------------------------------------");
                    Log.Socket.Error("AID: " + aid + "  Send VELTATRO Payment");
                    Log.Socket.Error("AID: " + aid + "  Response Status:" + responseStatus.Status);
                    Log.Socket.Error("AID: " + aid + "  Response Status Code:" + responseStatus.Code);

                    return responseStatus;
                }

                if (card != null)
                {
                    if (!card.IsActive)
                    {
                        responseStatus.Status = ResponseStatusEnum.Failed.ToString();
                        responseStatus.Code = "1041";

                        Log.Socket.Error("-----------------------------------------------");
                        Log.Socket.Error("AID: " + aid + "  Send VELTATRO Payment");
                        Log.Socket.Error("AID: " + aid + "  Response Status:" + responseStatus.Status);
                        Log.Socket.Error("AID: " + aid + "  Response Status Code:" + responseStatus.Code);

                        return responseStatus;
                    }
                }

                ResponseStatus serverResponseStatus = new ResponseStatus();

                try
                {
                    MPPAServicesClient mppaServices = new MPPAServicesClient();
                        try
                        {
                            // The payment is sent for the pump number in the request with a null
                            // PIN, unlike the VELTATRO branch of AuthorizeCard, which forwards the
                            // user's PIN.
                            serverResponseStatus = mppaServices.SendVeltatroPayment(paymentModel.PumpNo, user.Id, null);
                            responseStatus.Code = serverResponseStatus.Code;
                            responseStatus.Status = serverResponseStatus.Status.ToString();

                            // As in StartVeltatroSession, a failed station lookup after a
                            // successful server reply turns the result into 1046.
                            var station = _station.GetStationByCardAcceptorId(paymentModel.TSNumber);
                            Log.Socket.Info("-----------------------------------------------");
                            Log.Socket.Info("AID: " + aid + "  Start Veltatro Payment");
                            Log.Socket.Info("AID: " + aid + "  User:" + username);
                            Log.Socket.Info("AID: " + aid + "  User Mandator:" + (user.MandatorGuid == Guid.Empty ? "Guest" : user.MandatorName));
                            if (card != null)
                            {
                                Log.Socket.Info("AID: " + aid + "  PAN:" + card.PAN);
                            }
                            Log.Socket.Info("AID: " + aid + "  Station Name:" + station.Name);
                            Log.Socket.Info("AID: " + aid + "  Station Mandator:" + station.MandatorName);
                            Log.Socket.Info("AID: " + aid + "  Card Acceptor ID:" + station.CardAcceptorID);
                            Log.Socket.Info("AID: " + aid + "  Response Status:" + responseStatus.Status);
                            Log.Socket.Info("AID: " + aid + "  Response Status Code:" + responseStatus.Code);
                            Log.Socket.Info("AID: " + aid + "  Transaction Guid:" + responseStatus.TransactionGuid);
                        }
                        catch (Exception ex)
                        {
                            responseStatus.Code = "1046";
                            responseStatus.Status = ResponseStatusEnum.Failed.ToString();
                            Log.Socket.Info("There was an exception when sending message to the server at VELTATRO Payment " + ex.Message);
                        }


                }
                catch (Exception ex)
                {
                    // The inner handler already catches everything from the call and logging, so
                    // this 1030 path is reached only if building the client fails.
                    responseStatus.Code = "1030";
                    responseStatus.Status = ResponseStatusEnum.Failed.ToString();
                    Log.WebAPI.Error(ex.Message);
                }


                return responseStatus;
            }
            catch (Exception e)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("AID: " + aid + "  Send VELTATRO Payment");
                Log.WebAPI.Error("AID: " + aid + "  Error at VELTATRO Payment.");
                // Failures before the payment call, such as the user or card lookup, are logged
                // and rethrown.
                throw e;
            }
        }

        [HttpPost]
        [CookieAuthorize]
        public ResponseObject ConnectionTestToHost([FromBody]com.selvenex.services.mppa.businessLayer.Models.Models.ConnectionTestModel connModel)
        {
            MPPAEntities context = new MPPAEntities();
            // A local UserClass hides the _user field for this method. It checks the website
            // session of the logged-in admin before the permission check.
            UserClass _user = new UserClass(new MPPAEntities());
            UserModel admin = _user.GetUserLoggedIn();
            Assets.Utils.CheckSessionValidity(_user, admin);

            // Only global admins may test host connections; everyone else gets 403 after a log
            // entry with their name and id.
            if (!admin.IsGlobalAdmin)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Fillig/ConnectionTestToHost");
                Log.WebAPI.Error(string.Format("Invalid permissions for user: {0}- {1}", admin.UserName, admin.Id));
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            ResponseObject response = new ResponseObject();
            ConnectionResponse serviceResponse = new ConnectionResponse();

            try
            {
                MPPAServicesClient mppaClient = new MPPAServicesClient();
                // The test sends the host guid, track and amount to the server. Any status other
                // than failure is reported as Success true, and the server's message is passed
                // through in both cases.
                serviceResponse = mppaClient.ConnectToHost(connModel.HostGuid, connModel.Track, connModel.Amount);

                if (serviceResponse.Status == ResponseEnum.failure)
                {
                    response.Success = false;
                    response.Message = serviceResponse.Message;
                }
                else
                {
                    response.Success = true;
                    response.Message = serviceResponse.Message;
                }

                return response;
            }
            catch (Exception ex)
            {
                response.Success = false;
                // If the client call throws, the message returned is a fixed key string and not
                // the exception text. The exception text is written to the WebAPI log.
                response.Message = "hosts.UnableToConnectToMppaServer";
                Log.WebAPI.Error(ex.Message);
                return response;
            }
        }

        #endregion
        
        #endregion

        private static MPPAEntities db = new MPPAEntities();

    }
}
