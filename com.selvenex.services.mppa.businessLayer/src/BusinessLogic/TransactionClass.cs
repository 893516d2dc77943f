/*
 * Deletes active-status transaction rows and builds transaction detail views. The two delete
 * methods go through the shared unit of work and report the outcome as a ResponseObject whose
 * Message is a lookup key. Each detail method instead opens its own MPPAEntities context and
 * queries tables directly. Lookup follows a chain: the transaction by Guid, its terminal, the
 * terminal's pumps, each pump's product links, and finally the Product whose ProductCode equals
 * the transaction's. Station and mandator supply names, logo and tax. Stored start and end times
 * are treated as UTC and returned in the server's local time.
 */
using com.selvenex.services.mppa.businessLayer.Models.Models;
using com.selvenex.services.mppa.datamodel;
using com.selvenex.services.mppa.datamodel.UnitOfWork;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;

namespace com.selvenex.services.mppa.businessLayer.Models.BusinessLogic
{
	/// <summary>
	/// Only the delete methods use _unitOfWork, so the context given to the constructor has no
	/// effect on the three detail queries, which each open a fresh MPPAEntities.
	/// </summary>
	public class TransactionClass
	{
        /// <summary>
        /// Implementing Unit of Work patterns
        /// </summary>
        UnitOfWork _unitOfWork;
    

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="_context"></param>
    public TransactionClass(MPPAEntities _context)
        {
            _unitOfWork = new UnitOfWork(_context);
        }

        /// <summary>
        /// Guid.Parse runs before any lookup and throws FormatException for a malformed string;
        /// that happens outside the try and is not turned into a response. A missing row returns
        /// TransactionNotFound without any write, and only the Save is guarded, reporting
        /// FailDelete when it throws.
        /// </summary>
        public ResponseObject DeleteTransaction(TransactionGuid transactionGuid)
        {
            ResponseObject responseObject = new ResponseObject();
            Guid TransactionGuid = Guid.Parse(transactionGuid.Guid);
            TransactionActiveStatu transaction = _unitOfWork.TransactionActiveStatusRepository.Find(TransactionGuid);
            if (transaction != null)
            {
                _unitOfWork.TransactionActiveStatusRepository.Delete(transaction);
                try
                {
                    _unitOfWork.Save();
                    responseObject.Success = true;
                    responseObject.Message = "transactions.SuccessDelete";
                }
                catch (Exception e)
                {
                    responseObject.Success = false;
                    responseObject.Message = "transactions.FailDelete";
                }
            }
            else
            {
                responseObject.Success = false;
                responseObject.Message = "transactions.TransactionNotFound";
            }
            return responseObject;
        }


        /// <summary>
        /// Each found item is deleted and saved on its own, so earlier deletions stay committed
        /// even if a later Save fails. Success and Message are overwritten per saved item, so the
        /// result reflects the last item that was found. Items with no matching row change nothing,
        /// and if none matches, the response is returned as constructed.
        /// </summary>
        public ResponseObject DeleteSelectedTransactions(List<GuidModel> Transactions)
        {
            ResponseObject responseObject = new ResponseObject();
            // A null list and an empty list both end in the EmptySelectedTransactions branch, so
            // nothing is queried for them.
            if(Transactions != null && Transactions.Count() > 0)
            {
                foreach (GuidModel item in Transactions)
                {
                    TransactionActiveStatu transaction = _unitOfWork.TransactionActiveStatusRepository.Find(item.ModelGuid);
                    if (transaction != null)
                    {
                        _unitOfWork.TransactionActiveStatusRepository.Delete(transaction);
                        try
                        {
                            _unitOfWork.Save();
                            responseObject.Success = true;
                            responseObject.Message = "transactions.SuccessDeleteSelectedTransactions";
                        }
                        catch (Exception)
                        {
                            responseObject.Success = false;
                            responseObject.Message = "transactions.FailDeleteSelectedTransactions";
                        }
                    }

                }
            }
            else
            {
                //if no transactions were sent
                responseObject.Success = false;
                responseObject.Message = "transactions.EmptySelectedTransactions";
            }

            return responseObject;
        }



        /// <summary>
        /// An unknown Guid returns an empty model, while a malformed transactionGUID throws from
        /// Guid.Parse. SiteId selects the station by CardAcceptorID, and that station's mandator
        /// supplies the tax percentage used for the net amount.
        /// </summary>
        public TransactionDetailsResponseModel GetTransactionData(string transactionGUID,string SiteId,string MobileapplicationId)
        {
            // toRounding is the 1 in the net-amount divisor 1 + tax / 100, and percentDivisor
            // turns the stored percentage into that fraction.
            int toRounding = 1, percentDivisor = 100;

            // A new context is opened here instead of using _unitOfWork, so these reads do not see
            // changes pending in the unit of work.
            MPPAEntities _context = new MPPAEntities();

            TransactionDetailsResponseModel responseModel = new TransactionDetailsResponseModel();
            Guid transactionGuid = Guid.Parse(transactionGUID);
            Transaction transaction = _context.Transactions.Where(t => t.Guid == transactionGuid).FirstOrDefault();
            if (transaction == null)
                return responseModel;
            Terminal terminal = _context.Terminals.Where(t => t.Guid == transaction.TerminalGuid).FirstOrDefault();
            // product starts as an empty Product and is replaced only when a linked product with
            // the transaction's ProductCode is found, so the response fields below read from this
            // empty instance when nothing matches.
            Product product = new Product();
            // A PumpNumber of -1 widens the search to every pump of the terminal; any other value
            // narrows it to the one pump with that number on the terminal.
            if (transaction.PumpNumber == -1)
            {
                var pumps = _context.Pumps.Where(p => p.TerminalGuid == terminal.Guid);

                foreach (Pump pmp in pumps)
                {
                    var ProductPumpLinks = _context.ProductPumpLinks.Where(l => l.PumpGuid == pmp.Guid);
                    foreach (ProductPumpLink prod in ProductPumpLinks)
                    {
                        var product1 = _context.Products.AsQueryable().Where(p => p.Guid == prod.ProductGuid).FirstOrDefault();
                        // product1 comes from FirstOrDefault, so a link whose product row is
                        // missing makes this comparison throw.
                        if (product1.ProductCode==transaction.ProductCode)
                        {
                            product = product1;
                            break;
                        }  
                    }

                    // The outer scan stops only once the chosen product has AdditionalProductInfo.
                    // A match without it lets the scan go on, and a match on a later pump then
                    // replaces it.
                    if (product.AdditionalProductInfo != null)
                        break;
                }
            }
            else
            {
                var pump = _context.Pumps.Where(p => p.TerminalGuid == terminal.Guid && p.PumpNumber == transaction.PumpNumber).FirstOrDefault();
                if (pump != null)
                {
                    var ProductPumpLinks = _context.ProductPumpLinks.Where(l => l.PumpGuid == pump.Guid);
                    foreach (ProductPumpLink prod in ProductPumpLinks)
                    {
                        var product1 = _context.Products.AsQueryable().Where(p => p.Guid == prod.ProductGuid).FirstOrDefault();
                        if (product1.ProductCode==transaction.ProductCode)
                        {
                            product=product1;
                            break;
                        } 
                    }
                }
            }


            if (transaction != null)
            {
                Station station = _context.Stations.Where(s => s.CardAcceptorID == SiteId).FirstOrDefault();
                Mandator mandator = _context.Mandators.Where(m => m.Guid == station.MandatorGuid).FirstOrDefault();
                responseModel.PumpNumber = transaction.PumpNumber;
                responseModel.ProductCode = transaction.ProductCode;
                responseModel.AdditionalProductCode = (product != null) ? product.AdditionalProductCode.ToString(): null;
                responseModel.AdditionalProductText = (product != null) ? product.AdditionalProductInfo : null;
                // Quantity is amount divided by unit price, rounded to two places; for example
                // 50.00 at 1.85 gives 27.03. A missing amount, missing price or zero price yields
                // 0 instead of dividing.
                responseModel.Quantity = (!transaction.TotalAmount.HasValue || !transaction.ProductUnitPrice.HasValue || transaction.ProductUnitPrice.Value == 0) ? 0 : Math.Round(transaction.TotalAmount.Value / transaction.ProductUnitPrice.Value, 2);
                responseModel.Amount = transaction.TotalAmount;
                // Net amount strips the mandator's tax as TotalAmount / (1 + TaxPercentage / 100),
                // rounded to three places, or is TotalAmount itself when no tax is set. .Value
                // throws InvalidOperationException when TotalAmount is null.
                responseModel.NetAmount = Math.Round(((mandator.TaxPercentage == null) ? transaction.TotalAmount / toRounding : transaction.TotalAmount / (toRounding + mandator.TaxPercentage / percentDivisor)).Value, 3);
                responseModel.UnitPrice = transaction.ProductUnitPrice;
                responseModel.UnitMeasure = transaction.ProductUnitMeasure;
                responseModel.TaxPercentage = mandator.TaxPercentage;
                responseModel.Currency = transaction.Currency;
                if (transaction.StartDateTime.HasValue)
                {
                    // SpecifyKind only relabels the stored value as UTC without shifting it, so
                    // ToLocalTime applies the server's offset exactly once.
                    DateTime start = DateTime.SpecifyKind(transaction.StartDateTime.Value, DateTimeKind.Utc);
                    DateTime StartLocalTime = start.ToLocalTime();
                    responseModel.StartDate = StartLocalTime;
                }
                if (transaction.EndDateTime.HasValue)
                {
                    DateTime end = DateTime.SpecifyKind(transaction.EndDateTime.Value, DateTimeKind.Utc);
                    DateTime EndLocalTime = end.ToLocalTime();
                    responseModel.EndDate = EndLocalTime;
                }
            }
            return responseModel;
        }


        /// <summary>
        /// Here the station comes from the transaction's terminal rather than from a site id. The
        /// transaction, terminal, station and mandator are dereferenced directly, so the Guid must
        /// name an existing transaction with a full chain behind it.
        /// </summary>
        public TWINTTransactionDetailsResponseModel GetTransactionDataForTWINT(string transactionGUID, string session)
        {
            MPPAEntities _context = new MPPAEntities();

            TWINTTransactionDetailsResponseModel responseModel = new TWINTTransactionDetailsResponseModel();
            Guid transactionGuid = Guid.Parse(transactionGUID);
            Transaction transaction = _context.Transactions.Where(t => t.Guid == transactionGuid).FirstOrDefault();
            Terminal terminal = _context.Terminals.Where(t => t.Guid == transaction.TerminalGuid).FirstOrDefault();
            Station station = _context.Stations.Where(s => s.Guid == terminal.StationGuid).FirstOrDefault();
            Mandator mandator = _context.Mandators.Where(m => m.Guid == station.MandatorGuid).FirstOrDefault();


            // Any status other than SUCCEEDED or ABORTED gets only station name, town, logo and
            // status. The product search, amounts and times are filled in only for those two
            // states.
            if (transaction.Status != "SUCCEEDED" && transaction.Status != "ABORTED")
            {
                responseModel.StationName = station.Name;
                responseModel.Town = station.Town;
                responseModel.MerchantLogo = mandator.MerchantLogo;
                responseModel.Status = transaction.Status;
            }
            else
            {
                Product product = new Product();

                if (transaction.PumpNumber == -1)
                {
                    var pumps = _context.Pumps.Where(p => p.TerminalGuid == terminal.Guid);
                    foreach (Pump pmp in pumps)
                    {
                        var ProductPumpLinks = _context.ProductPumpLinks.Where(l => l.PumpGuid == pmp.Guid);
                        foreach (ProductPumpLink prod in ProductPumpLinks)
                        {
                            var product1 = _context.Products.AsQueryable().Where(p => p.Guid == prod.ProductGuid).FirstOrDefault();
                            if (product1.ProductCode == transaction.ProductCode)
                            {
                                product = product1;
                                break;
                            }
                        }

                        if (product.AdditionalProductInfo != null)
                            break;
                    }
                }
                else
                {
                    var pump = _context.Pumps.Where(p => p.TerminalGuid == terminal.Guid && p.PumpNumber == transaction.PumpNumber).FirstOrDefault();
                    if (pump != null)
                    {
                        var ProductPumpLinks = _context.ProductPumpLinks.Where(l => l.PumpGuid == pump.Guid);
                        foreach (ProductPumpLink prod in ProductPumpLinks)
                        {
                            var product1 = _context.Products.AsQueryable().Where(p => p.Guid == prod.ProductGuid).FirstOrDefault();
                            if (product1.ProductCode == transaction.ProductCode)
                            {
                                product = product1;
                                break;
                            }
                        }
                    }
                }



                responseModel.StationName = station.Name;
                responseModel.PumpNumber = transaction.PumpNumber;
                responseModel.Town = station.Town;
                responseModel.ProductCode = transaction.ProductCode;
                responseModel.AdditionalProductText = (product != null) ? product.AdditionalProductInfo : null;
                responseModel.Quantity = (!transaction.TotalAmount.HasValue || !transaction.ProductUnitPrice.HasValue || transaction.ProductUnitPrice.Value == 0) ? 0 : Math.Round(transaction.TotalAmount.Value / transaction.ProductUnitPrice.Value, 2);
                responseModel.Amount = transaction.TotalAmount;
                responseModel.UnitPrice = transaction.ProductUnitPrice;
                responseModel.UnitMeasure = transaction.ProductUnitMeasure;
                responseModel.Currency = transaction.Currency;
                responseModel.MerchantLogo = mandator.MerchantLogo;
                responseModel.Status = transaction.Status;
                if (transaction.StartDateTime.HasValue)
                {
                    DateTime start = DateTime.SpecifyKind(transaction.StartDateTime.Value, DateTimeKind.Utc);
                    DateTime StartLocalTime = start.ToLocalTime();
                    responseModel.StartDate = StartLocalTime;
                }
                if (transaction.EndDateTime.HasValue)
                {
                    DateTime end = DateTime.SpecifyKind(transaction.EndDateTime.Value, DateTimeKind.Utc);
                    DateTime EndLocalTime = end.ToLocalTime();
                    responseModel.EndDate = EndLocalTime;
                }

            }
            return responseModel;
        }

        /// <summary>
        /// The TransactionActiveStatus row is preferred, because it also carries the start order
        /// status. Without it, the status comes from the Transactions table, which must then hold
        /// the Guid. ReceiptSessionId is set only when a session with that web shop session id
        /// exists.
        /// </summary>
        public TWINTActiveTransactionStatusModel GetActiveTransactionStatusTWINT(string transactionGUID, string sessionId)
        {
            MPPAEntities _context = new MPPAEntities();

            TWINTActiveTransactionStatusModel responseModel = new TWINTActiveTransactionStatusModel();
            Guid transactionGuid = Guid.Parse(transactionGUID);
            TransactionActiveStatu transactionActiveStatus = _context.TransactionActiveStatus.Where(t => t.TransactionGuid == transactionGuid).FirstOrDefault();
            TWINTSession twintSession = _context.TWINTSessions.Where(s => s.WebShopSessionID == sessionId).FirstOrDefault();
            if (transactionActiveStatus != null)
            {
                responseModel.Status = transactionActiveStatus.Status;
                responseModel.StartOrderStatus = transactionActiveStatus.TWINTStartOrderStatus;
            }
            else
            {
                Transaction transaction = _context.Transactions.Where(t => t.Guid == transactionGuid).FirstOrDefault();
                responseModel.Status = transaction.Status;
            }
            if (twintSession != null)
            {
                responseModel.ReceiptSessionId = twintSession.ReceiptSessionID;
            }
            return responseModel;
        }

    }

   
}
