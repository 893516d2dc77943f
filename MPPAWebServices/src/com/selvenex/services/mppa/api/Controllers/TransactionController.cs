/*
 * Serves cookie-authorized HTTP endpoints that read, describe and delete transactions stored
 * through the MPPAEntities context. GetTransactions and GetTransactionData both resolve a
 * transaction by Guid, search the transaction's terminal and pumps for the product sold, and
 * derive a quantity from the stored amounts. GetTransactions also turns card or payment data into
 * display strings, where "-" stands for a missing value. The delete endpoints check the logged-in
 * user's session and rights before handing the work to TransactionClass, and GetReceiptForWeb
 * copies receipt fields into a flat model. Each action opens its own context instances, and no
 * state is shared between requests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using com.selvenex.services.mppa.datamodel;
using com.selvenex.services.mppa.businessLayer.Models;
using com.selvenex.services.mppa.api.Assets;
using System.Net;
using com.selvenex.services.mppa.logger;
using com.selvenex.services.mppa.businessLayer.Models.BusinessLogic;
using com.selvenex.services.mppa.api.App_Start;
using com.selvenex.services.mppa.businessLayer.Models.Models;
using TransactionReportModel = com.selvenex.services.mppa.businessLayer.Models.TransactionReportModel;

namespace com.selvenex.services.mppa.api.Controllers
{
    public class TransactionController : ApiController
    {
        /// <summary>
        /// Builds a display model for one transaction. A TransactionType of
        /// "ActiveTransactionStatus" reads the active-status table and fills only identity, PIN,
        /// odometer and card fields. Any other value reads the stored transaction and also fills
        /// article, quantity, unit and price strings.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public IHttpActionResult GetTransactions([FromBody] TransactionGuid Guid)
        {
            UserClass User = new UserClass(new MPPAEntities());
            var userLogged = User.GetUserLoggedIn();

            var db = new MPPAEntities();
            TransactionReportModel model = new TransactionReportModel();

            // The parameter named Guid hides the System.Guid type, so the type is fully qualified
            // here. Parse throws on a string that is not a valid Guid, which ends the request
            // before any query runs.
            var transactionGuid = System.Guid.Parse(Guid.Guid); 
            // This row is loaded even for the active-status branch, because its PaymentToken,
            // GroupCode, Information, Correlation_ID, UserId and CardId fill the card fields when
            // no card is linked.
            var transaction = db.Transactions.Where(t => t.Guid == transactionGuid).FirstOrDefault();
            if (Guid.TransactionType == "ActiveTransactionStatus")
            {
                // Active transactions are read from TransactionActiveStatus using the same Guid as
                // the stored transaction.
                var transactionActiveStatus = db.TransactionActiveStatus.FirstOrDefault(t => t.Guid == transactionGuid);

                model.Guid = transactionActiveStatus.Guid;
                // Null or empty text fields become "-", so the client always receives a printable
                // value.
                model.EncryptedPIN = (!String.IsNullOrEmpty(transactionActiveStatus.EncryptedPIN)) ? transactionActiveStatus.EncryptedPIN : "-";
                model.Odometer = (!String.IsNullOrEmpty(transactionActiveStatus.Odometer)) ? transactionActiveStatus.Odometer : "-";
                model.CardId = (!String.IsNullOrEmpty(transactionActiveStatus.CardId)) ? transactionActiveStatus.CardId : "-";
                model.TransactionMatchCode = (!String.IsNullOrEmpty(transactionActiveStatus.TransactionMatchCode)) ? transactionActiveStatus.TransactionMatchCode : "-";
                model.CeWTransactionID = transactionActiveStatus.CeWTransactionID;

                // Card data is resolved in a fixed order: a linked card wins, then a
                // PaymentTransaction row for this Guid, then the transaction's own token fields.
                if (transactionActiveStatus.CardGuid == null)
                {
                    // SingleOrDefault returns null when no payment row exists and throws when more
                    // than one row shares the Guid.
                    var paymentTransaction = db.PaymentTransactions.Where(pT => pT.TransactionGuid == transactionGuid).SingleOrDefault();

                    if(paymentTransaction != null)
                    {
                        // Get Payment transaction info
                        model.CardNumber = "-";
                        // Inside this branch paymentTransaction is already known to be non-null,
                        // so PAN takes the masked number and GroupCode takes the payment means.
                        model.PAN = paymentTransaction != null ? paymentTransaction.MaskedNumber : "-";
                        model.CardSystem = "-";

                        model.GroupCode = paymentTransaction != null ? paymentTransaction.PaymentMeans : "-";
                        model.CardInformation = "-";
                    }
                    else
                    {
                        // If transaction was made through Punctual services
                        model.CardNumber = "-";
                        // The fallback reads from the stored transaction row, not from the
                        // active-status row.
                        model.PAN = transaction.PaymentToken != null ? transaction.PaymentToken : "-";
                        model.CardSystem = "-";

                        model.GroupCode = transaction.GroupCode != null ? transaction.GroupCode : "-";
                        model.CardInformation = transaction.Information != null ? transaction.Information : "-";

                        // Payment transaction info whrn use is made from Ryd App
                        if (!String.IsNullOrEmpty(transaction.Correlation_ID) && String.IsNullOrEmpty(transaction.UserId))
                        {
                            // With a correlation id but no user id, the transaction is tagged with
                            // the fixed group code. The card id replaces the payment token as PAN,
                            // and the correlation id is passed on to the model.
                            model.PAN = transaction.CardId != null ? transaction.CardId : "-";
                            model.GroupCode = "RYD";
                            model.CardInformation = "RYD";
                            model.CorrelationId = transaction.Correlation_ID;
                        }
                    }
                    
                }
                else
                {
                    // Card that are assigned within punctual
                    model.CardNumber = transactionActiveStatus.Card != null ? transactionActiveStatus.Card.Number : "-";
                    model.PAN = transactionActiveStatus.Card != null ? transactionActiveStatus.Card.PAN : "-";
                    // Nested conditionals fall back to "-" when either the card or its
                    // CardSystemType is missing. CardLayout and VehicleLicensePlate below follow
                    // the same pattern.
                    model.CardSystem = transactionActiveStatus.Card != null ? transactionActiveStatus.Card.CardSystemType != null ? transactionActiveStatus.Card.CardSystemType.Description : "-" : "-";

                    model.GroupCode = transactionActiveStatus.Card != null ? transactionActiveStatus.Card.CardLayout != null ? transactionActiveStatus.Card.CardLayout.GroupCode : "-" : "-";
                    model.CardInformation = transactionActiveStatus.Card != null ? transactionActiveStatus.Card.VehicleLicensePlate != null ? transactionActiveStatus.Card.VehicleLicensePlate : "-" : "-";
                }

            }
            else
            { 
                // Queries the same row as transaction above. All non-card fields in this branch
                // come from this copy.
                var transactions = db.Transactions.Where(t => t.Guid == transactionGuid).FirstOrDefault();

  

                // When no terminal matches, product stays an empty Product and Article is left
                // unset by the product search.
                var terminal = db.Terminals.Where(t => t.Guid == transactions.TerminalGuid).FirstOrDefault();
                Product product = new Product();

                if(terminal != null)
                {
                    var station = db.Stations.Where(s => s.Guid == terminal.StationGuid).FirstOrDefault();
                    // A PumpNumber of -1 makes the search cover every pump of the terminal instead
                    // of a single pump.
                    if (transactions.PumpNumber == -1)
                    {
                        var pumps = db.Pumps.Where(p => p.TerminalGuid == terminal.Guid);
                        // Each pump's links are scanned for a product whose ProductCode equals the
                        // transaction's. The inner break ends only the link scan. The outer loop
                        // stops only once the found product has AdditionalProductInfo, so a match
                        // without that text can be replaced by a match on a later pump.
                        foreach (var pmp in pumps)
                        {
                            var productPumpLinks = db.ProductPumpLinks.Where(l => l.PumpGuid == pmp.Guid);
                            foreach (var prod in productPumpLinks)
                            {
                                var Products = db.Products.AsQueryable().Where(p => p.Guid == prod.ProductGuid).FirstOrDefault();
                                if (Products.ProductCode == transactions.ProductCode)
                                {
                                    product = Products;
                                    break;
                                }
                            }
                            if (product.AdditionalProductInfo != null)
                                break;
                        }
                    }
                    else
                    {
                        // With a concrete pump number, only that pump on the terminal is searched.
                        // If no such pump exists, product stays empty.
                        var pump = db.Pumps.Where(p => p.TerminalGuid == terminal.Guid && p.PumpNumber == transactions.PumpNumber).FirstOrDefault();
                        if (pump != null)
                        {
                            var productPumpLinks = db.ProductPumpLinks.Where(l => l.PumpGuid == pump.Guid);
                            foreach (var prod in productPumpLinks)
                            {
                                var Products = db.Products.AsQueryable().Where(p => p.Guid == prod.ProductGuid).FirstOrDefault();
                                if (Products.ProductCode == transactions.ProductCode)
                                {
                                    product = Products;
                                    break;
                                }
                            }
                        }
                    }

                    // Stations using the VELTATRO protocol show the transaction's stored
                    // ProductName. All other stations show the matched product's
                    // AdditionalProductInfo, or "-".
                    if (station.Protocol == "VELTATRO")
                    {
                        model.Article = transactions.ProductName;
                    }
                    else
                    {
                        model.Article = product.AdditionalProductInfo != null ? product.AdditionalProductInfo : "-";
                    }
                }
               

                model.Guid = transactions.Guid;

                // ConsumedEnergy, when present, is taken as the quantity, and ProductName
                // overrides any article chosen above. The same override applies for the fixed
                // ExternalCustomer value below, which sets quantity to -1.
                if (transactions.ConsumedEnergy != null)
                {
                    model.Article = transactions.ProductName;
                    model.Quantity = transactions.ConsumedEnergy.Value;
                }
                else if (transactions.ExternalCustomer == "Smartlab")
                {
                    model.Article = transactions.ProductName;
                    model.Quantity = Convert.ToDecimal(-1);
                }
                else
                    model.Quantity = transactions.TotalAmount != null && transactions.ProductUnitPrice != null && transactions.ProductUnitPrice.Value != 0 ? transactions.TotalAmount.Value / transactions.ProductUnitPrice.Value : 0;

                model.Unit = transactions.ProductUnitMeasure != null ? transactions.ProductUnitMeasure : "-";
                // Prices become text with the currency appended, so 1.50 and EUR give "1.50 EUR".
                // A null currency leaves a trailing space.
                model.UnitPrice = transactions.ProductUnitPrice != null ? transactions.ProductUnitPrice.ToString() + " " + transactions.Currency : "-";
                model.TotalAmount = transactions.TotalAmount != null ? transactions.TotalAmount + " " + transactions.Currency : "-";

                model.EncryptedPIN = !String.IsNullOrEmpty(transactions.EncryptedPIN) ? transactions.EncryptedPIN : "-";

                model.Odometer = !String.IsNullOrEmpty(transactions.Odometer) ? transactions.Odometer : "-";
                model.CardId = !String.IsNullOrEmpty(transactions.CardId) ? transactions.CardId : "-";
                model.TransactionMatchCode = !String.IsNullOrEmpty(transactions.TransactionMatchCode) ? transactions.TransactionMatchCode : "-";

                model.CeWTransactionID = transactions.CeWTransactionID;

                // Follows the same card resolution order as the active-status branch, but the
                // linked card is read from transactions.Card.
                if (transactions.CardGuid == null)
                {
                    var paymentTransaction = db.PaymentTransactions.Where(pT => pT.TransactionGuid == transactionGuid).SingleOrDefault();

                    if (paymentTransaction != null)
                    {
                        // Get Payment transaction info
                        model.CardNumber = "-";
                        model.PAN = paymentTransaction != null ? paymentTransaction.MaskedNumber : "-";
                        model.CardSystem = "-";

                        model.GroupCode = paymentTransaction != null ? paymentTransaction.PaymentMeans : "-";
                        model.CardInformation = "-";
                    }
                    else
                    {
                        // If transaction was made through Punctual services
                        model.CardNumber = "-";
                        // These fallbacks read transaction, loaded at the start, which is the same
                        // database row as transactions.
                        model.PAN = transaction.PaymentToken != null ? transaction.PaymentToken : "-";
                        model.CardSystem = "-";

                        model.GroupCode = transaction.GroupCode != null ? transaction.GroupCode : "-";
                        model.CardInformation = transaction.Information != null ? transaction.Information : "-";

                        // Payment transaction info whrn use is made from Ryd App
                        if (!String.IsNullOrEmpty(transaction.Correlation_ID) && String.IsNullOrEmpty(transaction.UserId))
                        {
                            model.PAN = transaction.CardId != null ? transaction.CardId : "-";
                            model.GroupCode = "RYD";
                            model.CardInformation = "RYD";
                            model.CorrelationId = transaction.Correlation_ID;
                        }
                    }

                }
                else
                {
                    // Card that are assigned within punctual
                    model.CardNumber = transactions.Card != null ? transactions.Card.Number : "-";
                    model.PAN = transactions.Card != null ? transactions.Card.PAN : "-";
                    model.CardSystem = transactions.Card != null ? transactions.Card.CardSystemType != null ? transactions.Card.CardSystemType.Description : "-" : "-";

                    model.GroupCode = transactions.Card != null ? transactions.Card.CardLayout != null ? transactions.Card.CardLayout.GroupCode : "-" : "-";
                    model.CardInformation = transactions.Card != null ? transactions.Card.VehicleLicensePlate != null ? transactions.Card.VehicleLicensePlate : "-" : "-";
                }
            }

            // The model is returned with status 200 whichever branch filled it.
            return Ok(model);
        }


        /// <summary>
        /// Returns numeric data for one transaction after checking the user's mobile session. An
        /// unknown Guid yields an empty model rather than an error.
        /// </summary>
        [HttpGet]
        [CookieAuthorize]
        public TransactionModelExternal GetTransactionData ([FromUri] string transactionGUID)
        {
            // Extracts the token from the raw Cookie header. For "a=xyz; b=1", splitting on '='
            // gives "xyz; b", and splitting that on ';' or ',' gives "xyz".
            var sessionValue = System.Web.HttpContext.Current.Request.Headers["Cookie"].Split('=')[1].Split(';', ',')[0];
            UserClass User = new UserClass(new MPPAEntities());
            var user = User.GetUserLoggedIn();
            var session = User.GetUserMobileSession(user.Id);

            // Returns 401 when there is no mobile session, the token differs from the cookie
            // value, or the expiration time is past in server local time.
            if (session == null || session.Token != sessionValue || session.ExpirationTime < DateTime.Now)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Station/GetStations");
                Log.WebAPI.Error("The session for the provided token has expired");
                throw new HttpResponseException(HttpStatusCode.Unauthorized);
            }

            var db = new MPPAEntities();
            TransactionModelExternal model = new TransactionModelExternal();

            var transactionGuid = Guid.Parse(transactionGUID);
            var transactions = db.Transactions.Where(t => t.Guid == transactionGuid).FirstOrDefault();
            // A missing transaction skips the terminal lookup, so terminal stays null and no
            // product search runs.
            var terminal = transactions != null ? db.Terminals.Where(t => t.Guid == transactions.TerminalGuid).FirstOrDefault() : null;
            Product product = new Product();

            if (terminal != null)
            {
                // The product search follows the same rules as GetTransactions, including the -1
                // pump rule and the early stop on AdditionalProductInfo.
                if (transactions.PumpNumber == -1)
                {
                    var pumps = db.Pumps.Where(p => p.TerminalGuid == terminal.Guid);
                    foreach (var pmp in pumps)
                    {
                        var productPumpLinks = db.ProductPumpLinks.Where(l => l.PumpGuid == pmp.Guid);
                        foreach (var prod in productPumpLinks)
                        {
                            var Products = db.Products.AsQueryable().Where(p => p.Guid == prod.ProductGuid).FirstOrDefault();
                            if (Products.ProductCode == transactions.ProductCode)
                            {
                                product = Products;
                                break;
                            }
                        }
                        if (product.AdditionalProductInfo != null)
                            break;
                    }
                }
                else
                {
                    var pump = db.Pumps.Where(p => p.TerminalGuid == terminal.Guid && p.PumpNumber == transactions.PumpNumber).FirstOrDefault();
                    if (pump != null)
                    {
                        var productPumpLinks = db.ProductPumpLinks.Where(l => l.PumpGuid == pump.Guid);
                        foreach (var prod in productPumpLinks)
                        {
                            var Products = db.Products.AsQueryable().Where(p => p.Guid == prod.ProductGuid).FirstOrDefault();
                            if (Products.ProductCode == transactions.ProductCode)
                            {
                                product = Products;
                                break;
                            }
                        }
                    }
                }
            }

            if (transactions != null)
            {
                model.TransactionGuid = transactionGuid;
                model.PumpNumber = transactions.PumpNumber;
                model.ProductCode = transactions.ProductCode;
                // product starts as new Product() and is never null here. The text is therefore
                // the matched product's AdditionalProductInfo, or null when nothing matched.
                model.AdditionalProductText = product != null ? product.AdditionalProductInfo : null;
                // Follows the same quantity rules as GetTransactions, but the quotient is rounded
                // to 2 decimals: 50 / 1.789 is about 27.9486, which becomes 27.95. Math.Round on a
                // decimal rounds an exact midpoint to the even digit.
                if (transactions.ConsumedEnergy != null)
                {
                    model.Quantity = transactions.ConsumedEnergy.Value;
                }
                else if (transactions.ExternalCustomer == "Smartlab")
                {
                    model.Quantity = Convert.ToDecimal(-1);
                }
                else
                    model.Quantity = transactions.TotalAmount != null && transactions.ProductUnitPrice != null && transactions.ProductUnitPrice.Value != 0 ? Math.Round(transactions.TotalAmount.Value / transactions.ProductUnitPrice.Value, 2) : 0;

                // Amounts stay numeric in this model, and the currency is carried in its own field
                // instead of being appended.
                model.TotalAmount = transactions.TotalAmount;
                model.UnitPrice = transactions.ProductUnitPrice;
                model.Currency = transactions.Currency;

                if (transactions.StartDateTime != null)
                {
                    // SpecifyKind relabels the stored time as UTC without shifting it, and
                    // ToLocalTime then converts it to the server's time zone. For example, 10:00
                    // stored becomes 12:00 on a server at UTC+2.
                    var entryDateUTC = DateTime.SpecifyKind(transactions.StartDateTime.Value, DateTimeKind.Utc);
                    var entryDateLOCAL = entryDateUTC.ToLocalTime();
                    
                    model.StartDate = entryDateLOCAL;
                }

                if (transactions.EndDateTime != null)
                {
                    // End times are converted the same way as start times. A null end time leaves
                    // EndDate at its default.
                    var entryDateUTC = DateTime.SpecifyKind(transactions.EndDateTime.Value, DateTimeKind.Utc);
                    var entryDateLOCAL = entryDateUTC.ToLocalTime();
                    
                    model.EndDate = entryDateLOCAL;
                }
            }

            return model;
        }


        /// <summary>
        /// Deletes one transaction. Session validity is checked first, then the user's permission
        /// list must contain "ErroneousTransactions/Delete", otherwise the request ends with 403.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public IHttpActionResult DeleteTransaction([FromBody] TransactionGuid Guid)
        {
            UserClass User = new UserClass(new MPPAEntities());
            TransactionClass Transaction = new TransactionClass(new MPPAEntities());
            UserModel user = User.GetUserLoggedIn();

            Assets.Utils.CheckSessionValidity(User, user);

            List<string> transactionPermissions = User.GetUserPermissions(user.Id);
            // The permission check is an exact, case-sensitive string match against the list
            // returned for the user id.
            if (!transactionPermissions.Contains("ErroneousTransactions/Delete"))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("ErroneousTransactions/Delete");
                Log.WebAPI.Error("Invalid permissions for user: " + user.UserName + "- " + user.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            // The deletion and its outcome are handled by TransactionClass. The ResponseObject is
            // returned with status 200 whatever it reports.
            ResponseObject response = Transaction.DeleteTransaction(Guid);
            return Ok(response);
        }

        /// <summary>
        /// Deletes a batch of transactions. Unlike single deletion, access here depends only on the
        /// IsGlobalAdmin flag, not on the permission list.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public IHttpActionResult DeleteSelectedTransactions(List<GuidModel> Transactions)
        {
            UserClass User = new UserClass(new MPPAEntities());
            TransactionClass Transaction = new TransactionClass(new MPPAEntities());
            UserModel user = User.GetUserLoggedIn();

            Assets.Utils.CheckSessionValidity(User, user);

            if (!user.IsGlobalAdmin)
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("ErroneousTransactions/DeleteSelected");
                Log.WebAPI.Error("Invalid permissions for user: " + user.UserName + "- " + user.Id);
                throw new HttpResponseException(HttpStatusCode.Forbidden);
            }

            // The list is passed to TransactionClass as received, including when it is empty.
            ResponseObject response = Transaction.DeleteSelectedTransactions(Transactions);
            return Ok(response);
        }

        /// <summary>
        /// Returns the stored receipt and its status data for one transaction after the session
        /// check.
        /// </summary>
        [HttpPost]
        [CookieAuthorize]
        public ReceiptFromTransactionModel GetReceiptForWeb([FromBody] GuidModel transactionGuid)
        {
            var db = new MPPAEntities();
            UserClass User = new UserClass(db);
            UserModel user = User.GetUserLoggedIn();
            Assets.Utils.CheckSessionValidity(User, user);
            var session = User.GetUserWebSiteSession(user.Id);
            var receiptForWebTransactionGuid = transactionGuid.ModelGuid;

            // The id is looked up by the authenticated identity name rather than taken from the
            // user model loaded above.
            var userIdReceiptForWeb = User.GetUserInfoByUsername(this.User.Identity.Name).Id;

            ReceiptFromTransactionModel receiptFromTransaction = new ReceiptFromTransactionModel();

            // Finds the transaction by ModelGuid. When no row matches, the returned model keeps
            // its default values instead of producing an error response.
            var transactions = db.Transactions.Where(t => t.Guid == transactionGuid.ModelGuid).FirstOrDefault();
            if (transactions != null)
            {
                receiptFromTransaction.Guid = transactions.Guid;
                receiptFromTransaction.UserId = transactions.UserId;
                receiptFromTransaction.StartDateTime = transactions.StartDateTime;
                receiptFromTransaction.EndDateTime = transactions.EndDateTime;
                receiptFromTransaction.Status = transactions.Status;
                // The receipt is copied as stored, without any conversion of its content.
                receiptFromTransaction.Receipt = transactions.Receipt;                
            }
            return receiptFromTransaction;
        }
    }
}
