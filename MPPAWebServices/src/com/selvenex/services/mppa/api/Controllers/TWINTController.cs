/*
 * Runs the TWINT payment flow for fuel pumps as ASP.NET Web API endpoints. It also has two
 * back-office actions: enrolling a cash register and exporting station QR codes. The TWINT server
 * calls CheckinNotify, which creates a web shop session and returns a check-in URL. The browser
 * then posts that session id to SaveSessionToContext, which stores it in the ASP_COOKIE cookie.
 * Later calls read HttpContext.Current.User.Identity.Name and look it up as a TWINTSession's
 * WebShopSessionID (ReservePump, StartOrder, GetStationDetails, ActiveTransactionStatus) or
 * ReceiptSessionID (receipt endpoints). ReservePump writes the session's PairingID onto the
 * transaction, and the PDF export later checks it, so a receipt can only be exported after a
 * reservation made in the same pairing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using System.Security.Principal;
using System.Web.Configuration;
using System.IO;
using com.selvenex.services.mppa.businessLayer.Models;
using com.selvenex.services.mppa.businessLayer.Models.MPPAServer;
using com.selvenex.services.mppa.datamodel;
using com.selvenex.services.mppa.businessLayer.Models.BusinessLogic;
using com.selvenex.services.mppa.businessLayer.Models.Models;
using com.selvenex.services.mppa.api.Models;
using com.selvenex.services.mppa.api.Assets;
using log4net;
using log4net.Util;
using com.selvenex.services.mppa.logger;
using System.Data.Entity;
using System.Diagnostics;
using System.Net;
using StatusAbortTransactionModel = com.selvenex.services.mppa.businessLayer.Models.StatusAbortTransactionModel;

namespace com.selvenex.services.mppa.api.Controllers
{
    /// <summary>
    /// Web API creates a new controller instance for each request by default, so the fields below
    /// are rebuilt per request and share no state between requests.
    /// </summary>
    public class TWINTController : ApiController
    {
        /// <summary>
        /// Each helper class gets its own MPPAEntities context, separate from db. Entities loaded
        /// through a helper are not tracked by db, and db.SaveChanges does not persist changes made
        /// to them.
        /// </summary>
        private TWINTClass _twint = new TWINTClass(new MPPAEntities());
        private StationClass _station = new StationClass(new MPPAEntities());
        private TerminalClass _terminal = new TerminalClass(new MPPAEntities());
        private ActiveTransactionStatusClass _activeTransactionStatusClass = new ActiveTransactionStatusClass(new MPPAEntities());

        /// <summary>
        /// The context used for the direct queries in this controller. It is the only one whose
        /// SaveChanges is called here, in StartOrder and ReservePump.
        /// </summary>
        private MPPAEntities db = new MPPAEntities();

        /// <summary>
        /// Save the session obtain in the JS into context
        /// </summary>
        /// <param name="twintSession">TWINT Session Model</param>
        /// <returns></returns>
        [System.Web.Http.Route("api/SaveSessionToContext")]
        [System.Web.Http.HttpPost]
        public IHttpActionResult SaveSessionToContext([System.Web.Http.FromBody]TWINTSessionModel twintSession)
        {
            ResponseObject responseObject = new ResponseObject();
            // FirstOrDefault yields null when no session row has this WebShopSessionID, and the
            // check below then refuses the request.
            TWINTSession currentSession = db.TWINTSessions.Where(s => s.WebShopSessionID == twintSession.SessionId).FirstOrDefault();

            // A session counts as expired once ExpirationWebShopTime is earlier than
            // DateTime.UtcNow. The stored time is compared against UTC, so it must be a UTC value
            // for the check to hold.
            if (currentSession == null || currentSession.ExpirationWebShopTime < DateTime.UtcNow)
            {
                return Unauthorized();
            }

            try
            {
                // The cookie holds the raw session id and has no Expires value, so the browser
                // keeps it only for the browsing session. Both save methods write the same cookie
                // name, so the later call replaces the earlier value.
                HttpCookie authenticationCookie = new HttpCookie("ASP_COOKIE");
                authenticationCookie.Value = twintSession.SessionId;
                HttpContext.Current.Response.Cookies.Add(authenticationCookie);
                responseObject.Success = true;
                return Ok(responseObject);
            }
            catch (Exception ex)
            {
                // Failures still return HTTP 200, with Success false in the body, so callers must
                // inspect Success rather than the status code.
                Log.Socket.Debug("TWINT - There was an exception when adding the session to context:" + ex.Message);
                responseObject.Success = false;
                return Ok(responseObject);
            }
        }

        /// <summary>
        /// Save the session obtain in the JS into context
        /// </summary>
        /// <param name="twintReceiptSession">TWINT Session Model</param>
        /// <returns></returns>
        [System.Web.Http.Route("api/SaveReceiptSessionToContext")]
        [System.Web.Http.HttpPost]
        public IHttpActionResult SaveReceiptSessionToContext([System.Web.Http.FromBody]TWINTSessionModel twintReceiptSession)
        {
            ResponseObject responseObject = new ResponseObject();
            // Same flow as SaveSessionToContext, but the id is matched against ReceiptSessionID
            // and checked against ExpirationReceiptTime. This is the id StartOrder puts into the
            // notification URL.
            TWINTSession currentSession = db.TWINTSessions.Where(s => s.ReceiptSessionID == twintReceiptSession.SessionId).FirstOrDefault();

            if (currentSession == null || currentSession.ExpirationReceiptTime < DateTime.UtcNow)
            {
                return Unauthorized();
            }

            try
            {
                HttpCookie authenticationCookie = new HttpCookie("ASP_COOKIE");
                authenticationCookie.Value = twintReceiptSession.SessionId;
                HttpContext.Current.Response.Cookies.Add(authenticationCookie);
                responseObject.Success = true;
                return Ok(responseObject);
            }
            catch (Exception ex)
            {
                Log.Socket.Debug("TWINT - There was an exception when adding the receipt session to context:" + ex.Message);
                responseObject.Success = false;
                return Ok(responseObject);
            }
        }

        /// <summary>
        /// Enroll Cash Register to POS
        /// </summary>
        /// <param name="enrollCashModel">EnrollCashRegisterModel Model</param>
        /// <returns></returns>
        [App_Start.CookieAuthorize]
        [System.Web.Http.HttpPost]
        public IHttpActionResult EnrollCashRegister([System.Web.Http.FromBody]EnrollCashRegisterModel enrollCashModel)
        {
            ResponseObject responseObject = new ResponseObject();
            UserModel userLoggedIn;
            UserClass userClass = new UserClass(new MPPAEntities());
            // The logged-in back-office user is resolved and passed to CheckSessionValidity before
            // the body is validated.
            userLoggedIn = userClass.GetUserLoggedIn();
            Utils.CheckSessionValidity(userClass, userLoggedIn);
            // Each binding or validation error is logged one per line before the 400 is returned,
            // so the log shows every failing field, not just the first.
            if (!ModelState.IsValid)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("TWINT/EnrollCashRegister");
                Log.WebAPI.Error("Invalid ModelState");
                foreach (System.Web.Http.ModelBinding.ModelState modelState in ModelState.Values)
                {
                    foreach (System.Web.Http.ModelBinding.ModelError error in modelState.Errors)
                    {
                        Log.WebAPI.Error(error.ErrorMessage);
                    }
                }
                return BadRequest(ModelState);
            }

            try
            {
                MPPAServer.MPPAServicesClient twintClient = new MPPAServer.MPPAServicesClient();

                // The MPPA server performs the enrollment for this merchant and card acceptor
                // pair; this method only maps its reply.
                ResponseStatus serverResponse = twintClient.EnrollCashRegister(enrollCashModel.MerchantId, enrollCashModel.CardAcceptorId);

                // The enums are compared through their string names. Any status other than
                // failure, including values not checked for here, is reported as success.
                if (serverResponse.Status.ToString() == MPPAServer.ResponseEnum.failure.ToString())
                {
                    responseObject.Success = false;
                    // Message carries dotted keys rather than display text, and the same failure
                    // key is used for a server failure and for an exception.
                    responseObject.Message = "stations.FailedEnrollCashRegister";
                }
                else
                {
                    responseObject.Success = true;
                    responseObject.Message = "stations.SuccessEnrollCashRegister";
                }
                return Ok(responseObject);
            }
            catch (Exception ex)
            {
                responseObject.Success = false;
                responseObject.Message = "stations.FailedEnrollCashRegister";
                Log.Socket.Info("TWINT - There was an exception when sending message to the server at Enroll Cash Register " + ex.Message);
                return Ok(responseObject);
            }
        }


        #region CheckinNotify
        /// <summary>
        /// Get notified by server when the customer scan the QRCode in POS and has to redirect to ConsumerApp
        /// </summary>
        /// <returns></returns>
        [App_Start.TWINTAuthorization]
        [System.Web.Http.Route("api/v2/twint/terminals/{terminalExternalId}/checkin")]
        [System.Web.Http.HttpPost]
        public IHttpActionResult CheckinNotify([System.Web.Http.FromBody]CheckinNotifyModel checkin, String terminalExternalId)
        {
            Log.WebAPI.Debug("TWINT - Checkin NotifyRequest");
            Log.WebAPI.Debug("QrCode: " + checkin.code);
            Log.WebAPI.Debug("MerchantAliasId: " + checkin.merchantAliasId);
            Log.WebAPI.Debug("PairingUuid: " + checkin.pairingUuid);
            Log.WebAPI.Debug("TerminalExternalId: " + terminalExternalId);
            // Only the first loyalty entry is logged even when the request carries several.
            if (checkin.loyalty != null && checkin.loyalty.Any())
            {
                Log.WebAPI.Debug("Loyalty Program: " + checkin.loyalty.FirstOrDefault().program);
                Log.WebAPI.Debug("Loyalty Reference: " + checkin.loyalty.FirstOrDefault().reference);
                Log.WebAPI.Debug("Loyalty Reference Description: " + checkin.loyalty.FirstOrDefault().extendedReferenceDescription);
            }

            CheckinResponse checkResponse = new CheckinResponse();
            String code = null;

            if (!ModelState.IsValid)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("TWINT/CheckinNotify");
                Log.WebAPI.Error("Invalid ModelState");
                foreach (System.Web.Http.ModelBinding.ModelState modelState in ModelState.Values)
                {
                    foreach (System.Web.Http.ModelBinding.ModelError error in modelState.Errors)
                    {
                        Log.WebAPI.Error(error.ErrorMessage);
                    }
                }
                return BadRequest(ModelState);
            }

            // The pairing uuid from the TWINT server is turned into a new web shop session code. A
            // null code aborts the check-in with HTTP 500.
            code = _twint.GenerateWebShopSession(checkin.pairingUuid);
            if (code == null)
            {
                return InternalServerError();
            }

            // The URL is the TWINTWebShopURL setting, then the session code, a slash, and the QR
            // code with each '#' escaped as %23. Without the escape, the browser would treat
            // everything after '#' as a fragment and drop it from the path. Example: code "abc"
            // and QR "X#1" give setting + "abc/X%231".
            checkResponse.checkInUrl = WebConfigurationManager.AppSettings["TWINTWebShopURL"] + code + "/" + checkin.code.Replace("#", "%23");

            Log.WebAPI.Debug("TWINT - Checkin Notify: " + checkResponse.checkInUrl);

            return Ok(checkResponse);
        }
        #endregion

        #region StartOrder
        /// <summary>
        /// Start the order in terminalModal
        /// </summary>
        /// <returns></returns>
        [App_Start.TWINTWebShopSessionAuthorize]
        [System.Web.Http.Route("api/StartOrder")]
        [System.Web.Http.HttpPost]
        public IHttpActionResult StartOrder([System.Web.Http.FromBody]StartOrderModel startOrder)
        {
            StartOrderResponseModel response = new StartOrderResponseModel();

            // Validate ModelState
            if (!ModelState.IsValid)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("TWINT/StartOrder");
                Log.WebAPI.Error("Invalid ModelState");
                foreach (System.Web.Http.ModelBinding.ModelState modelState in ModelState.Values)
                {
                    foreach (System.Web.Http.ModelBinding.ModelError error in modelState.Errors)
                    {
                        Log.WebAPI.Error(error.ErrorMessage);
                    }
                }
                return BadRequest(ModelState);
            }

            // Identity.Name is compared with WebShopSessionID, so the name of the current
            // principal is expected to be the web shop session id.
            IPrincipal session = HttpContext.Current.User;
            TWINTSession dbSession = db.TWINTSessions.Where(s => s.WebShopSessionID == session.Identity.Name).FirstOrDefault();
            if (dbSession == null)
            {
                Log.WebAPI.Debug("TWINT - No session was found for this user.");
                response.Success = false;
                return Ok(response);
            }

            // The station may be null here. It is only dereferenced inside the try below, where a
            // missing station ends in the catch and a Success false reply.
            Station station = db.Stations.Where(s => s.CardAcceptorID == startOrder.CardAcceptorId).FirstOrDefault();

            // The pump must already have a TWINT active transaction for this card acceptor,
            // workstation and pump number, as created by ReservePump. Without it no order is
            // started.
            TransactionActiveStatu transactionActive = db.TransactionActiveStatus
                .Where(t => t.CardAcceptorID == startOrder.CardAcceptorId && t.WorkstationID == startOrder.WorkstationId &&
                    t.PumpNumber == startOrder.PumpNo && t.ThirdParty == "TWINT").FirstOrDefault();

            if (transactionActive == null)
            {
                Log.WebAPI.Debug("TWINT - No active transaction was found for this user.");
                response.Success = false;
                return Ok(response);
            }

            try
            {
                // A receipt session is derived from the web shop session. Its code, not the web
                // shop code, goes into the notification URL, so the receipt pages authorize
                // against ReceiptSessionID.
                string code = _twint.GenerateReceiptSession(dbSession.WebShopSessionID);
                // The notification URL is the web shop base URL, then the receipt code, a slash
                // and the transaction guid.
                String notificationUrl = WebConfigurationManager.AppSettings["TWINTWebShopURL"] + code + "/" + transactionActive.TransactionGuid;

                MPPAServer.MPPAServicesClient twintClient = new MPPAServer.MPPAServicesClient();

                // The order is sent with the station's merchant id, the amount, the session's
                // PairingID and the transaction guid. The guid is rebuilt by formatting and
                // parsing TransactionGuid.
                ResponseStatus serverResponse = twintClient.StratOrder(station.MerchantID, station.CardAcceptorID,
                    startOrder.Amount, dbSession.PairingID, Guid.Parse(transactionActive.TransactionGuid.ToString()), notificationUrl);

                // On a failure reply nothing is written to the database, so the transaction keeps
                // its previous TWINTStartOrderStatus.
                if (serverResponse.Status.ToString() == MPPAServer.ResponseEnum.failure.ToString())
                {
                    response.Success = false;
                    return Ok(response);
                }

                response.Success = true;
                // The server token is returned to the caller in the PairingId field.
                response.PairingId = serverResponse.Token;

                // The token on the session and the STARTED status on the active transaction are
                // saved by one SaveChanges, only after a non-failure reply. Both entities were
                // loaded through db, which is why db can persist them.
                dbSession.Token = serverResponse.Token;
                transactionActive.TWINTStartOrderStatus = "STARTED";
                db.SaveChanges();

                return Ok(response);
            }
            catch (Exception ex)
            {
                response.Success = false;
                Log.Socket.Info("TWINT - There was an exception when sending message to the server at Start Order " + ex.Message);
                return Ok(response);
            }
        }
        #endregion

        #region ReservePump
        /// <summary>
        /// Reserves a pump for TWINT. It refuses when the pump still has an unfinished TWINT
        /// transaction, and on success ties the new transaction to the caller's pairing. Every
        /// outcome is returned as a status object with a Code, except invalid input, which throws
        /// HTTP 400.
        /// </summary>
        [System.Web.Http.HttpPost]
        [App_Start.TWINTWebShopSessionAuthorize]
        [System.Web.Http.Route("api/ReservePumpTWINT")]
        public async Task<StatusReservePumpModelForThirdParty> ReservePump([System.Web.Http.FromBody]ReservePumpModelForTWINT reservePump)
        {
            MPPAServer.MPPAServicesClient mppaServices = new MPPAServer.MPPAServicesClient();
            // Code starts as an empty string so it is never null, even on the path that reaches
            // the outer catch, which sets only Status.
            StatusReservePumpModelForThirdParty responseStatus = new StatusReservePumpModelForThirdParty() { Code = string.Empty };
            TransactionActiveStatu activeTransactionStatus = new TransactionActiveStatu();
            if (!ModelState.IsValid)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("TWINT/ReservePump");
                Log.WebAPI.Error("Invalid ModelState");
                foreach (System.Web.Http.ModelBinding.ModelState modelState in ModelState.Values)
                {
                    foreach (System.Web.Http.ModelBinding.ModelError error in modelState.Errors)
                    {
                        Log.WebAPI.Error(error.ErrorMessage);
                    }
                }
                throw new HttpResponseException(HttpStatusCode.BadRequest);
            }

            try
            {

                ResponseStatus serverResponseStatusOutdoor = new ResponseStatus();
                // The station and terminal are used only for the log lines after the reservation.
                // A null station or terminal throws there and ends in the catch that sets code
                // 1046.
                StationModel station = _station.GetStationByCardAcceptorId(reservePump.CardAcceptorID);
                TerminalModel terminal = _terminal.GetTerminalByPumpAndCardAcceptorId(reservePump.PumpNumber, reservePump.CardAcceptorID);

                // The current TWINT active transaction for this pump, read before reserving to
                // decide whether the pump is free.
                activeTransactionStatus = _activeTransactionStatusClass.GetActiveTransactionForTWINT(reservePump.CardAcceptorID,
                    reservePump.WorkstationID, reservePump.PumpNumber);

                try
                {
                    try
                    {
                        // A pump counts as free when it has no active transaction or its status is
                        // RECEIPT_RECEIVED or ABORTED. Any other status returns code 391 without
                        // contacting the server.
                        if (activeTransactionStatus != null && activeTransactionStatus.Status != TransactionStatusEnum.RECEIPT_RECEIVED.ToString()
                             && activeTransactionStatus.Status != TransactionStatusEnum.ABORTED.ToString())
                        {
                            responseStatus.Status = ResponseStatusEnum.failure.ToString();
                            responseStatus.Code = "391";
                            return responseStatus;
                        }

                        // The fourth argument is passed as null, and "TWINT" names the third party
                        // so the server files the reservation under it.
                        serverResponseStatusOutdoor = mppaServices.ReservePumpAcq(reservePump.CardAcceptorID,
                        reservePump.WorkstationID, reservePump.PumpNumber, null, "TWINT");

                        // A null reply returns code 1044. A non-null reply's Status and Code are
                        // passed through as they are, even when they signal failure.
                        if (serverResponseStatusOutdoor != null)
                        {
                            // The active transaction is read again after the reservation so the
                            // caller gets the guid of the transaction the reservation produced,
                            // not the one checked above.
                            activeTransactionStatus = _activeTransactionStatusClass.GetActiveTransactionForTWINT(reservePump.CardAcceptorID,
                                reservePump.WorkstationID, reservePump.PumpNumber);

                            responseStatus.Status = serverResponseStatusOutdoor.Status.ToString();
                            responseStatus.Code = serverResponseStatusOutdoor.Code;
                            if (activeTransactionStatus != null)
                            {


                                IPrincipal session = HttpContext.Current.User;
                                // The caller's web shop session supplies the PairingID written
                                // onto the transaction. GetExportedTransactionsAsync later uses it
                                // to check that a receipt belongs to the session.
                                TWINTSession dbSession = db.TWINTSessions.Where(s => s.WebShopSessionID == session.Identity.Name).FirstOrDefault();


                                // The Transaction row is loaded through db, so this SaveChanges
                                // persists the pairing id. A missing session or transaction throws
                                // here and ends with code 1046.
                                Transaction transaction = db.Transactions.Where(t => t.Guid == activeTransactionStatus.TransactionGuid).FirstOrDefault();
                                transaction.TWINTPairingId = dbSession.PairingID;
                                db.SaveChanges();

                                responseStatus.TransactionGuid = activeTransactionStatus.TransactionGuid != null ? activeTransactionStatus.TransactionGuid.ToString() : null;
                            }
                        }
                        else
                        {
                            responseStatus.Code = "1044";
                            responseStatus.Status = ResponseStatusEnum.failure.ToString();
                            return responseStatus;
                        }


                        Log.Socket.Info("-----------------------------------------------");
                        Log.Socket.Info("TWINT - Reserve Pump");
                        Log.Socket.Info("Station Name:" + station.Name);
                        Log.Socket.Info("Station Mandator:" + station.MandatorName);
                        Log.Socket.Info("Pump Number:" + reservePump.PumpNumber);
                        Log.Socket.Info("Workstation ID:" + terminal.WorkstationID);
                        Log.Socket.Info("Card Acceptor ID:" + reservePump.CardAcceptorID);
                        Log.Socket.Info("TransactionGuid:" + responseStatus.TransactionGuid);
                        Log.Socket.Info("Response Status:" + responseStatus.Status);
                        Log.Socket.Info("Response Status Code:" + responseStatus.Code);
                    }
                    catch (Exception ex)
                    {
                        // Every exception from the server call through the logging lands here with
                        // code 1046. The 1030 handler below only sees exceptions raised inside
                        // this catch block, and the outermost one only sees failures in the
                        // lookups before the inner try.
                        responseStatus.Code = "1046";
                        responseStatus.Status = ResponseStatusEnum.failure.ToString();
                        Log.Socket.Info("TWINT - There was an exception when sending message to the server at Reserve Pump " + ex.Message);
                        return responseStatus;
                    }
                }
                catch (Exception ex)
                {
                    responseStatus.Code = "1030";
                    responseStatus.Status = ResponseStatusEnum.failure.ToString();
                    Log.WebAPI.Error(ex.Message);
                    return responseStatus;
                }
            }
            catch (Exception)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("TWINT/ReservePump");
                Log.WebAPI.Error("Error at ReservePump Service.");
                responseStatus.Status = ResponseStatusEnum.failure.ToString();
                return responseStatus;
            }

            return responseStatus;
        }


        #endregion


        #region AbortTransaction
        /// <summary>
        /// Take the last active transaction by pump from database and then terminate it.
        /// </summary>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        [App_Start.TWINTWebShopSessionAuthorize]
        [System.Web.Http.Route("api/AbortTWINT")]
        public async Task<StatusAbortTransactionModel> AbortTransaction([System.Web.Http.FromBody] AbortTransactionModelForTWINT abortModel)
        {
            MPPAServer.MPPAServicesClient mppaServices = new MPPAServer.MPPAServicesClient();
            StatusAbortTransactionModel responseStatus = new StatusAbortTransactionModel();

            try
            {
                // The field is replaced by a helper on a fresh context, so the status read below
                // is loaded anew rather than taken from an earlier lookup made by this instance.
                _activeTransactionStatusClass = new ActiveTransactionStatusClass(new MPPAEntities());
                // The guid is only parsed. An unparseable value throws here and goes to the outer
                // catch, which logs it and rethrows, so the caller gets an error response instead
                // of a status object.
                Guid transGuid = Guid.Parse(abortModel.TransactionGuid);
                // The transaction to abort is chosen by card acceptor, workstation and pump, not
                // by the guid in the request.
                TransactionActiveStatu transactionStatus = _activeTransactionStatusClass.GetActiveTransactionForTWINT(abortModel.CardAcceptorId,
                    abortModel.WorkstationId, abortModel.PumpNumber);
                if (transactionStatus == null)
                {
                    responseStatus.Status = ResponseStatusEnum.failure.ToString();
                    // No active TWINT transaction for this pump returns failure with code 1008.
                    responseStatus.Code = "1008";
                }
                else
                {
                    StationModel station = _station.GetStationByCardAcceptorId(abortModel.CardAcceptorId);
                    // Aborting is only forwarded while the status is none of TRIGGER_PULLED,
                    // COMPLETED and RECEIPT_RECEIVED.
                    if (transactionStatus.Status != TransactionStatusEnum.TRIGGER_PULLED.ToString() &&
                        transactionStatus.Status != TransactionStatusEnum.COMPLETED.ToString() &&
                        transactionStatus.Status != TransactionStatusEnum.RECEIPT_RECEIVED.ToString())
                    {
                        // Call Abort Trasaction from OPT trough the MPPA Server
                        ResponseStatus serverResponseStatus = new ResponseStatus();
                        try
                        {
                            // A null pump number is sent as 0. The transaction's own card
                            // acceptor, workstation and guid are used, not the request values.
                            serverResponseStatus = await mppaServices.AbortTransactionAcqAsync(transactionStatus.CardAcceptorID, transactionStatus.WorkstationID,
                                transactionStatus.PumpNumber.HasValue ? transactionStatus.PumpNumber.Value : 0, transactionStatus.TransactionGuid.ToString(), "TWINT");
                        }
                        catch (Exception ex)
                        {
                            responseStatus.Code = "1046";
                            responseStatus.Status = ResponseStatusEnum.failure.ToString();
                            Log.Socket.Info("There was an exception when sending message to the server at Abort transaction" + ex.Message);
                            return responseStatus;
                        }

                        // The server's Status and Code are passed through unchanged. The branches
                        // below differ only in what they log.
                        responseStatus.Status = serverResponseStatus.Status.ToString();
                        responseStatus.Code = serverResponseStatus.Code;

                        if (responseStatus.Status == ResponseStatusEnum.success.ToString())
                        {
                            Log.Socket.Info("-----------------------------------------------");
                            Log.Socket.Info("TWINT - Abort Transaction");
                            Log.Socket.Info("Response Status:" + responseStatus.Status);
                            Log.Socket.Info("Response Status Code:" + responseStatus.Code);
                            Log.Socket.Info("Transaction Guid:" + transactionStatus.TransactionGuid);
                        }
                        else
                        {
                            Log.Socket.Info("-----------------------------------------------");
                            Log.Socket.Info("TWINT - Abort Transaction");
                            Log.Socket.Info("Abort operation failed. The OPT refused Abort transaction request.");
                            Log.Socket.Info("Response Status:" + responseStatus.Status);
                            Log.Socket.Info("Response Status Code:" + responseStatus.Code);
                            Log.Socket.Info("Transaction Guid:" + transactionStatus.TransactionGuid);
                        }
                    }
                    else
                    {
                        responseStatus.Status = ResponseStatusEnum.failure.ToString();
                        // When aborting is not allowed, the stored ActionCode is returned as the
                        // code, or 1026 when there is none.
                        responseStatus.Code = transactionStatus.ActionCode == null ? "1026" : transactionStatus.ActionCode;
                        Log.Socket.Error("-----------------------------------------------");
                        Log.Socket.Error("TWINT - Abort Transaction");
                        Log.Socket.Error("Transaction status doesn't allow abort operation");
                        Log.Socket.Error("Response Status:" + responseStatus.Status);
                        Log.Socket.Error("Response Status Code:" + responseStatus.Code);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("TWINT/AbortTransaction");
                Log.WebAPI.Error("Error at AbortTransaction Service.");
                throw ex;
            }

            return responseStatus;
        }
        #endregion AbortTransaction

        #region TransactionDetails
        /// <summary>
        /// Returns transaction details (List of products and Total amount)
        /// </summary>
        /// <param name="TransDetails"></param>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        [App_Start.TWINTReceiptSessionAuthorize]
        [System.Web.Http.Route("api/TransactionDetailsTWINT")]
        public TWINTTransactionDetailsResponseModel TransactionDetails([System.Web.Http.FromBody] TWINTTransactionDetailsModel TransDetails)
        {
            TransactionClass transactionClass = new TransactionClass(new MPPAEntities());
            if (!ModelState.IsValid)
            {
                throw new HttpResponseException(HttpStatusCode.BadRequest);
            }

            IPrincipal session = HttpContext.Current.User;
            // The receipt session id from the principal is passed along with the guid, so
            // GetTransactionDataForTWINT receives both the requested transaction and the caller's
            // session.
            TWINTTransactionDetailsResponseModel transaction = transactionClass.GetTransactionDataForTWINT(TransDetails.TransactionGuid, session.Identity.Name);

            return transaction;
        }

        /// <summary>
        /// Streams a transaction's receipt as a PDF attachment. It responds 404 unless the caller's
        /// receipt session has a PairingID that ReservePump wrote onto the requested transaction.
        /// </summary>
        [System.Web.Http.HttpPost]
        [App_Start.TWINTReceiptSessionAuthorize]
        [System.Web.Http.Route("api/TransactionDetailsAsPDFTWINT")]
        public HttpResponseMessage GetExportedTransactionsAsync([System.Web.Http.FromBody] ExportTransactionForTWINTModel transactionModel)
        {
            try
            {
                IPrincipal session = HttpContext.Current.User;
                TWINTSession dbSession = db.TWINTSessions.Where(s => s.ReceiptSessionID == session.Identity.Name).FirstOrDefault();
                Guid requestedGuid;
                // The guid is formatted and parsed so a malformed value gives 404 instead of an
                // exception.
                if (dbSession == null || dbSession.PairingID == null ||
                    !Guid.TryParse(transactionModel.TransactionGuid.ToString(), out requestedGuid))
                {
                    return new HttpResponseMessage(HttpStatusCode.NotFound);
                }

                // The pairing filter runs in SQL. The rows are then enumerated so Guid.TryParse
                // can run in memory, since LINQ to Entities cannot translate it. Comparing parsed
                // Guid values makes upper- and lower-case forms of the same guid match.
                bool belongsToSession = db.Transactions
                    .Where(t => t.TWINTPairingId == dbSession.PairingID)
                    .AsEnumerable()
                    .Any(t =>
                    {
                        Guid transactionGuid;
                        return t.Guid != null && Guid.TryParse(t.Guid.ToString(), out transactionGuid) && transactionGuid == requestedGuid;
                    });
                // A transaction of another pairing gets the same 404 as a missing one, so the
                // response does not reveal whether the guid exists.
                if (!belongsToSession)
                {
                    return new HttpResponseMessage(HttpStatusCode.NotFound);
                }

                TWINTClass twintClass = new TWINTClass(new MPPAEntities());
                // The stream is handed to StreamContent, and the framework reads it when the
                // response body is written.
                Stream result = twintClass.ExportReceiptToPdfForTWINT(transactionModel.TransactionGuid);

                HttpResponseMessage httpResponseMessage = new HttpResponseMessage(HttpStatusCode.OK);
                httpResponseMessage.Content = new StreamContent(result);
                httpResponseMessage.Content.Headers.ContentType =
                    new MediaTypeHeaderValue("application/pdf");
                // An attachment disposition with FileName Receipt.pdf makes browsers download the
                // file rather than display it.
                httpResponseMessage.Content.Headers.ContentDisposition =
                    new ContentDispositionHeaderValue("attachment")
                    {
                        FileName = "Receipt.pdf"
                    };
                httpResponseMessage.StatusCode = HttpStatusCode.OK;

                return httpResponseMessage;
            }
            catch (Exception ex)
            {
                Log.WebAPI.Info("TWINT - Error when exporting the receipt" + ex.Message);
                return null;
            }
        }
        #endregion

        #region GetStationDetails

        /// <summary>
        /// Get station info from DB
        /// </summary>
        /// <returns></returns>
        [App_Start.TWINTWebShopSessionAuthorize]
        [System.Web.Http.Route("api/GetStationDetails")]
        [System.Web.Http.HttpPost]
        public IHttpActionResult GetStationDetails(QRCodeModel qrCodeModel)
        {
            StationClass stationClass = new StationClass(new MPPAEntities());
            PumpClass pumpClass = new PumpClass(new MPPAEntities());
            if (!ModelState.IsValid)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Twint/GetStationDetails");
                Log.WebAPI.Error("Invalid ModelState");
                foreach (System.Web.Http.ModelBinding.ModelState modelState in ModelState.Values)
                {
                    foreach (System.Web.Http.ModelBinding.ModelError error in modelState.Errors)
                    {
                        Log.WebAPI.Error(error.ErrorMessage);
                    }
                }
                return BadRequest(ModelState);
            }


            // A QR code is first looked up as a station code, then as a pump code. The reply body
            // is a StationModel or a TwintPumpModel depending on which matched, so the client has
            // to tell them apart by content.
            StationModel stationModel = stationClass.GetStationByTwintQRCode(qrCodeModel.TwintQRCode);

            if (stationModel != null)
            {
                return Ok(stationModel);
            }

            TwintPumpModel pump = pumpClass.GetPumpByTwintQRCode(qrCodeModel.TwintQRCode);

            if (pump != null)
            {
                return Ok(pump);
            }

            // When neither lookup matches, the response is HTTP 200 with an empty body, not 404.
            return Ok();
        }

        #endregion


        #region Export TwintQRCode

        /// <summary>
        /// Export TWINT stations Qr Codes
        /// </summary>
        /// <returns></returns>
        [App_Start.CookieAuthorize]
        [System.Web.Http.HttpPost]
        public IHttpActionResult ExportTwintQRCode([System.Web.Http.FromBody] ExportTwintQRCodeModel exportModel)
        {
            ResponseObject responseObject = new ResponseObject();

            if (!ModelState.IsValid)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Twint/ExportTwintQRCode");
                Log.WebAPI.Error("Invalid ModelState");
                foreach (System.Web.Http.ModelBinding.ModelState modelState in ModelState.Values)
                {
                    foreach (System.Web.Http.ModelBinding.ModelError error in modelState.Errors)
                    {
                        Log.WebAPI.Error(error.ErrorMessage);
                    }
                }
                return BadRequest(ModelState);
            }

            try
            {
                // TWINT stations of the mandator, handed to the background export below.
                IQueryable<StationModel> stations = _station.GetTwintStationsByMandatorId(exportModel.MandatorId);
                MandatorClass mandatorClass = new MandatorClass(new MPPAEntities());
                MandatorModel mandator = mandatorClass.GetMandator(exportModel.MandatorId);

                // The ExportTwintQRCodesPath setting is a virtual path, and MapPath turns it into
                // a physical folder on the server.
                string rootDirectoryPath = WebConfigurationManager.AppSettings["ExportTwintQRCodesPath"];


                string folderRootPath = HttpContext.Current.Server.MapPath(rootDirectoryPath);


                // Files are grouped in a subfolder named after the mandator. It is created on
                // first use, and an existing folder is reused.
                string mandatorDirectory = Path.Combine(folderRootPath, mandator.Name);

                if (!Directory.Exists(mandatorDirectory))
                {
                    Directory.CreateDirectory(mandatorDirectory);
                }

                ExportStationsClass export = new ExportStationsClass();


                // The export runs as a background task that is not awaited. Success means the
                // export was started, not finished, and exceptions thrown inside the task do not
                // reach the catch below.
                Task.Run(async () =>
                {
                    // The destination folder, the e-mail address from the request, the mandator id
                    // and the mandator's TwintServiceAgentID are all passed to the export.
                    await export.ExportTwintQRCodeToExcel(stations, mandatorDirectory,
                    exportModel.Email, exportModel.MandatorId, mandator.TwintServiceAgentID);

                });

                responseObject.Success = true;
                responseObject.Message = "stations.ExportTwintQRCode";
                return Ok(responseObject);
            }
            catch (Exception ex)
            {
                Log.WebAPI.Info("TWINT - Error exporting the TWINT stations" + ex.Message);
                responseObject.Success = false;
                responseObject.Message = "stations.ErrorExportTwintQRCode";
                return Ok(responseObject);
            }
        }

        #endregion



        #region Active Transaction Status
        /// <summary>
        /// Get active transaction status
        /// </summary>
        /// <param name="TransDetails"></param>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        [App_Start.TWINTWebShopSessionAuthorize]
        [System.Web.Http.Route("api/ActiveTransactionStatusTWINT")]
        public TWINTActiveTransactionStatusModel ActiveTransactionStatus([System.Web.Http.FromBody] TWINTTransactionDetailsModel TransDetails)
        {
            TransactionClass transactionClass = new TransactionClass(new MPPAEntities());
            if (!ModelState.IsValid)
            {

                throw new HttpResponseException(HttpStatusCode.BadRequest);
            }

            IPrincipal session = HttpContext.Current.User;
            // The web shop session id from the principal is passed with the guid, so
            // GetActiveTransactionStatusTWINT receives both the requested transaction and the
            // caller's session.
            TWINTActiveTransactionStatusModel transaction = transactionClass.GetActiveTransactionStatusTWINT(TransDetails.TransactionGuid, session.Identity.Name);

            return transaction;
        }
        #endregion
    }
}
