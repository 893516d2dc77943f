/*
 * Exposes the third-party API for fuel-station sales: listing sites and reading one site,
 * reserving a pump, releasing it with a payment, aborting, authorizing a card transaction, and
 * reading a transaction's status, details and receipt. Each request model is checked, then
 * station, terminal, mandator and active-transaction rows are read through repository classes, and
 * the MPPA server client is called; the server's status and code are copied into the response.
 * ReservePump reads back an active-transaction row after its server call, and ReleasePump,
 * CardTransaction and AbortTransaction look that row up by site id, mobile application id and pump
 * number. A pump number of zero means an indoor sale and is looked up with a null pump. The
 * transaction guid returned by these calls is the key that TransactionStatus, TransactionDetails
 * and the receipt methods take, and the last three only answer for a transaction the caller owns.
 */
using com.selvenex.services.mppa.api.App_Start;
using com.selvenex.services.mppa.businessLayer.Models;
using com.selvenex.services.mppa.businessLayer.Models.BusinessLogic;
using com.selvenex.services.mppa.businessLayer.Models.Models;
using com.selvenex.services.mppa.businessLayer.Models.MPPAServer;
using com.selvenex.services.mppa.datamodel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using System.Net;
using com.selvenex.services.mppa.logger;
using System.Threading.Tasks;
using com.selvenex.services.mppa.api.MPPAServer;
using com.selvenex.services.mppa.api.Models;
using StatusAbortTransactionModel = com.selvenex.services.mppa.businessLayer.Models.StatusAbortTransactionModel;
using ReceiptModel = com.selvenex.services.mppa.businessLayer.Models.ReceiptModel;
using StatusModel = com.selvenex.services.mppa.businessLayer.Models.StatusModel;

namespace com.selvenex.services.mppa.api.Controllers
{
    /// <summary>
    /// Web API builds a new controller for each request, so the repository fields below, each with
    /// its own MPPAEntities context, live for a single request. Some actions replace
    /// _activeTransactionStatusClass or _receipt partway through a request to get a new context.
    /// </summary>
    public class ThirdPartyController : ApiController
    {
        /// <summary>
        /// This class is the repository between the Station model and the database.
        /// </summary>
        StationClass _station = new StationClass(new MPPAEntities());
        /// <summary>
        /// This class is the repository between the Receipt model and the database.
        /// </summary>
        ReceiptClass _receipt;
        /// <summary>
        /// This class is the repository between the Terminal model and the database.
        /// </summary>
        TerminalClass _terminal = new TerminalClass(new MPPAEntities());
        /// <summary>
        /// Finds, updates and deletes active-transaction rows by site, mobile application id, pump
        /// number or transaction guid. ReleasePump and AbortTransaction replace this field with a
        /// new instance before some reads, so those reads run on a context that has tracked no
        /// entities from earlier reads in this request.
        /// </summary>
        ActiveTransactionStatusClass _activeTransactionStatusClass = new ActiveTransactionStatusClass(new MPPAEntities());
        /// <summary>
        /// Gives the station's mandator, which supplies the payment currency and, in ReleasePump,
        /// the DecreasingAmount taken off the maximum amount.
        /// </summary>
        MandatorClass _mandator = new MandatorClass(new MPPAEntities());
        /// <summary>
        /// Maps a third party's own payment method id to a group code for that mobile application
        /// id. When no mapping is found, ReleasePump and CardTransaction abort the transaction and
        /// answer with code 1059.
        /// </summary>
        GroupCodeMappingClass _groupCode = new GroupCodeMappingClass(new MPPAEntities());

        /// <summary>
        /// This method gets all the stations assigned to one Mobile Application Id.
        /// </summary>
        /// <param name="MobileApplicationId">Mobile Application Id of the device</param>
        /// <returns>Returns all the stations assigned to one Mobile Application Id</returns>
        [ThirdPartyAuthorization]
        [HttpPost]
        [Route("api/GetSiteList")]
        public IQueryable<StationsModelForThirdParty> GetSiteList([FromBody]MobileApplicationIdModel MobileApplicationId)
        {
            // An invalid body ends the request with HTTP 400 before the repository is touched.
            if (!ModelState.IsValid)
            {
                throw new HttpResponseException(HttpStatusCode.BadRequest);
            }

            // The stations are filtered by the mobile application id inside the repository, and
            // the result goes back to the caller as the repository returns it.
            return _station.GetStationsForThirdParty(MobileApplicationId.MobileApplicationId);
        }

        /// <summary>
        /// This service returns the information a site. It is used usually after a site is selected from the GetSiteList service.
        /// </summary>
        /// <param name="SiteInfo">Object Mobile Application Id and Site Id</param>
        /// <returns>Station information</returns>
        [HttpPost]
        [ThirdPartyAuthorization]
        [Route("api/SiteInformation")]
        public StationModelForThirdParty SiteInformation([FromBody]SiteInformationModel SiteInfo)
        {
            // Same 400 rule as GetSiteList: the site is looked up only for a valid body.
            if (!ModelState.IsValid)
            {
                throw new HttpResponseException(HttpStatusCode.BadRequest);
            }

            // Both the mobile application id and the site id go to the repository, so the site is
            // read in the context of that application.
            return _station.GetStationForThirdParty(SiteInfo.MobileApplicationId, SiteInfo.SiteId);
        }

        /// <summary>
        /// This service is used to reserve a pump at a station.
        /// </summary>
        /// <param name="reservePump">Model of the body request</param>
        /// <returns>Returns a status object model</returns>
        [HttpPost]
        [ThirdPartyAuthorization]
        [Route("api/ReservePump")]
        public async Task<StatusReservePumpModelForThirdParty> ReservePump([FromBody]ReservePumpModelForThirdParty reservePump)
        {
            // A new server client is made for each call. The outdoor calls below are synchronous,
            // and the indoor reservation is awaited.
            MPPAServer.MPPAServicesClient mppaServices = new MPPAServer.MPPAServicesClient();
            // Code starts as an empty string, not null, and every branch below overwrites it with
            // a literal code or the server's code.
            StatusReservePumpModelForThirdParty responseStatus = new StatusReservePumpModelForThirdParty()
            {
                Code = string.Empty
            };

            // Every validation error message is written to the log before the request is refused
            // with HTTP 400, so the log shows which fields failed.
            if (!ModelState.IsValid)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("ThirdPArtyFilling/ReservePump");
                Log.WebAPI.Error("Invalid ModelState");
                foreach (var modelState in ModelState.Values)
                {
                    foreach (var error in modelState.Errors)
                    {
                        Log.WebAPI.Error(error.ErrorMessage);
                    }
                }

                throw new HttpResponseException(HttpStatusCode.BadRequest);
            }

            // Three try blocks are nested. The innermost catch turns any failure of the
            // reservation into code 1046. The middle catch (code 1030) only sees exceptions thrown
            // from inside that catch block. The outer catch logs and rethrows, and it mainly
            // receives failures of the station and terminal lookups that run before the middle
            // try.
            try
            {
                ResponseStatus serverResponseStatusOutdoor = new ResponseStatus();
                IndoorResponseStatus serverResponseStatusIndoor = new IndoorResponseStatus();
                // SiteId is used as the card acceptor id for both lookups. A failure here is
                // outside the 1046 and 1030 handlers, so it is logged and rethrown by the outer
                // catch.
                StationModel station = _station.GetStationByCardAcceptorId(reservePump.SiteId);
                // The terminal is looked up by pump and site even for an indoor request. Its
                // WorkstationID is used only on the non-VELTATRO outdoor path and in that path's
                // log line.
                TerminalModel terminal = _terminal.GetTerminalByPumpAndCardAcceptorId(reservePump.PumpNumber, reservePump.SiteId);

                try
                {
                    try
                    {
                        // A pump number of zero selects the indoor reservation below. Any other
                        // value reserves that outdoor pump.
                        if (reservePump.PumpNumber != 0)
                        {
                            // VELTATRO stations reserve through a session call that needs a
                            // certificate thumbprint. That thumbprint comes from a terminal found
                            // by workstation id, not from the pump's terminal.
                            if (station.Protocol == "VELTATRO")
                            {
                                // SiteId is passed as both the workstation id and the card
                                // acceptor id, so the VELTATRO terminal is the one whose
                                // workstation id equals the site id.
                                TerminalModel veltatroTerminal = _terminal.GetTerminalByWorkstationAndCardAcceptorId(reservePump.SiteId, reservePump.SiteId);

                                serverResponseStatusOutdoor = mppaServices.StartVeltatroSessionForThirdParty(reservePump.SiteId, veltatroTerminal.CertificateThumbprint, reservePump.PumpNumber, reservePump.MobileapplicationId);
                            }
                            else
                            {
                                // Other protocols reserve through ReservePumpAcq, using the
                                // workstation id of the terminal attached to the requested pump.
                                serverResponseStatusOutdoor = mppaServices.ReservePumpAcq(reservePump.SiteId, terminal.WorkstationID, reservePump.PumpNumber, null, reservePump.MobileapplicationId);
                            }

                            // A null server reply becomes failure code 1044 and returns at once,
                            // so nothing is logged for it.
                            if (serverResponseStatusOutdoor != null)
                            {
                                // The active row is read again after the server call, with the
                                // same site, application and pump, so the response can carry that
                                // row's transaction guid. If no row exists, TransactionGuid stays
                                // unset while status and code still come from the server.
                                var activeTransactionStatus = _activeTransactionStatusClass.GetActiveTransactionForThirdParty(reservePump.SiteId, reservePump.MobileapplicationId, reservePump.PumpNumber);
                                responseStatus.Status = serverResponseStatusOutdoor.Status.ToString();
                                responseStatus.Code = serverResponseStatusOutdoor.Code;
                                if (activeTransactionStatus != null)
                                {
                                    // The nullable guid is turned into a string only when it has a
                                    // value. Otherwise the response carries null.
                                    responseStatus.TransactionGuid = activeTransactionStatus.TransactionGuid.HasValue ? activeTransactionStatus.TransactionGuid.ToString() : null;
                                }
                            }
                            else
                            {
                                responseStatus.Code = "1044";
                                responseStatus.Status = ResponseStatusEnum.failure.ToString();
                                return responseStatus;
                            }

                            // The reservation details are logged only after a non-null server
                            // reply.
                            Log.Socket.Info("-----------------------------------------------");
                            Log.Socket.Info("Reserve Pump");
                            Log.Socket.Info("Third Party:" + reservePump.MobileapplicationId);
                            Log.Socket.Info("Station Name:" + station.Name);
                            Log.Socket.Info("Station Mandator:" + station.MandatorName);
                            Log.Socket.Info("Pump Number:" + reservePump.PumpNumber);
                            // The workstation id is logged only for non-VELTATRO stations, because
                            // the VELTATRO path reserved through the workstation terminal and not
                            // through `terminal`.
                            if (station.Protocol != "VELTATRO")
                            {
                                Log.Socket.Info("Workstation ID:" + terminal.WorkstationID);
                            }
                            Log.Socket.Info("Card Acceptor ID:" + reservePump.SiteId);
                            Log.Socket.Info("Response Status:" + responseStatus.Status);
                            Log.Socket.Info("Response Status Code:" + responseStatus.Code);

                        }
                        else
                        {
                            // ReserveIndoor 
                            try
                            {
                                // Indoor reservations have no pump, so the lookup passes null for
                                // the pump number and finds any indoor row of this application at
                                // this site.
                                var activeTransactionStatus = _activeTransactionStatusClass.GetActiveTransactionForThirdParty(reservePump.SiteId, reservePump.MobileapplicationId, null);

                                if (activeTransactionStatus != null)
                                {
                                    // check the case when the transaction match code and timeout for this transaction has not expired
                                    if (activeTransactionStatus.Status == "INDOOR_RESERVED" && (DateTime.UtcNow - activeTransactionStatus.ReservePumpRequestTime.Value).TotalSeconds <= 150)
                                    {
                                        // Resume the transaction
                                        responseStatus.Code = "000";
                                        responseStatus.Status = ResponseStatusEnum.success.ToString();
                                        // On resume the match code and guid come from the stored
                                        // row, not from the server.
                                        responseStatus.TransactionMatchCode = activeTransactionStatus.TransactionMatchCode;
                                        responseStatus.TransactionGuid = activeTransactionStatus.TransactionGuid.HasValue ? activeTransactionStatus.TransactionGuid.ToString() : null;
                                        Log.WebAPI.Error("-----------------------------------------------");
                                        Log.WebAPI.Error("ThirdPartyFilling/ReserveIndoor");
                                        Log.WebAPI.Error("There is an existing indoor transaction for this user and it will be resumed.");
                                    }
                                    else
                                    {
                                        try
                                        {
                                            // The station is passed by its guid as a string, along
                                            // with the site id and the mobile application id, and
                                            // the first argument is null.
                                            serverResponseStatusIndoor = await mppaServices.ReserveIndoorAsync(null, reservePump.SiteId, station.Guid.ToString(), reservePump.MobileapplicationId);
                                        }
                                        catch (Exception ex)
                                        {
                                            responseStatus.Code = "1046";
                                            responseStatus.Status = ResponseStatusEnum.failure.ToString();
                                            Log.Socket.Info("There was an exception when sending message to the server at Reserve indoor" + ex.Message);
                                            return responseStatus;
                                        }


                                        // The row is read again after the server call to pick up
                                        // the transaction guid. The match code, code and status
                                        // come from the server's reply instead.
                                        var activeTrans = _activeTransactionStatusClass.GetActiveTransactionForThirdParty(reservePump.SiteId, reservePump.MobileapplicationId, null);
                                        responseStatus.Code = serverResponseStatusIndoor.Code;
                                        responseStatus.Status = serverResponseStatusIndoor.Status.ToString();
                                        responseStatus.TransactionMatchCode = serverResponseStatusIndoor.TransactionMatchCode;
                                        if (activeTrans != null)
                                        {
                                            // If the new row has no guid, the nullable's ToString
                                            // gives an empty string here, whereas the resume path
                                            // gives null.
                                            responseStatus.TransactionGuid = activeTrans.TransactionGuid.ToString();
                                        }

                                        Log.WebAPI.Error("-----------------------------------------------");
                                        Log.WebAPI.Error("ThirPartyFilling/ReserveIndoor");
                                        Log.WebAPI.Error("There is an existing indoor transaction for this user but expired. A new transaction will be created.");
                                    }
                                }
                                else
                                {
                                    // With no existing indoor row, this makes the same
                                    // ReserveIndoorAsync call and response mapping as the expired
                                    // case above, but without the log lines.
                                    try
                                    {
                                        serverResponseStatusIndoor = await mppaServices.ReserveIndoorAsync(null, reservePump.SiteId, station.Guid.ToString(), reservePump.MobileapplicationId);
                                    }
                                    catch (Exception ex)
                                    {
                                        responseStatus.Code = "1046";
                                        responseStatus.Status = ResponseStatusEnum.failure.ToString();
                                        Log.Socket.Info("There was an exception when sending message to the server at Reserve indoor" + ex.Message);
                                        return responseStatus;
                                    }


                                    var activeTrans = _activeTransactionStatusClass.GetActiveTransactionForThirdParty(reservePump.SiteId, reservePump.MobileapplicationId, null);
                                    responseStatus.Code = serverResponseStatusIndoor.Code;
                                    responseStatus.Status = serverResponseStatusIndoor.Status.ToString();
                                    responseStatus.TransactionMatchCode = serverResponseStatusIndoor.TransactionMatchCode;
                                    if (activeTrans != null)
                                    {
                                        responseStatus.TransactionGuid = activeTrans.TransactionGuid.ToString();
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                Log.WebAPI.Error("-----------------------------------------------");
                                Log.WebAPI.Error("ThirdPartyFilling/AbortTransaction");
                                Log.WebAPI.Error("Error at AbortTransaction Service.");
                                throw e;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        responseStatus.Code = "1046";
                        responseStatus.Status = ResponseStatusEnum.failure.ToString();
                        Log.Socket.Info("There was an exception when sending message to the server at Reserve Pump " + ex.Message);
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
            catch (Exception e)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("ThirdParty/ReservePump");
                Log.WebAPI.Error("Error at ReservePump Service.");
                throw e;

            }

            // Reached after an outdoor reservation with a non-null reply, or after any indoor
            // outcome that did not return early.
            return responseStatus;

        }

        /// <summary>
        /// This service is used to release a pump at a station.
        /// </summary>
        /// <param name="releaseModel">Model of the body request</param>
        /// <returns>Returns a status object model</returns>
        [HttpPost]
        [ThirdPartyAuthorization]
        [Route("api/ReleasePump")]
        public async Task<StatusReleasePumpModelForThirdParty> ReleasePump([FromBody]ReleasePumpModelForThirdParty releaseModel)
        {
            // The response starts with no status or code. Each branch below sets them, and the
            // final logging reads Status.
            StatusReleasePumpModelForThirdParty responseStatus = new StatusReleasePumpModelForThirdParty();

            // The body is checked and each validation error logged before anything is looked up,
            // as in ReservePump.
            if (!ModelState.IsValid)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("ThirdPArtyFilling/ReleasePump");
                Log.WebAPI.Error("Invalid ModelState");
                foreach (var modelState in ModelState.Values)
                {
                    foreach (var error in modelState.Errors)
                    {
                        Log.WebAPI.Error(error.ErrorMessage);
                    }
                }

                throw new HttpResponseException(HttpStatusCode.BadRequest);
            }

            // The client is made only after the body passes validation.
            MPPAServer.MPPAServicesClient mppaServices = new MPPAServer.MPPAServicesClient();

            try
            {
                int? PumpNo;
                // This separate context reads and saves TransactionActiveStatus and Transactions
                // rows directly. The repositories use their own contexts, so changes saved here
                // are not seen by entities those repositories already loaded.
                var db = new MPPAEntities();

                // Pump number zero becomes a null PumpNo, the same null pump that ReservePump uses
                // for indoor rows. PumpNo later decides between the outdoor and indoor branches.
                PumpNo = null;
                if (releaseModel.PumpNumber != 0)
                {
                    PumpNo = releaseModel.PumpNumber;
                }
                else
                {
                    PumpNo = null;
                }

                // The active row is read before the payment is built, but it is checked for null
                // only after the payment and product list are ready.
                var transactionStatus = _activeTransactionStatusClass.GetActiveTransactionForThirdParty(releaseModel.SiteId, releaseModel.MobileApplicationId, PumpNo);
                // The station, the pump's terminal and the station's mandator are all needed
                // below. A failure in any of these lookups goes to the method's catch and is
                // answered with code 1030.
                StationModel station = _station.GetStationByCardAcceptorId(releaseModel.SiteId);
                TerminalModel terminal = _terminal.GetTerminalByPumpAndCardAcceptorId(releaseModel.PumpNumber, releaseModel.SiteId);
                MandatorModel mandator = _mandator.GetMandator(station.MandatorGuid);
                // groupCode starts as an empty mapping, not null. So when no PaymentMethodID is
                // sent, the groupCode != null checks below still hold, and Information takes this
                // empty mapping's Description.
                GroupCodeMapping groupCode = new GroupCodeMapping();

                PaymentModel payment = new PaymentModel();
                // A payment method id sent by the third party must map to a group code for its
                // application. An unknown id aborts the transaction and answers code 1059,
                // whatever the abort returned.
                if (releaseModel.Payment.PaymentMethodID != null)
                {
                    groupCode = _groupCode.GetGroupCodeForThirdParty(releaseModel.Payment.PaymentMethodID, releaseModel.MobileApplicationId);
                    if (groupCode != null)
                    {
                        payment.PaymentMethodID = groupCode.GroupCode;
                    }
                    else
                    {
                        AbortTransactionModelForThirdParty abort = new AbortTransactionModelForThirdParty
                        {
                            MobileApplicationId = releaseModel.MobileApplicationId,
                            PumpNumber = releaseModel.PumpNumber,
                            SiteId = releaseModel.SiteId,
                            TransactionGuid = releaseModel.TransactionGuid
                        };

                        // AbortTransaction is called as a plain method, so the route's
                        // authorization attribute does not run again. The TransactionGuid in the
                        // body must parse as a guid; otherwise the abort throws, and this method's
                        // catch answers code 1030.
                        var abortTrans = await AbortTransaction(abort);
                        responseStatus.Status = ResponseStatusEnum.failure.ToString();
                        responseStatus.Code = "1059";
                        return responseStatus;
                    }
                }
                else
                {
                    // With no payment method id, the mobile application id itself is sent as the
                    // payment method id.
                    payment.PaymentMethodID = releaseModel.MobileApplicationId;
                }


                payment.PaymentToken = releaseModel.Payment.PaymentToken;
                payment.PaymentTimeStamp = releaseModel.Payment.PaymentTimeStamp;
                // A positive maximum amount is reduced by the mandator's DecreasingAmount when one
                // is set. For example, MaxAmount 50 with DecreasingAmount 2 sends 48, and
                // MaxAmount 50 with none set sends 50. A maximum of zero or less is sent as 0.
                if (releaseModel.Payment.MaxAmount > 0)
                {
                    var amount = mandator.DecreasingAmount != null ? releaseModel.Payment.MaxAmount - mandator.DecreasingAmount : releaseModel.Payment.MaxAmount;
                    payment.MaxAmount = Convert.ToDecimal(amount);
                }
                else
                {
                    payment.MaxAmount = 0;
                }

                // The currency comes from the station's mandator, not from the request.
                payment.Currency = mandator.ThirdPartyCurrency;

                AllowedProducts[] allowedProducts;
                // The request's products are copied one for one into the server's AllowedProducts
                // type, keeping their order, since i and j advance together. A null or empty list
                // sends null.
                if (releaseModel.AllowedProducts != null && releaseModel.AllowedProducts.Count() > 0)
                {
                    allowedProducts = new AllowedProducts[releaseModel.AllowedProducts.Count()];
                    for (int j = 0, i = 0; i < releaseModel.AllowedProducts.Count(); i++)
                    {
                        AllowedProducts allowedProd = new AllowedProducts();
                        allowedProd.ProductCode = releaseModel.AllowedProducts[i].ProductCode;
                        allowedProd.AdditionalProductCode = releaseModel.AllowedProducts[i].AdditionalProductCode;
                        allowedProd.AdditionalProductText = releaseModel.AllowedProducts[i].AdditionalProductText;
                        allowedProducts[j++] = allowedProd;
                    }
                }
                else
                {
                    allowedProducts = null;
                }

                // receiptLines is filled only on the indoor path that loads a receipt, and it is
                // logged only when the response is a success.
                List<ReceiptModel> receiptLines = new List<ReceiptModel>();
                // Without an active row for this site, application and pump, the answer is code
                // 1008 with an empty guid, and the server is not called.
                if (transactionStatus == null)
                {
                    responseStatus.Status = ResponseStatusEnum.failure.ToString();
                    responseStatus.Code = "1008";
                    responseStatus.TransactionGuid = Guid.Empty;

                }
                else
                {
                    // VELTATRO stations confirm payment through a dedicated call that gets only
                    // the stored pump number, the site and the application. The token, amount and
                    // group code are not sent; they are written to the transaction row below.
                    // PumpNumber.Value needs the active row to have a pump.
                    if (station.Protocol == "VELTATRO")
                    {
                        ResponseStatus serverResponseStatus = new ResponseStatus();
                        try
                        {
                            // A failure of this call is answered with code 1046, before any
                            // database change.
                            serverResponseStatus = mppaServices.SendVeltatroPaymentForThirdParty(transactionStatus.PumpNumber.Value, releaseModel.SiteId, releaseModel.MobileApplicationId);
                        }
                        catch (Exception ex)
                        {
                            responseStatus.Code = "1046";
                            responseStatus.Status = ResponseStatusEnum.failure.ToString();
                            Log.Socket.Info("There was an exception when sending message to the server at Authorize Card" + ex.Message);
                            return responseStatus;
                        }


                        // The same row as transactionStatus is fetched again, this time through
                        // the local db context. The entity is then tracked by db, so its status
                        // change and the transaction row can be saved together with one
                        // SaveChanges.
                        var activeTrans = db.TransactionActiveStatus.Where(s => s.CardAcceptorID.Equals(releaseModel.SiteId) && s.ThirdParty.Equals(releaseModel.MobileApplicationId) && s.PumpNumber == PumpNo).FirstOrDefault();

                        // A null reply is failure 1044. The payment token, group code and
                        // description are still stored on the transaction, and the active row is
                        // deleted by its user id so the sale no longer shows as active.
                        if (serverResponseStatus == null)
                        {
                            responseStatus.Status = ResponseStatusEnum.failure.ToString();
                            responseStatus.Code = "1044";
                            if (activeTrans != null)
                            {
                                var trans = db.Transactions.Where(t => t.Guid == activeTrans.TransactionGuid).FirstOrDefault();
                                if (trans != null)
                                {
                                    trans.PaymentToken = payment.PaymentToken;
                                    trans.GroupCode = payment.PaymentMethodID;
                                    trans.Information = groupCode != null ? groupCode.Description : null;
                                    db.SaveChanges();
                                }

                                _activeTransactionStatusClass.DeleteActiveTransaction(activeTrans.UserId);
                            }
                        }
                        else
                        {
                            responseStatus.Status = serverResponseStatus.Status.ToString();
                            responseStatus.Code = serverResponseStatus.Code;

                            // On success, the transaction is marked SUCCEEDED and the active row
                            // RECEIPT_RECEIVED in a single SaveChanges. The guid returned comes
                            // from the row read at the start of the method.
                            if (responseStatus.Status == ResponseStatusEnum.success.ToString())
                            {
                                var trans = db.Transactions.Where(t => t.Guid == activeTrans.TransactionGuid).FirstOrDefault();
                                trans.Status = "SUCCEEDED";
                                trans.PaymentToken = payment.PaymentToken;
                                trans.GroupCode = payment.PaymentMethodID;
                                trans.Information = groupCode != null ? groupCode.Description : null;
                                activeTrans.Status = "RECEIPT_RECEIVED";
                                db.SaveChanges();

                                if (transactionStatus != null)
                                    responseStatus.TransactionGuid = transactionStatus.TransactionGuid.HasValue ? transactionStatus.TransactionGuid : Guid.Empty;
                                else
                                {
                                    responseStatus.TransactionGuid = Guid.Empty;
                                }
                            }
                            else
                            {
                                // A refused payment also stores the payment details, deletes the
                                // active row by user id and returns an empty guid.
                                var trans = db.Transactions.Where(t => t.Guid == activeTrans.TransactionGuid).FirstOrDefault();
                                if (trans != null)
                                {
                                    trans.PaymentToken = payment.PaymentToken;
                                    trans.GroupCode = payment.PaymentMethodID;
                                    trans.Information = groupCode != null ? groupCode.Description : null;
                                    db.SaveChanges();
                                }

                                _activeTransactionStatusClass.DeleteActiveTransaction(activeTrans.UserId);

                                responseStatus.TransactionGuid = Guid.Empty;
                            }
                        }
                    }
                    else
                    {
                        // For other protocols, a non-null PumpNo means an outdoor sale, and the
                        // next check is on the active row's status.
                        if (PumpNo != null) // OUTDOOR RETURN
                        {
                            // Only a PUMP_RESERVED pump is authorized with the server. The payment
                            // and the allowed products built above are sent with the request's
                            // transaction guid.
                            if (transactionStatus.Status == TransactionStatusEnum.PUMP_RESERVED.ToString())
                            {
                                ResponseStatus serverResponseStatus = new ResponseStatus();
                                try
                                {
                                    // call authorizecard
                                    serverResponseStatus = await mppaServices.AuthorizCardAcqAsync(releaseModel.SiteId,
                                                                        terminal.WorkstationID,
                                                                        releaseModel.PumpNumber,
                                                                        string.Empty,
                                                                        -1,
                                                                        releaseModel.MobileApplicationId,
                                                                        releaseModel.TransactionGuid,
                                                                        payment,
                                                                        allowedProducts,
                                                                        null);
                                }
                                catch (Exception ex)
                                {
                                    responseStatus.Code = "1046";
                                    responseStatus.Status = ResponseStatusEnum.failure.ToString();
                                    Log.Socket.Info("There was an exception when sending message to the server at Authorize Card" + ex.Message);
                                    return responseStatus;
                                }


                                // The server's status and code are copied before the active row is
                                // read again.
                                responseStatus.Status = serverResponseStatus.Status.ToString();
                                responseStatus.Code = serverResponseStatus.Code;

                                // The row is read again after authorization. The payment details
                                // are saved on its transaction, and the returned guid reflects the
                                // row as it is now. If the row is gone, the guid is empty.
                                transactionStatus = _activeTransactionStatusClass.GetActiveTransactionForThirdParty(releaseModel.SiteId, releaseModel.MobileApplicationId, PumpNo);
                                if (transactionStatus != null)
                                {
                                    var trans = db.Transactions.Where(t => t.Guid == transactionStatus.TransactionGuid).FirstOrDefault();
                                    if (trans != null)
                                    {
                                        trans.PaymentToken = payment.PaymentToken;
                                        trans.GroupCode = payment.PaymentMethodID;
                                        trans.Information = groupCode != null ? groupCode.Description : null;
                                        db.SaveChanges();
                                    }

                                    responseStatus.TransactionGuid = transactionStatus.TransactionGuid.HasValue ? transactionStatus.TransactionGuid : Guid.Empty;
                                }
                                else
                                {
                                    responseStatus.TransactionGuid = Guid.Empty;
                                }
                            }
                            else if (transactionStatus.Status == TransactionStatusEnum.INDOOR_RESERVED.ToString())
                            {
                                ResponseStatus serverResponseStatus = new ResponseStatus();
                                try
                                {
                                }
                                catch (Exception ex)
                                {
                                    responseStatus.Code = "1046";
                                    responseStatus.Status = ResponseStatusEnum.failure.ToString();
                                    Log.Socket.Info("There was an exception when sending message to the server at Authorize Card" + ex.Message);
                                }


                                responseStatus.Status = serverResponseStatus.Status.ToString();
                                responseStatus.Code = serverResponseStatus.Code;

                                transactionStatus = _activeTransactionStatusClass.GetActiveTransactionForThirdParty(releaseModel.SiteId, releaseModel.MobileApplicationId, PumpNo);
                                if (transactionStatus != null)
                                {
                                    var trans = db.Transactions.Where(t => t.Guid == transactionStatus.TransactionGuid).FirstOrDefault();
                                    if (trans != null)
                                    {
                                        trans.PaymentToken = payment.PaymentToken;
                                        trans.GroupCode = payment.PaymentMethodID;
                                        trans.Information = groupCode != null ? groupCode.Description : null;
                                        db.SaveChanges();
                                    }

                                    responseStatus.TransactionGuid = transactionStatus.TransactionGuid.HasValue ? transactionStatus.TransactionGuid : Guid.Empty;
                                }
                                else
                                {
                                    responseStatus.TransactionGuid = Guid.Empty;
                                }
                            }
                            else
                            {
                                _receipt = new ReceiptClass(new MPPAEntities());
                                // A STARTED outdoor sale is not authorized again. Its transaction
                                // gets the payment details, and the stored guid is returned with
                                // success. Any other status is a failure with the row's
                                // ActionCode, or 1019 when it has none.
                                if (transactionStatus.Status == TransactionStatusEnum.STARTED.ToString())
                                {
                                    var trans = db.Transactions.Where(t => t.Guid == transactionStatus.TransactionGuid).FirstOrDefault();
                                    if (trans != null)
                                    {
                                        trans.PaymentToken = payment.PaymentToken;
                                        trans.GroupCode = payment.PaymentMethodID;
                                        trans.Information = groupCode != null ? groupCode.Description : null;
                                        db.SaveChanges();
                                    }

                                    responseStatus.Status = ResponseStatusEnum.success.ToString();
                                    responseStatus.TransactionGuid = transactionStatus.TransactionGuid;
                                }
                                else
                                {
                                    responseStatus.Status = ResponseStatusEnum.failure.ToString();
                                    responseStatus.Code = transactionStatus.ActionCode == null ? "1019" : transactionStatus.ActionCode;
                                    responseStatus.TransactionGuid = Guid.Empty;
                                }
                            }
                        }
                        else // INDOOR RETURN
                        {
                            // Indoor sales that are waiting for mobile authorization are
                            // authorized with only the site, the application and the request's
                            // transaction guid. The payment built above is stored only on the
                            // transaction row.
                            if (transactionStatus.Status == TransactionStatusEnum.WAITING_FOR_MOBILEAUTH_RESPONSE.ToString())
                            {
                                ResponseStatus serverResponseStatus = new ResponseStatus();
                                try
                                {
                                    serverResponseStatus = await mppaServices.AuthorizeIndoorThirdPartyAsync(releaseModel.SiteId,
                                                                                    releaseModel.MobileApplicationId,
                                                                                    releaseModel.TransactionGuid);
                                }
                                catch (Exception ex)
                                {
                                    responseStatus.Code = "1046";
                                    responseStatus.Status = ResponseStatusEnum.failure.ToString();
                                    Log.Socket.Info("There was an exception when sending message to the server at Authorize Indoor Card" + ex.Message);
                                    return responseStatus;
                                }


                                responseStatus.Status = serverResponseStatus.Status.ToString();
                                responseStatus.Code = serverResponseStatus.Code;

                                // A new repository, and so a new context, makes this read return
                                // the row as the server left it rather than an entity cached by
                                // the context that did the first read.
                                _activeTransactionStatusClass = new ActiveTransactionStatusClass(new MPPAEntities());
                                transactionStatus = _activeTransactionStatusClass.GetActiveTransactionForThirdParty(releaseModel.SiteId, releaseModel.MobileApplicationId, PumpNo);
                                if (transactionStatus != null)
                                {
                                    var trans = db.Transactions.Where(t => t.Guid == transactionStatus.TransactionGuid).FirstOrDefault();
                                    if (trans != null)
                                    {
                                        trans.PaymentToken = payment.PaymentToken;
                                        trans.GroupCode = payment.PaymentMethodID;
                                        trans.Information = groupCode != null ? groupCode.Description : null;
                                        db.SaveChanges();
                                    }

                                    responseStatus.TransactionGuid = transactionStatus.TransactionGuid.HasValue ? transactionStatus.TransactionGuid : Guid.Empty;
                                }
                                else
                                {
                                    responseStatus.TransactionGuid = Guid.Empty;
                                }

                            }
                            else if (transactionStatus.Status == TransactionStatusEnum.INDOOR_RESERVED.ToString())
                            {
                                ResponseStatus serverResponseStatus = new ResponseStatus();
                                try
                                {
                                    serverResponseStatus = await mppaServices.AuthorizeIndoorThirdPartyAsync(releaseModel.SiteId,
                                                                                releaseModel.MobileApplicationId,
                                                                                releaseModel.TransactionGuid);
                                }
                                catch (Exception ex)
                                {
                                    responseStatus.Code = "1046";
                                    responseStatus.Status = ResponseStatusEnum.failure.ToString();
                                    Log.Socket.Info("There was an exception when sending message to the server at Authorize Indoor Card" + ex.Message);
                                    return responseStatus;
                                }


                                responseStatus.Status = serverResponseStatus.Status.ToString();
                                responseStatus.Code = serverResponseStatus.Code;

                                _activeTransactionStatusClass = new ActiveTransactionStatusClass(new MPPAEntities());
                                transactionStatus = _activeTransactionStatusClass.GetActiveTransactionForThirdParty(releaseModel.SiteId, releaseModel.MobileApplicationId, PumpNo);
                                if (transactionStatus != null)
                                {
                                    var trans = db.Transactions.Where(t => t.Guid == transactionStatus.TransactionGuid).FirstOrDefault();
                                    if (trans != null)
                                    {
                                        trans.PaymentToken = payment.PaymentToken;
                                        trans.GroupCode = payment.PaymentMethodID;
                                        trans.Information = groupCode != null ? groupCode.Description : null;
                                        db.SaveChanges();
                                    }

                                    responseStatus.TransactionGuid = transactionStatus.TransactionGuid.HasValue ? transactionStatus.TransactionGuid : Guid.Empty;
                                }
                                else
                                {
                                    responseStatus.TransactionGuid = Guid.Empty;
                                }

                            }
                            else if (transactionStatus.Status == TransactionStatusEnum.ABORTED.ToString())
                            {
                                responseStatus.Status = ResponseStatusEnum.failure.ToString();
                                responseStatus.Code = transactionStatus.ActionCode;
                                responseStatus.TransactionGuid = Guid.Empty;

                                if (transactionStatus.TransactionGuid.HasValue)
                                {
                                    _activeTransactionStatusClass.DeleteStatus(transactionStatus.TransactionGuid.Value);
                                }

                            }
                            else
                            {
                                // For any other indoor status with a guid, the receipt lines are
                                // loaded in OrderNumber order so they can be logged. STARTED
                                // counts as success; otherwise the ActionCode or 1019 is returned.
                                _receipt = new ReceiptClass(new MPPAEntities());
                                if (transactionStatus.TransactionGuid != null)
                                {
                                    receiptLines = _receipt.GetReceiptForThirdParty(releaseModel.MobileApplicationId, (Guid)transactionStatus.TransactionGuid).OrderBy(r => r.OrderNumber).ToList();

                                    if (transactionStatus.Status == TransactionStatusEnum.STARTED.ToString())
                                    {
                                        responseStatus.Status = ResponseStatusEnum.success.ToString();
                                        responseStatus.TransactionGuid = transactionStatus.TransactionGuid;
                                    }
                                    else
                                    {
                                        responseStatus.Status = ResponseStatusEnum.failure.ToString();
                                        responseStatus.Code = transactionStatus.ActionCode == null ? "1019" : transactionStatus.ActionCode;
                                        responseStatus.TransactionGuid = Guid.Empty;
                                    }
                                }
                                else
                                {
                                    responseStatus.Status = ResponseStatusEnum.failure.ToString();
                                    responseStatus.Code = transactionStatus.ActionCode == null ? "1037" : transactionStatus.ActionCode;
                                    responseStatus.TransactionGuid = Guid.Empty;
                                }
                            }
                        }
                    }
                }

                var emptyGuid = Guid.Empty;

                // The logging below only records the outcome, and the response is the same on
                // every logging branch. Status must have been set by the branch above, because
                // Equals is called on it.
                if (responseStatus.Status.Equals(ResponseStatusEnum.success.ToString()))
                {
                    if (transactionStatus != null)
                    {
                        Log.Socket.Info("-----------------------------------------------");
                        Log.WebAPI.Info("MobileAuth");
                        Log.Socket.Info("Authorize Card");
                        Log.Socket.Info("Response Status:" + responseStatus.Status);
                        Log.Socket.Info("Response Status Code:" + responseStatus.Code);
                        Log.Socket.Info("Transaction Guid:" + responseStatus.TransactionGuid);
                        // The payment token is never written to the log. Only a mask is logged
                        // next to the payment method id.
                        Log.Socket.Info("Payment Token: ****");
                        Log.Socket.Info("PaymentMethodID: " + payment.PaymentMethodID);

                        // On success, each receipt line loaded on the indoor path is written to
                        // the socket log. For other paths the list is empty.
                        foreach (ReceiptModel line in receiptLines)
                        {
                            Log.Socket.Info(line.TextLine);
                        }

                    }
                    else
                    {
                        Log.Socket.Error("-----------------------------------------------");
                        Log.WebAPI.Error("MobileAuth");
                        Log.Socket.Error("Authorize Card");
                        Log.Socket.Error(("No active transactions were found for ThirdParty:" + releaseModel.MobileApplicationId));
                    }
                }
                else
                {
                    if (transactionStatus != null)
                    {
                        Log.Socket.Error("-----------------------------------------------");
                        Log.WebAPI.Error("MobileAuth");
                        Log.Socket.Error("Authorize Card");
                        Log.Socket.Error("Response Status:" + responseStatus.Status);
                        Log.Socket.Error("Response Status Code:" + responseStatus.Code);
                    }
                    else
                    {
                        Log.Socket.Error("-----------------------------------------------");
                        Log.WebAPI.Error("MobileAuth");
                        Log.Socket.Error("Authorize Card");
                        Log.Socket.Error("Response Status:" + responseStatus.Status);
                        Log.Socket.Error("Response Status Code:" + responseStatus.Code);
                    }
                }

            }
            catch (Exception ex)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("MobileAuth");
                Log.WebAPI.Error("Filling/AuthorizeCard");
                Log.WebAPI.Error("Error at AuthorizeCard Service.");
                Log.WebAPI.Error(ex.Message);
                responseStatus.Status = ResponseStatusEnum.failure.ToString();
                responseStatus.Code = "1030";
            }

            return responseStatus;
        }

        /// <summary>
        /// Method to abort a transaction.
        /// </summary>
        /// <param name="abortModel">Abort model with pump number and site id</param>
        /// <returns>A model with the status</returns>
        [HttpPost]
        [ThirdPartyAuthorization]
        [Route("api/Abort")]
        public async Task<StatusAbortTransactionModel> AbortTransaction([FromBody]AbortTransactionModelForThirdParty abortModel)
        {
            // The client is made for each call, and it is used only on the non-VELTATRO abort
            // path.
            MPPAServer.MPPAServicesClient mppaServices = new MPPAServer.MPPAServicesClient();
            StatusAbortTransactionModel responseStatus = new StatusAbortTransactionModel();

            try
            {
                // Pump number zero maps to a null pump, so indoor rows are matched the same way as
                // in ReleasePump.
                int? PumpNo;

                PumpNo = null;
                if (abortModel.PumpNumber != 0)
                {
                    PumpNo = abortModel.PumpNumber;
                }
                else
                {
                    PumpNo = null;
                }

                // The field is replaced with a repository on a new context. ReleasePump and
                // CardTransaction, which call this method directly, return right after it.
                _activeTransactionStatusClass = new ActiveTransactionStatusClass(new MPPAEntities());
                // This method has no model-state check. A malformed or missing TransactionGuid
                // makes Guid.Parse throw, and the catch at the end logs the exception and rethrows
                // it.
                Guid transGuid = Guid.Parse(abortModel.TransactionGuid);
                // The row must match the site, the application, the pump and the given guid. If no
                // row matches, the answer is code 1008 and nothing is changed.
                TransactionActiveStatu transactionStatus = _activeTransactionStatusClass.GetActiveTransactionByTransactionGuid(abortModel.SiteId, abortModel.MobileApplicationId, PumpNo, transGuid);

                if (transactionStatus == null)
                {
                    responseStatus.Status = ResponseStatusEnum.failure.ToString();
                    responseStatus.Code = "1008";
                }
                else
                {
                    StationModel station = _station.GetStationByCardAcceptorId(abortModel.SiteId);

                    // VELTATRO stations are aborted without calling the server. The transaction is
                    // updated and the active row deleted through the repository, and the answer is
                    // success with code 0000.
                    if (station.Protocol == "VELTATRO")
                    {
                        _activeTransactionStatusClass.UpdateTransaction(transactionStatus.TransactionGuid);
                        _activeTransactionStatusClass.DeleteActiveTransactionForThirdParty(transGuid);

                        responseStatus.Status = ResponseStatusEnum.success.ToString();
                        responseStatus.Code = "0000";
                        var emptyGuid = Guid.Empty;

                        Log.Socket.Info("-----------------------------------------------");
                        Log.Socket.Info("Abort Transaction");
                        Log.Socket.Info("Response Status:" + responseStatus.Status);
                        Log.Socket.Info("Response Status Code:" + responseStatus.Code);
                        Log.Socket.Info("Transaction Guid:" + transactionStatus.TransactionGuid);
                    }
                    else
                    {
                        // Other protocols may only abort before the trigger is pulled. A row that
                        // is TRIGGER_PULLED, COMPLETED or RECEIPT_RECEIVED is refused with its
                        // ActionCode, or 1026 when it has none.
                        if (transactionStatus.Status != TransactionStatusEnum.TRIGGER_PULLED.ToString()
                            && transactionStatus.Status != TransactionStatusEnum.COMPLETED.ToString()
                            && transactionStatus.Status != TransactionStatusEnum.RECEIPT_RECEIVED.ToString())
                        {
                            ResponseStatus serverResponseStatus = new ResponseStatus();
                            try
                            {
                                // call abortstatus
                                serverResponseStatus = await mppaServices.AbortTransactionAcqAsync(transactionStatus.CardAcceptorID,
                                                                        transactionStatus.WorkstationID,
                                                                        transactionStatus.PumpNumber.HasValue ? transactionStatus.PumpNumber.Value : 0,
                                                                        transactionStatus.TransactionGuid.ToString(),
                                                                        abortModel.MobileApplicationId);
                            }
                            catch (Exception ex)
                            {
                                responseStatus.Code = "1046";
                                responseStatus.Status = ResponseStatusEnum.failure.ToString();
                                Log.Socket.Info("There was an exception when sending message to the server at Abort transaction" + ex.Message);
                                return responseStatus;
                            }

                            // The answer is whatever the server reports. The active row is not
                            // changed here on either outcome.
                            responseStatus.Status = serverResponseStatus.Status.ToString();
                            responseStatus.Code = serverResponseStatus.Code;
                            Guid emptyGuid = Guid.Empty;
                            if (responseStatus.Status == ResponseStatusEnum.success.ToString())
                            {
                                Log.Socket.Info("-----------------------------------------------");
                                Log.Socket.Info("Abort Transaction");
                                Log.Socket.Info("Third Party:" + abortModel.MobileApplicationId);
                                Log.Socket.Info("Response Status:" + responseStatus.Status);
                                Log.Socket.Info("Response Status Code:" + responseStatus.Code);
                                Log.Socket.Info("Transaction Guid:" + transactionStatus.TransactionGuid);
                            }
                            else
                            {
                                Log.Socket.Info("-----------------------------------------------");
                                Log.Socket.Info("Abort Transaction");
                                Log.Socket.Info("Abort operation failed. The OPT refused Abort transaction request.");
                                Log.Socket.Info("Third Party:" + abortModel.MobileApplicationId);
                                Log.Socket.Info("Response Status:" + responseStatus.Status);
                                Log.Socket.Info("Response Status Code:" + responseStatus.Code);
                                Log.Socket.Info("Transaction Guid:" + transactionStatus.TransactionGuid);
                            }
                        }
                        else
                        {
                            responseStatus.Status = ResponseStatusEnum.failure.ToString();
                            responseStatus.Code = transactionStatus.ActionCode == null ? "1026" : transactionStatus.ActionCode;
                            Log.Socket.Error("-----------------------------------------------");
                            Log.Socket.Error("Abort Transaction");
                            Log.Socket.Error("Transaction status doesn't allow abort operation");
                            Log.Socket.Error("Response Status:" + responseStatus.Status);
                            Log.Socket.Error("Response Status Code:" + responseStatus.Code);
                        }

                    }

                }

            }
            catch (Exception e)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Filling/AbortTransaction");
                Log.WebAPI.Error("Error at AbortTransaction Service.");
                throw e;
            }

            return responseStatus;

        }

        /// <summary>
        /// Method to Card Transaction.
        /// </summary>
        /// <param name="cardTransactionModel">CardTransaction model with pump number and site id</param>
        /// <returns>A model with the status</returns>
        [HttpPost]
        [ThirdPartyAuthorization]
        [Route("api/CardTransaction")]
        public async Task<StatusReleasePumpModelForThirdParty> CardTransaction([FromBody]CardTransactionModelForThirdParty cardTransactionModel)
        {
            // The response fields stay unset until a branch below assigns them.
            StatusReleasePumpModelForThirdParty responseStatus = new StatusReleasePumpModelForThirdParty();
            // Each validation error is logged before the HTTP 400, as in ReleasePump.
            if (!ModelState.IsValid)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("ThirdPartyFilling/CardTransaction");
                Log.WebAPI.Error("Invalid ModelState");
                foreach (var modelState in ModelState.Values)
                {
                    foreach (var error in modelState.Errors)
                    {
                        Log.WebAPI.Error(error.ErrorMessage);
                    }
                }

                throw new HttpResponseException(HttpStatusCode.BadRequest);
            }

            MPPAServer.MPPAServicesClient mppaServices = new MPPAServer.MPPAServicesClient();

            try
            {
                var db = new MPPAEntities();
                int? PumpNo;


                // Pump number zero is looked up as a null pump, the same convention as the other
                // actions.
                PumpNo = null;
                if (cardTransactionModel.PumpNumber != 0)
                {
                    PumpNo = cardTransactionModel.PumpNumber;
                }
                else
                {
                    PumpNo = null;
                }

                // The active row, station, terminal and mandator are read first. A failure in any
                // of these lookups is answered with code 1030 by the method's catch.
                var transactionStatus = _activeTransactionStatusClass.GetActiveTransactionForThirdParty(cardTransactionModel.SiteId, cardTransactionModel.MobileApplicationId, PumpNo);
                StationModel station = _station.GetStationByCardAcceptorId(cardTransactionModel.SiteId);
                TerminalModel terminal = _terminal.GetTerminalByPumpAndCardAcceptorId(cardTransactionModel.PumpNumber, cardTransactionModel.SiteId);
                MandatorModel mandator = _mandator.GetMandator(station.MandatorGuid);
                GroupCodeMapping groupCode = new GroupCodeMapping();

                PaymentModel payment = new PaymentModel();
                // Payment method ids are mapped to group codes as in ReleasePump. An unknown id
                // aborts the transaction and answers code 1059.
                if (cardTransactionModel.Payment.PaymentMethodID != null)
                {
                    groupCode = _groupCode.GetGroupCodeForThirdParty(cardTransactionModel.Payment.PaymentMethodID, cardTransactionModel.MobileApplicationId);
                    if (groupCode != null)
                    {
                        payment.PaymentMethodID = groupCode.GroupCode;
                    }
                    else
                    {
                        AbortTransactionModelForThirdParty abort = new AbortTransactionModelForThirdParty
                        {
                            MobileApplicationId = cardTransactionModel.MobileApplicationId,
                            PumpNumber = cardTransactionModel.PumpNumber,
                            SiteId = cardTransactionModel.SiteId,
                            TransactionGuid = cardTransactionModel.TransactionGuid
                        };

                        var abortTrans = await AbortTransaction(abort);
                        responseStatus.Status = ResponseStatusEnum.failure.ToString();
                        responseStatus.Code = "1059";
                        return responseStatus;
                    }
                }
                else
                {
                    payment.PaymentMethodID = cardTransactionModel.MobileApplicationId;
                }

                payment.PaymentToken = cardTransactionModel.Payment.PaymentToken;
                payment.PaymentTimeStamp = cardTransactionModel.Payment.PaymentTimeStamp;
                // The maximum is the request's Amount converted to decimal. Unlike ReleasePump, no
                // mandator DecreasingAmount is taken off.
                payment.MaxAmount = Convert.ToDecimal(cardTransactionModel.Amount);
                payment.Currency = mandator.ThirdPartyCurrency;



                // Without an active row for this site, application and pump, the answer is code
                // 1008 with an empty guid.
                if (transactionStatus == null)
                {
                    responseStatus.Status = ResponseStatusEnum.failure.ToString();
                    responseStatus.Code = "1008";
                    responseStatus.TransactionGuid = Guid.Empty;

                }
                else
                {
                    // A card transaction is refused with code 1063 on VELTATRO stations and for
                    // any active row that carries a transaction match code, which the indoor
                    // reservation in ReservePump returns.
                    if (station.Protocol == "VELTATRO" || transactionStatus.TransactionMatchCode != null)
                    {

                        responseStatus.Status = ResponseEnum.failure.ToString();
                        responseStatus.Code = "1063";
                    }
                    else
                    {

                        // Only a COMPLETED row is sent for card authorization. It is sent with the
                        // request's guid, the payment built above and no product list.
                        if (transactionStatus.Status == TransactionStatusEnum.COMPLETED.ToString())
                        {

                            ResponseStatus serverResponseStatus = new ResponseStatus();
                            try
                            {
                                serverResponseStatus = await mppaServices.AuthorizCardAcqAsync(cardTransactionModel.SiteId,
                                                                    terminal.WorkstationID,
                                                                    cardTransactionModel.PumpNumber,
                                                                    string.Empty,
                                                                    -1,
                                                                    cardTransactionModel.MobileApplicationId,
                                                                    cardTransactionModel.TransactionGuid,
                                                                    payment,
                                                                    null,
                                                                    null);
                            }
                            catch (Exception ex)
                            {
                                responseStatus.Code = "1046";
                                responseStatus.Status = ResponseStatusEnum.failure.ToString();
                                Log.Socket.Info("There was an exception when sending message to the server at Authorize Card" + ex.Message);
                                return responseStatus;
                            }


                            responseStatus.Status = serverResponseStatus.Status.ToString();
                            responseStatus.Code = serverResponseStatus.Code;

                            // The row is read again only to return its current guid. Unlike
                            // ReleasePump, the payment details are not saved on the transaction
                            // row.
                            transactionStatus = _activeTransactionStatusClass.GetActiveTransactionForThirdParty(cardTransactionModel.SiteId, cardTransactionModel.MobileApplicationId, PumpNo);
                            if (transactionStatus != null)
                            {
                                responseStatus.TransactionGuid = transactionStatus.TransactionGuid.HasValue ? transactionStatus.TransactionGuid : Guid.Empty;
                            }
                            else
                            {
                                responseStatus.TransactionGuid = Guid.Empty;
                            }

                        }
                        else if (transactionStatus.Status == TransactionStatusEnum.ABORTED.ToString())
                        {
                            responseStatus.Status = ResponseStatusEnum.failure.ToString();
                            responseStatus.Code = "1062";
                            responseStatus.TransactionGuid = Guid.Empty;

                            if (transactionStatus.TransactionGuid.HasValue)
                            {
                                _activeTransactionStatusClass.DeleteStatus(transactionStatus.TransactionGuid.Value);
                            }
                        }
                        else
                        {
                            responseStatus.Status = ResponseStatusEnum.failure.ToString();
                            responseStatus.Code = "1061";

                        }
                    }
                }

                var emptyGuid = Guid.Empty;

                // The logging below records the outcome and does not change the response.
                if (responseStatus.Status.Equals(ResponseStatusEnum.success.ToString()))
                {
                    if (transactionStatus != null)
                    {
                        Log.Socket.Info("-----------------------------------------------");
                        Log.WebAPI.Info("CardTransaction");
                        Log.Socket.Info("Response Status:" + responseStatus.Status);
                        Log.Socket.Info("Response Status Code:" + responseStatus.Code);
                        Log.Socket.Info("Transaction Guid:" + responseStatus.TransactionGuid);

                    }
                    else
                    {
                        Log.Socket.Error("-----------------------------------------------");
                        Log.WebAPI.Error("CardTransaction");
                        Log.Socket.Error(("No active transactions were found for ThirdParty:" + cardTransactionModel.MobileApplicationId));
                    }
                }
                else
                {
                    if (transactionStatus != null)
                    {
                        Log.Socket.Error("-----------------------------------------------");
                        Log.WebAPI.Error("CardTransaction");
                        Log.Socket.Error("Response Status:" + responseStatus.Status);
                        Log.Socket.Error("Response Status Code:" + responseStatus.Code);
                    }
                    else
                    {
                        Log.Socket.Error("-----------------------------------------------");
                        Log.WebAPI.Error("CardTransaction");
                        Log.Socket.Error("Response Status:" + responseStatus.Status);
                        Log.Socket.Error("Response Status Code:" + responseStatus.Code);
                    }
                }

            }
            catch (Exception ex)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("CardTransaction");
                Log.WebAPI.Error("Filling/CardTransaction");
                Log.WebAPI.Error("Error at CardTransaction Service.");
                Log.WebAPI.Error(ex.Message);
                responseStatus.Status = ResponseStatusEnum.failure.ToString();
                responseStatus.Code = "1030";
            }

            return responseStatus;
        }

        /// <summary>
        /// Get the the status of a transaction
        /// </summary>
        /// <param name="TransactionStatus">Object with Mobile Application Id</param>
        /// <returns>Transaction status</returns>
        [ThirdPartyAuthorization]
        [HttpPost]
        [Route("api/TransactionStatus")]
        public TransactionStatusResponseModel TransactionStatus([FromBody]TransactionStatusModel TransactionStatus)
        {
            // The response starts as success and becomes failure only when the repository's code
            // is not "0".
            TransactionStatusResponseModel responseStatus = new TransactionStatusResponseModel();
            responseStatus.Status = StatusEnum.success.ToString();
            if (!ModelState.IsValid)
            {
                throw new HttpResponseException(HttpStatusCode.BadRequest);
            }

            // A malformed TransactionGuid makes Guid.Parse throw. This method has no catch, so the
            // exception leaves the action.
            Guid transactionGuid = Guid.Parse(TransactionStatus.TransactionGuid);
            // The repository looks up the status by guid, application id and site id, and returns
            // a code together with the status text.
            StatusModel transStatus = _activeTransactionStatusClass.GetStatusByTransactionForThirdParty(transactionGuid, TransactionStatus.MobileApplicationId, TransactionStatus.SiteId);

            // For example, a repository code of "0" keeps success, and any other code, such as
            // "1008", marks the response as failure. The code and status text are returned either
            // way.
            if (transStatus.Code != "0")
            {
                responseStatus.Status = StatusEnum.failure.ToString();
            }
            responseStatus.Code = transStatus.Code;
            responseStatus.TransactionStatus = transStatus.Status;
            return responseStatus;
        }

        /// <summary>
        /// Method to get the transaction details by transaction guid.
        /// </summary>
        /// <param name="TransDetails">Transaction details model</param>
        /// <returns>Transaction details</returns>
        [ThirdPartyAuthorization]
        [HttpPost]
        [Route("api/TransactionDetails")]
        public TransactionDetailsResponseModel TransactionDetails([FromBody]TransactionDetailsModel TransDetails)
        {
            // The repository gets its own context, which is made before validation and so also on
            // requests that are refused.
            TransactionClass repository = new TransactionClass(new MPPAEntities());

            if (!ModelState.IsValid)
            {
                throw new HttpResponseException(HttpStatusCode.BadRequest);
            }

            // When the caller does not own the transaction at this site, an empty details model is
            // returned with the normal response instead of an error.
            if (!IsOwnTransaction(TransDetails))
            {
                return new TransactionDetailsResponseModel();
            }

            // The repository call receives the guid as the request's string, along with the site
            // and the application id.
            TransactionDetailsResponseModel response = repository.GetTransactionData(TransDetails.TransactionGuid, TransDetails.SiteId, TransDetails.MobileApplicationId);
            return response;
        }

        /// <summary>
        /// This method gets the receipt for indoor or outdoor transactions.
        /// </summary>
        /// <param name="TransDetails">Transaction details model</param>
        /// <returns></returns>
        [ThirdPartyAuthorization]
        [HttpPost]
        [Route("api/GetReceipt")]
        public IQueryable<ReceiptModel> GetReceipt([FromBody]TransactionDetailsModel TransDetails)
        {
            if (!ModelState.IsValid)
            {
                throw new HttpResponseException(HttpStatusCode.BadRequest);
            }
            // The receipt repository gets a new context for this request.
            _receipt = new ReceiptClass(new MPPAEntities());

            // The guid is parsed before the ownership check, so a malformed value throws before
            // any database access.
            Guid tranGuid = Guid.Parse(TransDetails.TransactionGuid);
            List<ReceiptModel> lines = new List<ReceiptModel>();
            // A transaction the caller does not own yields an empty list, not an error.
            if (!IsOwnTransaction(TransDetails))
            {
                return lines.AsQueryable();
            }
            // The lines are materialized with ToList and returned in the repository's order.
            // Unlike the receipt logged in ReleasePump, they are not sorted by OrderNumber here.
            lines = _receipt.GetReceiptForThirdParty(TransDetails.MobileApplicationId, tranGuid).ToList();

            return lines.AsQueryable();
        }

        /// <summary>
        /// This method gets the receipt for indoor or outdoor transactions.
        /// </summary>
        /// <param name="TransDetails">Transaction details model</param>
        /// <returns></returns>
        [ThirdPartyAuthorization]
        [HttpPost]
        [Route("api/GetReceiptImproved")]
        public ReceiptFromTransactionModel GetReceiptImproved([FromBody]TransactionDetailsModel TransDetails)
        {
            if (!ModelState.IsValid)
            {
                throw new HttpResponseException(HttpStatusCode.BadRequest);
            }

            // A malformed guid makes Parse throw, and the exception leaves the action.
            Guid tranGuid = Guid.Parse(TransDetails.TransactionGuid);
            ReceiptFromTransactionModel recTrans = new ReceiptFromTransactionModel();

            var db = new MPPAEntities();
            // The transaction is fetched by guid alone. Its site and owner are checked by
            // IsOwnTransaction before any field is copied.
            Transaction tran = db.Transactions.Where(t => t.Guid == tranGuid).FirstOrDefault();

            // When the transaction is missing or belongs to someone else, an empty model is
            // returned. Otherwise the stored receipt is copied as it is, with the start and end
            // times and the status.
            if (tran != null && IsOwnTransaction(TransDetails))
            {
                recTrans.Guid = tran.Guid;
                recTrans.StartDateTime = tran.StartDateTime;
                recTrans.EndDateTime = tran.EndDateTime;
                recTrans.Status = tran.Status;
                recTrans.Receipt = tran.Receipt;
            }

            return recTrans;
        }

        /// <summary>
        /// Whether the request's application id is the signed-in third party's and the transaction was
        /// made at the request's site.
        /// </summary>
        private bool IsOwnTransaction(TransactionDetailsModel TransDetails)
        {
            // The guid is parsed again here, so a malformed value throws even when the caller
            // already parsed it.
            Guid tranGuid = Guid.Parse(TransDetails.TransactionGuid);
            // The signed-in name comes from the request's principal, which ThirdParties rows are
            // matched against by Username.
            string username = User.Identity.Name;
            using (MPPAEntities db = new MPPAEntities())
            {
                // Both checks must hold. First, a ThirdParties row must pair the signed-in
                // username with the requested application id. Second, the transaction with this
                // guid must have been made on a terminal whose station's card acceptor id equals
                // SiteId. Because of &&, the transaction query runs only after the first check
                // passes.
                return db.ThirdParties.Any(t => t.Username == username && t.MobileApplicationId == TransDetails.MobileApplicationId)
                    && db.Transactions.Any(t => t.Guid == tranGuid && db.Terminals.Any(x => x.Guid == t.TerminalGuid && x.Station.CardAcceptorID == TransDetails.SiteId));
            }
        }
    }
}
