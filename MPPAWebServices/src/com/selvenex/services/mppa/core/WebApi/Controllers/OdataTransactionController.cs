/*
 * Serves OData read endpoints over transaction views and starts transaction exports, with each
 * action opening its own MPPAEntities contexts per request. Every action first resolves the
 * logged-in user through UserClass and validates the session. It then requires a named function
 * for the user's mandator or a named permission for the user, logging and answering 403 Forbidden
 * when it is missing. The request's OData options are applied to an entity set, and the matching
 * rows are copied one by one into response objects; stored UTC start times become server-local
 * times, and missing amounts, currencies and pump numbers get defaults. The report and
 * erroneous-transaction lists also resolve a product name through terminal, pump and product-link
 * lookups, while the export actions hand the filtered query to ExportTransactionsClass on a
 * background task.
 */
using com.selvenex.services.mppa.api.App_Start;
using com.selvenex.services.mppa.api.Assets;
using com.selvenex.services.mppa.businessLayer.Models.BusinessLogic;
using com.selvenex.services.mppa.core;
using com.selvenex.services.mppa.datamodel;
using com.selvenex.services.mppa.logger;
using System;
using System.Linq;
using System.Web.Http;
using Microsoft.AspNet.OData;
using Microsoft.AspNet.OData.Routing;
using System.Collections.Generic;
using com.selvenex.services.mppa.businessLayer.Models;
using System.IO;
using System.Web;
using com.selvenex.services.mppa.businessLayer.Models.Models;
using System.Web.Routing;
using Microsoft.AspNet.OData.Query;
using System.Drawing.Drawing2D;
using System.Threading.Tasks;

namespace com.selvenex.services.mppa.core.WebApi.Controllers
{
    /// <summary>
    /// Holds no fields, so nothing is shared between actions or requests; every action builds its
    /// own contexts and result list.
    /// </summary>
    public class OdataTransactionController : ODataController
    {
        #region Transaction View Minimal

        /// <summary>
        /// Minimal Transaction View exposed directly to OData data
        /// </summary>
        /// <param name="options">Query parameters with ODATA</param>
        /// <returns>Transaction View Model</returns>
        [CookieAuthorize]
        [ODataRoute]
        [ODataRoute("TransactionView")]
        public IHttpActionResult GetTransactionReport(ODataQueryOptions<TransactionView> options)
        {
            // UserClass gets its own context; the transaction query below runs on a separate
            // MPPAEntities instance.
            UserClass userClass = new UserClass(new MPPAEntities());
            UserModel currentUser = userClass.GetUserLoggedIn();
            // Runs before any field of currentUser is read, so the permission lookup below works
            // on the user this check has seen.
            Utils.CheckSessionValidity(userClass, currentUser);

            // Get the user functions and check if the user has access
            List<String> userFunctions = userClass.GetUserFunctions(currentUser.MandatorGuid, false);
            // Access depends on the exact string "Transaction List" being among the functions
            // returned for the user's mandator; List.Contains compares strings by ordinal
            // equality, so case matters.
            if (!userFunctions.Contains("Transaction List"))
            {
                // Logs a separator, the route name and the user's name and Id before the 403, so
                // each refusal can be traced in the WebAPI log.
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Transactions/GetTransactionReport");
                Log.WebAPI.Error("Invalid permissions for user: " + currentUser.UserName + " - " + currentUser.Id);
                throw new HttpResponseException(System.Net.HttpStatusCode.Forbidden);
            }

            MPPAEntities entities = new MPPAEntities();
            // The flags name options that ApplyTo ignores, so the request's $filter, $orderby,
            // $skip and $top shape the query while $select and $expand are skipped. The rows
            // therefore stay whole TransactionView entities, which lets the as-cast on the next
            // line yield a typed query.
            var result = options.ApplyTo(entities.TransactionViews.AsQueryable(), AllowedQueryOptions.Select | AllowedQueryOptions.Expand);
            IQueryable<TransactionView> queryable = result as IQueryable<TransactionView>;

            List<TransactionView> transactionList = new List<TransactionView>();
            // Enumerating runs the database query; each row is copied into a new TransactionView,
            // so the response carries only the fields set in this loop.
            foreach (TransactionView transaction in queryable)
            {
                TransactionView tr = new TransactionView();
                tr.Guid = transaction.Guid;
                // Stored start times are treated as UTC and converted with the server's own time
                // zone; for example 10:00 stored becomes 12:00 on a server running at UTC+2.
                // Reading StartDateTime.Value requires every row to have a start time.
                DateTime startDateTimeUtc = DateTime.SpecifyKind(transaction.StartDateTime.Value, DateTimeKind.Utc);
                DateTime startDate = startDateTimeUtc.ToLocalTime();

                // The station row decides below which source supplies the currency.
                Station station = entities.Stations.Where(s => s.Guid == transaction.StationGuid).FirstOrDefault();
                tr.StartDateTime = startDate;
                tr.Name = transaction.Name;
                // A missing total is sent as 0 rather than null.
                tr.TotalAmount = transaction.TotalAmount == null ? 0 : transaction.TotalAmount;
                // For stations whose Protocol is exactly "VELTATRO", the currency comes from the
                // station's mandator instead of the transaction row.
                if (station.Protocol == "VELTATRO")
                {
                    Mandator mandator = entities.Mandators.Where(m => m.Guid == station.MandatorGuid).FirstOrDefault();
                    tr.Currency = mandator.Currency;
                }
                else
                {
                    // For all other stations, a missing currency is shown as "-".
                    tr.Currency = transaction.Currency != null ? transaction.Currency : "-";
                }
                // A missing pump number becomes 0; the value -1, which other actions here treat as
                // a device without pumps, passes through unchanged.
                tr.PumpNumber = transaction.PumpNumber.HasValue ? transaction.PumpNumber : 0;

                tr.Customer = transaction.Customer;
                tr.IsPSP = transaction.IsPSP;
                tr.Status = transaction.Status;
                // A null environment is reported as the Real enum name; any stored value, Test or
                // otherwise, passes through as it is.
                tr.Environment = transaction.Environment != null ? transaction.Environment : TransactionTypeEnum.Real.ToString();
                tr.UserMandator = transaction.UserMandator;


                transactionList.Add(tr);
            }

            return Ok(transactionList);
        }

        #endregion Transaction View Minimal

        #region Transaction Report

        /// <summary>
        /// Get list of transactions
        /// </summary>
        /// <param name="options">Query parameters with ODATA</param>
        /// <returns>Transaction list from Transaction List</returns>
        [CookieAuthorize]
        [ODataRoute]
        [ODataRoute("TransactionViewForReports")]
        public IHttpActionResult GetTransactionListForReport(ODataQueryOptions<TransactionView> options)
        {
            UserClass userClass = new UserClass(new MPPAEntities());
            UserModel currentUser = userClass.GetUserLoggedIn();
            Utils.CheckSessionValidity(userClass, currentUser);

            // Get the user permissions and check if the user has access
            List<String> userPermissions = userClass.GetUserPermissions(currentUser.Id);
            if (!userPermissions.Contains("Reports/View"))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Report/View Report");
                Log.WebAPI.Error("Invalid permissions for user: " + currentUser.UserName + "- " + currentUser.Id);
                throw new HttpResponseException(System.Net.HttpStatusCode.Forbidden);
            }

            MPPAEntities entities = new MPPAEntities();
            // Same ignored-option rule as above: filtering, ordering and paging apply, while
            // $select and $expand do not.
            var result = options.ApplyTo(entities.TransactionViews.AsQueryable(), AllowedQueryOptions.Select | AllowedQueryOptions.Expand);
            IQueryable<TransactionView> queryable = result as IQueryable<TransactionView>;
            // Rows are mapped into TransactionViewModelList, where the view's Name goes into
            // Station and PumpNumber into Dispenser.
            List<TransactionViewModelList> transactionList = new List<TransactionViewModelList>();

            foreach (TransactionView transaction in queryable)
            {
                TransactionViewModelList tr = new TransactionViewModelList();
                tr.Guid = transaction.Guid;
                // Converts the stored UTC start time to server-local time; every row must have a
                // start time for Value to be read.
                DateTime startDateTimeUtc = DateTime.SpecifyKind(transaction.StartDateTime.Value, DateTimeKind.Utc);
                DateTime startDate = startDateTimeUtc.ToLocalTime();
                tr.Date = startDate;
                tr.Station = transaction.Name;
                tr.TotalAmount = transaction.TotalAmount == null ? 0 : transaction.TotalAmount;
                tr.Currency = transaction.Currency != null ? transaction.Currency : "-";

                // A missing pump number is reported as dispenser 0.
                tr.Dispenser = transaction.PumpNumber != null ? transaction.PumpNumber : 0;

                tr.Customer = transaction.Customer;
                tr.IsPSP = transaction.IsPSP;

                // The terminal is where the product-name search starts; when no terminal matches,
                // ProductName is never assigned for this row, not even to "-".
                var terminal = entities.Terminals.Where(t => t.Guid == transaction.TerminalGuid).FirstOrDefault();

                if (terminal != null)
                {
                    // Starts as an empty Product whose AdditionalProductInfo is null, so when no
                    // match is found the name below falls back to "-".
                    Product prod = new Product();
                    // PumpNumber -1 marks a transaction without a specific pump, so every pump of
                    // the terminal is searched instead of a single one.
                    if (transaction.PumpNumber == -1)
                    {
                        // Devices without pumps
                        var pumpsList = entities.Pumps.Where(p => p.TerminalGuid == terminal.Guid);
                        foreach (var pmp in pumpsList)
                        {
                            // Each link ties a pump to a product; products are fetched one at a
                            // time by Guid and compared by ProductCode.
                            var listProd = entities.ProductPumpLinks.Where(l => l.PumpGuid == pmp.Guid);

                            foreach (var link in listProd)
                            {
                                Product product = entities.Products.AsQueryable().Where(p => p.Guid == link.ProductGuid).FirstOrDefault();
                                // The first linked product whose ProductCode equals the
                                // transaction's is taken, and the inner loop stops there.
                                if (product.ProductCode == transaction.ProductCode)
                                {
                                    prod = product;
                                    break;
                                }
                            }

                            // The outer loop stops only once the chosen product has
                            // AdditionalProductInfo. A match without it keeps the search going
                            // through the remaining pumps, where a later match can replace it.
                            if (prod.AdditionalProductInfo != null)
                            {
                                break;
                            }
                        }
                    }
                    else
                    {
                        // With a real pump number, only the pump carrying that number on this
                        // terminal is searched; if no such pump exists, the name falls back to
                        // "-".
                        var pump = entities.Pumps.Where(p => p.TerminalGuid == terminal.Guid && p.PumpNumber == transaction.PumpNumber).FirstOrDefault();
                        if (pump != null)
                        {
                            var listProd = entities.ProductPumpLinks.Where(l => l.PumpGuid == pump.Guid);

                            foreach (var link in listProd)
                            {
                                Product product = entities.Products.AsQueryable().Where(p => p.Guid == link.ProductGuid).FirstOrDefault();
                                if (product.ProductCode == transaction.ProductCode)
                                {
                                    prod = product;
                                    break;
                                }
                            }
                        }
                    }

                    // Example: a matched product with AdditionalProductInfo "Premium" yields
                    // ProductName "Premium"; no matching link, or a match without info, yields
                    // "-".
                    if (prod.AdditionalProductInfo != null)
                    {
                        tr.ProductName = prod.AdditionalProductInfo;
                    }
                    else
                    {
                        tr.ProductName = "-";
                    }
                }

                tr.Quantity = transaction.Quantity;
                // Only the exact Test enum name is reported as Test; null or any other stored
                // value is reported as Real.
                tr.Environment = transaction.Environment == TransactionTypeEnum.Test.ToString() ? TransactionTypeEnum.Test.ToString() : TransactionTypeEnum.Real.ToString();
                tr.UserMandator = transaction.UserMandator;
                transactionList.Add(tr);
            }

            return Ok(transactionList);
        }

        /// <summary>
        /// Get list of transactions
        /// </summary>
        /// <param name="options">Query parameters with ODATA</param>
        /// <returns>Transaction list from Transaction List</returns>
        [CookieAuthorize]
        [ODataRoute]
        [ODataRoute("MixedTransactionView")]
        public IHttpActionResult GetMixedTransactionList(ODataQueryOptions<MixedTransactionsView> options)
        {
            UserClass userClass = new UserClass(new MPPAEntities());
            UserModel currentUser = userClass.GetUserLoggedIn();
            Utils.CheckSessionValidity(userClass, currentUser);

            // Get the user permissions and check if the user has access
            List<String> userPermissions = userClass.GetUserPermissions(currentUser.Id);
            // Requires the user's "ErroneousTransactions/View" permission first and then the
            // mandator's "ErroneousTransactions" function; failing either one gives 403.
            if (!userPermissions.Contains("ErroneousTransactions/View"))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("ErroneousTransactions/View");
                Log.WebAPI.Error("Invalid permissions for user: " + currentUser.UserName + "- " + currentUser.Id);
                throw new HttpResponseException(System.Net.HttpStatusCode.Forbidden);
            }

            // Get the user functions and check if the user has access
            List<String> userFunctions = userClass.GetUserFunctions(currentUser.MandatorGuid, false);
            if (!userFunctions.Contains("ErroneousTransactions"))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("ErroneousTransactions/GetMixedTransactionList");
                Log.WebAPI.Error("Invalid permissions for user: " + currentUser.UserName + " - " + currentUser.Id);
                throw new HttpResponseException(System.Net.HttpStatusCode.Forbidden);
            }

            MPPAEntities entities = new MPPAEntities();
            // Applies the request's filtering, ordering and paging to MixedTransactionsViews,
            // ignoring $select and $expand as in the other lists.
            var result = options.ApplyTo(entities.MixedTransactionsViews.AsQueryable(), AllowedQueryOptions.Select | AllowedQueryOptions.Expand);
            IQueryable<MixedTransactionsView> queryable = result as IQueryable<MixedTransactionsView>;
            List<MixedTransactionViewModelList> transactionList = new List<MixedTransactionViewModelList>();

            foreach (MixedTransactionsView transaction in queryable)
            {
                MixedTransactionViewModelList tr = new MixedTransactionViewModelList();
                tr.Guid = transaction.Guid;

                // Unlike the other lists, a missing start time is allowed here; it leaves
                // StartDateTime unset, which the removable test below relies on.
                if (transaction.StartDateTime != null)
                {
                    DateTime startDateTimeUtc = DateTime.SpecifyKind(transaction.StartDateTime.Value, DateTimeKind.Utc);
                    DateTime startDate = startDateTimeUtc.ToLocalTime();
                    tr.StartDateTime = startDate;
                }

                tr.Name = transaction.Name;
                tr.TotalAmount = transaction.TotalAmount == null ? 0 : transaction.TotalAmount;
                tr.Currency = transaction.Currency != null ? transaction.Currency : "-";

                // A missing pump number becomes 0, while -1 is kept and drives the pumpless
                // product search below.
                tr.PumpNumber = transaction.PumpNumber != null ? transaction.PumpNumber : 0;
                tr.Customer = transaction.Customer;
                tr.IsPSP = transaction.IsPSP;
                tr.ErrorDescription = transaction.ErrorDescription;
                tr.TransactionType = transaction.TransactionType;
                tr.Status = transaction.Status;

                // The cutoff is 40 minutes before the server's local now, which is comparable with
                // the local StartDateTime set above.
                DateTime date = DateTime.Now.AddMinutes(-40);
                // Only rows of type "ActiveTransactionStatus" can be removable, and only when they
                // started at or before the cutoff or have no start time at all. The separate null
                // test is needed because a lifted <= comparison with null is false. Example: now
                // 12:00 gives a cutoff of 11:20, so a start at 11:15 is removable and one at 11:30
                // is not.
                if (tr.TransactionType.Equals("ActiveTransactionStatus") && (tr.StartDateTime <= date || tr.StartDateTime == null))
                {
                    tr.Removable = true;
                }

                var terminal = entities.Terminals.Where(t => t.Guid == transaction.TerminalGuid).FirstOrDefault();

                // Unlike GetTransactionListForReport, the product name is always set here, so rows
                // without a terminal still get "-".
                Product prod = new Product();
                // The pumpless search runs only when a terminal exists; a -1 row without a
                // terminal falls to the else branch, where the terminal test skips the lookup.
                if (transaction.PumpNumber == -1 && terminal != null)
                {
                    // Devices without pumps
                    var pumpsList = entities.Pumps.Where(p => p.TerminalGuid == terminal.Guid);
                    foreach (var pmp in pumpsList)
                    {
                        var listProd = entities.ProductPumpLinks.Where(l => l.PumpGuid == pmp.Guid);

                        foreach (var link in listProd)
                        {
                            Product product = entities.Products.AsQueryable().Where(p => p.Guid == link.ProductGuid).FirstOrDefault();
                            // The first linked product with the transaction's ProductCode is taken
                            // and the inner loop ends.
                            if (product.ProductCode == transaction.ProductCode)
                            {
                                prod = product;
                                break;
                            }
                        }

                        // Stops scanning further pumps only once the match carries
                        // AdditionalProductInfo; otherwise later pumps may still supply a product.
                        if (prod.AdditionalProductInfo != null)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    if (terminal != null)
                    {
                        // Looks up only the pump with this transaction's number on its terminal.
                        var pump = entities.Pumps.Where(p => p.TerminalGuid == terminal.Guid && p.PumpNumber == transaction.PumpNumber).FirstOrDefault();
                        if (pump != null)
                        {
                            var listProd = entities.ProductPumpLinks.Where(l => l.PumpGuid == pump.Guid);

                            foreach (var link in listProd)
                            {
                                Product product = entities.Products.AsQueryable().Where(p => p.Guid == link.ProductGuid).FirstOrDefault();
                                if (product.ProductCode == transaction.ProductCode)
                                {
                                    prod = product;
                                    break;
                                }
                            }
                        }
                    }
                }

                // Falls back to "-" whenever no product with AdditionalProductInfo was found.
                if (prod.AdditionalProductInfo != null)
                {
                    tr.ProductName = prod.AdditionalProductInfo;
                }
                else
                {
                    tr.ProductName = "-";
                }

                tr.Quantity = transaction.Quantity;
                // Only the exact Test enum name stays Test; anything else, including null, is
                // reported as Real.
                tr.Environment = transaction.Environment == TransactionTypeEnum.Test.ToString() ? TransactionTypeEnum.Test.ToString() : TransactionTypeEnum.Real.ToString();
                tr.UserMandator = transaction.UserMandator;
                transactionList.Add(tr);
            }

            return Ok(transactionList);
        }

        /// <summary>
        /// Get the transactions and export them to a pdf or excel file
        /// </summary>
        /// <param name="options">Query parameters with ODATA</param>
        /// <param name="transactionModel">Export settings with the user's mail</param>
        /// <returns>Response object - Determines if the operation was successfull</returns>
        [CookieAuthorize]
        [ODataRoute("ExportTransactions")]
        [HttpPost]
        public ResponseObject GetExportedTransactions(ODataQueryOptions<TransactionView> options, [FromBody] ExportTransactionModel transactionModel)
        {
            // This response object is returned on success and on handled failure; only the
            // permission refusal surfaces as an HTTP error.
            ResponseObject response = new ResponseObject();
            UserClass userClass = new UserClass(new MPPAEntities());
            UserModel currentUser = userClass.GetUserLoggedIn();
            Utils.CheckSessionValidity(userClass, currentUser);

            // Get the user functions and check if the user has access
            List<String> userFunctions = userClass.GetUserFunctions(currentUser.MandatorGuid, false);
            // The export is gated by the same "Transaction List" function check as
            // GetTransactionReport.
            if (!userFunctions.Contains("Transaction List"))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Transactions/GetTransactionReport");
                Log.WebAPI.Error("Invalid permissions for user: " + currentUser.UserName + " - " + currentUser.Id);
                throw new HttpResponseException(System.Net.HttpStatusCode.Forbidden);
            }
            // The try block covers the query setup, folder lookup, time zone choice and the start
            // of the export task; the export itself runs on after this method has returned.
            try
            {
                //Get all the transactions in the DB
                MPPAEntities entities = new MPPAEntities();
                // The query is built with the same ignored-option rule as the lists but is not run
                // here; it is handed to the export, which enumerates it later through this
                // context.
                var result = options.ApplyTo(entities.TransactionViews.AsQueryable(), AllowedQueryOptions.Select | AllowedQueryOptions.Expand);
                IQueryable<TransactionView> filteredTransactions = result as IQueryable<TransactionView>;

                //Creating the folder
                MandatorClass mandatorClass = new MandatorClass(new MPPAEntities());
                // The mandator comes from the request body, not from the logged-in user, and its
                // name becomes the export subfolder.
                String mandatorName = mandatorClass.GetMandatorName(transactionModel.MandatorGuid.ToString());
                // The configured virtual path is mapped to a physical folder of the web
                // application, and each mandator gets its own subfolder inside it.
                String exportPath = System.Web.Configuration.WebConfigurationManager.AppSettings["ExportedTransactionPath"];
                String serverPath = System.Web.HttpContext.Current.Server.MapPath(exportPath);
                string mandatorDirectory = Path.Combine(serverPath, mandatorName);
                // The folder is created only when missing; Directory.CreateDirectory also creates
                // any missing parent folders.
                if (!Directory.Exists(mandatorDirectory))
                {
                    Directory.CreateDirectory(mandatorDirectory);
                }

                // The city picks a Windows time zone ID for the export: Bucharest gets "E. Europe
                // Standard Time", while Berlin, Paris and every other or null city get "W. Europe
                // Standard Time".
                string timezone = null;
                if (transactionModel.City == "Berlin" || transactionModel.City == "Paris")
                {
                    timezone = "W. Europe Standard Time";
                }
                else if (transactionModel.City == "Bucharest")
                {
                    timezone = "E. Europe Standard Time";
                }
                else
                {
                    timezone = "W. Europe Standard Time";
                }
                ExportTransactionsClass export = new ExportTransactionsClass();
                //Export to pdf or excel
                if (transactionModel.ExportType == "pdf")
                {
                    // Task.Run starts the PDF export without awaiting it, so the caller gets the
                    // response at once; the e-mail address, mandator Guid and time zone travel
                    // with the job, and the folder it writes to already exists at this point.
                    Task.Run(async () =>
                    {
                        await export.ExportToPdf(filteredTransactions, mandatorDirectory, transactionModel.Email, transactionModel.MandatorGuid, timezone);
                    });
                }
                else
                {
                    // Any ExportType other than exactly "pdf", including null, takes the Excel
                    // path.
                    Task.Run(async () =>
                    {
                        await export.ExportToExcel(filteredTransactions, mandatorDirectory, transactionModel.Email, transactionModel.MandatorGuid, timezone);
                    });
                }
                // Success here means the export was started, which is why the message speaks of
                // sending an e-mail rather than of a finished file.
                response.Success = true;
                response.Message = "transactions.SendingEmailWithExportedTransactions";
                return response;
            }
            catch (Exception e)
            {
                // Handled failures are logged at Info level with only the exception message, and
                // the caller gets Success false.
                Log.WebAPI.Info("Error when exporting the transactions" + e.Message);
                response.Success = false;
                response.Message = "transactions.ErrorSendingEmailWithExportedTransactions";
                return response;
            }
        }

        /// <summary>
        /// Get the transactions and export them to a pdf or excel file
        /// </summary>
        /// <param name="options">Query parameters with ODATA</param>
        /// <param name="transactionModel">Export settings with the user's mail</param>
        /// <returns>Response object - Determines if the operation was successfull</returns>
        [CookieAuthorize]
        [ODataRoute("ExportTransactionsForReports")]
        [HttpPost]
        public ResponseObject GetExportedTransactionsForReports(ODataQueryOptions<TransactionView> options, [FromBody] ExportTransactionModel transactionModel)
        {
            // Follows GetExportedTransactions step for step, including its "Transaction List"
            // check; only the called export methods differ.
            ResponseObject response = new ResponseObject();
            UserClass userClass = new UserClass(new MPPAEntities());
            UserModel currentUser = userClass.GetUserLoggedIn();
            Utils.CheckSessionValidity(userClass, currentUser);

            // Get the user functions and check if the user has access
            List<String> userFunctions = userClass.GetUserFunctions(currentUser.MandatorGuid, false);
            if (!userFunctions.Contains("Transaction List"))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Transactions/GetTransactionReport");
                Log.WebAPI.Error("Invalid permissions for user: " + currentUser.UserName + " - " + currentUser.Id);
                throw new HttpResponseException(System.Net.HttpStatusCode.Forbidden);
            }
            try
            {
                //Get all the transactions in the DB
                MPPAEntities entities = new MPPAEntities();
                // Same filtering as the other export: the query is passed on unexecuted and
                // enumerated later by the export task.
                var result = options.ApplyTo(entities.TransactionViews.AsQueryable(), AllowedQueryOptions.Select | AllowedQueryOptions.Expand);
                IQueryable<TransactionView> filteredTransactions = result as IQueryable<TransactionView>;

                //Creating the folder
                MandatorClass mandatorClass = new MandatorClass(new MPPAEntities());
                String mandatorName = mandatorClass.GetMandatorName(transactionModel.MandatorGuid.ToString());
                String exportPath = System.Web.Configuration.WebConfigurationManager.AppSettings["ExportedTransactionPath"];
                String serverPath = System.Web.HttpContext.Current.Server.MapPath(exportPath);
                string mandatorDirectory = Path.Combine(serverPath, mandatorName);
                if (!Directory.Exists(mandatorDirectory))
                {
                    Directory.CreateDirectory(mandatorDirectory);
                }

                string timezone = null;
                // Same city-to-time-zone choice as in GetExportedTransactions: Bucharest gets the
                // eastern zone, every other city the western one.
                if (transactionModel.City == "Berlin" || transactionModel.City == "Paris")
                {
                    timezone = "W. Europe Standard Time";
                }
                else if (transactionModel.City == "Bucharest")
                {
                    timezone = "E. Europe Standard Time";
                }
                else
                {
                    timezone = "W. Europe Standard Time";
                }
                ExportTransactionsClass export = new ExportTransactionsClass();
                //Export to pdf or excel
                if (transactionModel.ExportType == "pdf")
                {
                    // Starts the report variant of the PDF export without awaiting it.
                    Task.Run(async () =>
                    {
                        await export.ExportToPdfForReports(filteredTransactions, mandatorDirectory, transactionModel.Email, transactionModel.MandatorGuid, timezone);
                    });

                }
                else
                {
                    Task.Run(async () =>
                    {
                        // Any ExportType other than "pdf" starts the report variant of the Excel
                        // export.
                        await export.ExportToExcelForReports(filteredTransactions, mandatorDirectory, transactionModel.Email, transactionModel.MandatorGuid, timezone);
                    });
                }

                response.Success = true;
                response.Message = "transactions.SendingEmailWithExportedTransactions";
                return response;
            }
            catch (Exception e)
            {
                Log.WebAPI.Info("Error when exporting the transactions" + e.Message);
                response.Success = false;
                response.Message = "transactions.ErrorSendingEmailWithExportedTransactions";
                return response;
            }
        }


        /// <summary>
        /// Get the Transaction receipts by a consumer
        /// </summary>
        /// <param name="options">Number of records - skip</param>
        /// <returns>List of receipts and total count</returns>
        [CookieAuthorize]
        #region ODataRoutes

        [ODataRoute("Receipts")]

        #endregion ODataRoutes

        public IHttpActionResult GetReceipts(ODataQueryOptions<Transaction> options) 
        {

            UserClass userClass = new UserClass(new MPPAEntities());
            var currentUser = userClass.GetUserLoggedIn();
            MPPAEntities entities = new MPPAEntities();

            // Uses the mobile session check instead of CheckSessionValidity, and no function or
            // permission is required, since each user only sees their own transactions.
            Utils.CheckMobileSessionValidity(userClass, currentUser);

            var userId = currentUser.Id;
            // The UserId filter is applied before the OData options, so a request's $filter can
            // narrow the set but never reach beyond the caller's own transactions.
            var result = options.ApplyTo(entities.Transactions.Where(t => t.UserId == userId).AsQueryable(), AllowedQueryOptions.Select | AllowedQueryOptions.Expand);
            IQueryable<Transaction> queryable = result as IQueryable<Transaction>;
            List<ReceiptFromTransactionModel> list = new List<ReceiptFromTransactionModel>();
            foreach (Transaction item in queryable)
            {
                // Encoded line-feed entities "&#x0A;" are stripped from the receipt text; a null
                // receipt stays null.
                ReceiptFromTransactionModel receiptFromTransactionModel = new ReceiptFromTransactionModel()
                {
                    Guid = item.Guid,
                    Receipt = item.Receipt != null ? item.Receipt.Replace("&#x0A;", "") : item.Receipt,
                    UserId = item.UserId,
                };

                // Anything other than SUCCEEDED or ABORTED becomes "Incomplete", ABORTED becomes
                // "Aborted", and SUCCEEDED becomes "NoReceipt" or an empty status depending on the
                // receipt. The comparisons are exact, so "succeeded" in lower case counts as
                // Incomplete.
                if (item.Status != "SUCCEEDED" && item.Status != "ABORTED")
                {
                    receiptFromTransactionModel.Status = "Incomplete";
                }
                else if (item.Status == "ABORTED")
                {
                    receiptFromTransactionModel.Status = "Aborted";
                }
                else
                {
                    // Only a null receipt counts as missing; an empty receipt string still yields
                    // the empty status.
                    if (item.Receipt == null)
                    {
                        receiptFromTransactionModel.Status = "NoReceipt";
                    }
                    else
                    {
                        receiptFromTransactionModel.Status = "";
                    }
                }

                // Start and end times are each converted from UTC to server-local time only when
                // present; missing ones leave the model fields unassigned.
                if (item.StartDateTime != null)
                {
                    DateTime startDateTimeUtc = DateTime.SpecifyKind(item.StartDateTime.Value, DateTimeKind.Utc);
                    DateTime startDate = startDateTimeUtc.ToLocalTime();
                    receiptFromTransactionModel.StartDateTime = startDate;
                }

                if (item.EndDateTime != null)
                {
                    DateTime endDateTimeUtc = DateTime.SpecifyKind(item.EndDateTime.Value, DateTimeKind.Utc);
                    DateTime endDate = endDateTimeUtc.ToLocalTime();
                    receiptFromTransactionModel.EndDateTime = endDate;
                }

                list.Add(receiptFromTransactionModel);
            }
            // When the request asks for exactly one record with $top=1, the first transaction of
            // the filtered query has its active status deleted. FirstOrDefault runs the query
            // again, so that Guid comes from a fresh read rather than from the list built above.
            if(options.Top != null && options.Top.Value == 1)
            {
                if(queryable.FirstOrDefault() != null)
                {
                    // The deletion goes through its own ActiveTransactionStatusClass and context,
                    // separate from the query's context.
                    ActiveTransactionStatusClass activeTransactionStatus = new ActiveTransactionStatusClass(new MPPAEntities());
                    activeTransactionStatus.DeleteStatus(queryable.FirstOrDefault().Guid);
                }
            }
            return Ok(list);
        }
        #endregion Transaction Report


        #region Electrical Transaction List

        /// <summary>
        /// Get list of transactions
        /// </summary>
        /// <param name="options">Query parameters with ODATA</param>
        /// <returns>Transaction list from Transaction List</returns>
        [CookieAuthorize]
        [ODataRoute]
        [ODataRoute("ElectricalTransactionView")]
        public IHttpActionResult GetElectricalTransactionReport(ODataQueryOptions<ElectricalTransactionsView> options)
        {
            UserClass userClass = new UserClass(new MPPAEntities());
            UserModel currentUser = userClass.GetUserLoggedIn();
            Utils.CheckSessionValidity(userClass, currentUser);

            // Get the user functions and check if the user has access
            List<String> userFunctions = userClass.GetUserFunctions(currentUser.MandatorGuid, false);
            // Either the "Charging Point" or the "ChargingPointHubject" function of the mandator
            // grants access; only lacking both gives 403.
            if (!userFunctions.Contains("Charging Point") && !userFunctions.Contains("ChargingPointHubject"))
            {
                Log.WebAPI.Error("-----------------------------------------------");
                Log.WebAPI.Error("Transactions/GetElectricalTransactionsReport");
                Log.WebAPI.Error("Invalid permissions for user: " + currentUser.UserName + " - " + currentUser.Id);
                throw new HttpResponseException(System.Net.HttpStatusCode.Forbidden);
            }

            MPPAEntities entities = new MPPAEntities();
            // Applies the request's filtering, ordering and paging to ElectricalTransactionsViews,
            // with $select and $expand ignored.
            var result = options.ApplyTo(entities.ElectricalTransactionsViews.AsQueryable(), AllowedQueryOptions.Select | AllowedQueryOptions.Expand);
            IQueryable<ElectricalTransactionsView> queryable = result as IQueryable<ElectricalTransactionsView>;

            List<ElectricalTransactionsView> transactionList = new List<ElectricalTransactionsView>();
            foreach (ElectricalTransactionsView electricTransaction in queryable)
            {
                // Only the fields copied here reach the response; every other member of the new
                // view object stays at its default.
                ElectricalTransactionsView tr = new ElectricalTransactionsView();
                tr.Guid = electricTransaction.Guid;
                // Converts the stored UTC start time to server-local time; every row must have a
                // start time for Value to be read.
                DateTime startDateTimeUtc = DateTime.SpecifyKind(electricTransaction.StartDateTime.Value, DateTimeKind.Utc);
                DateTime startDate = startDateTimeUtc.ToLocalTime();

                Station station = entities.Stations.Where(s => s.Guid == electricTransaction.StationGuid).FirstOrDefault();
                tr.StartDateTime = startDate;
                tr.Name = electricTransaction.Name;
                tr.ExternalCustomer = electricTransaction.ExternalCustomer;
                tr.Customer = electricTransaction.Customer;
                tr.Status = electricTransaction.Status;
                tr.UserMandator = electricTransaction.UserMandator;
                tr.Article = electricTransaction.Article;
                tr.Quantity = electricTransaction.Quantity;
                tr.UserId = electricTransaction.UserId;
                tr.ChargingPointGuid = electricTransaction.ChargingPointGuid;
                transactionList.Add(tr);
            }

            // Returns the copied ElectricalTransactionsView objects directly, not a separate view
            // model as the report lists do.
            return Ok(transactionList);
        }

        #endregion Electrical Transaction List
    }
}
