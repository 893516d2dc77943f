using com.selvenex.services.mppa.businessLayer.Models.Models;
using com.selvenex.services.mppa.datamodel;
using com.selvenex.services.mppa.datamodel.UnitOfWork;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;

namespace com.selvenex.services.mppa.businessLayer.Models.BusinessLogic
{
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


        public ResponseObject DeleteSelectedTransactions(List<GuidModel> Transactions)
        {
            ResponseObject responseObject = new ResponseObject();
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



        public TransactionDetailsResponseModel GetTransactionData(string transactionGUID,string SiteId,string MobileapplicationId)
        {
            int toRounding = 1, TaxPercentageValu = 100;

            MPPAEntities _context = new MPPAEntities();

            TransactionDetailsResponseModel responseModel = new TransactionDetailsResponseModel();
            Guid transactionGuid = Guid.Parse(transactionGUID);
            Transaction transactions = _context.Transactions.Where(t => t.Guid == transactionGuid).FirstOrDefault();
            if (transactions == null)
                return responseModel;
            Terminal terminal = _context.Terminals.Where(t => t.Guid == transactions.TerminalGuid).FirstOrDefault();
            Product Products = new Product();
            if (transactions.PumpNumber == -1)
            {
                var pumps = _context.Pumps.Where(p => p.TerminalGuid == terminal.Guid);

                foreach (Pump pmp in pumps)
                {
                    var ProductPumpLinks = _context.ProductPumpLinks.Where(l => l.PumpGuid == pmp.Guid);
                    foreach (ProductPumpLink prod in ProductPumpLinks)
                    {
                        var product1 = _context.Products.AsQueryable().Where(p => p.Guid == prod.ProductGuid).FirstOrDefault();
                        if (product1.ProductCode==transactions.ProductCode)
                        {
                            Products = product1;
                            break;
                        }  
                    }

                    if (Products.AdditionalProductInfo != null)
                        break;
                }
            }
            else
            {
                var pump = _context.Pumps.Where(p => p.TerminalGuid == terminal.Guid && p.PumpNumber == transactions.PumpNumber).FirstOrDefault();
                if (pump != null)
                {
                    var ProductPumpLinks = _context.ProductPumpLinks.Where(l => l.PumpGuid == pump.Guid);
                    foreach (ProductPumpLink prod in ProductPumpLinks)
                    {
                        var product1 = _context.Products.AsQueryable().Where(p => p.Guid == prod.ProductGuid).FirstOrDefault();
                        if (product1.ProductCode==transactions.ProductCode)
                        {
                            Products=product1;
                            break;
                        } 
                    }
                }
            }


            if (transactions != null)
            {
                Station stations = _context.Stations.Where(s => s.CardAcceptorID == SiteId).FirstOrDefault();
                Mandator mandators = _context.Mandators.Where(m => m.Guid == stations.MandatorGuid).FirstOrDefault();
                responseModel.PumpNumber = transactions.PumpNumber;
                responseModel.ProductCode = transactions.ProductCode;
                responseModel.AdditionalProductCode = (Products != null) ? Products.AdditionalProductCode.ToString(): null;
                responseModel.AdditionalProductText = (Products != null) ? Products.AdditionalProductInfo : null;
                responseModel.Quantity = (!transactions.TotalAmount.HasValue || !transactions.ProductUnitPrice.HasValue || transactions.ProductUnitPrice.Value == 0) ? 0 : Math.Round(transactions.TotalAmount.Value / transactions.ProductUnitPrice.Value, 2);
                responseModel.Amount = transactions.TotalAmount;
                responseModel.NetAmount = Math.Round(((mandators.TaxPercentage == null) ? transactions.TotalAmount / toRounding : transactions.TotalAmount / (toRounding + mandators.TaxPercentage / TaxPercentageValu)).Value, 3);
                responseModel.UnitPrice = transactions.ProductUnitPrice;
                responseModel.UnitMeasure = transactions.ProductUnitMeasure;
                responseModel.TaxPercentage = mandators.TaxPercentage;
                responseModel.Currency = transactions.Currency;
                if (transactions.StartDateTime.HasValue)
                {
                    DateTime start = DateTime.SpecifyKind(transactions.StartDateTime.Value, DateTimeKind.Utc);
                    DateTime StartLocalTime = start.ToLocalTime();
                    responseModel.StartDate = StartLocalTime;
                }
                if (transactions.EndDateTime.HasValue)
                {
                    DateTime end = DateTime.SpecifyKind(transactions.EndDateTime.Value, DateTimeKind.Utc);
                    DateTime EndLocalTime = end.ToLocalTime();
                    responseModel.EndDate = EndLocalTime;
                }
            }
            return responseModel;
        }


        public TWINTTransactionDetailsResponseModel GetTransactionDataForTWINT(string transactionGUID, string session)
        {
            MPPAEntities _context = new MPPAEntities();

            TWINTTransactionDetailsResponseModel responseModel = new TWINTTransactionDetailsResponseModel();
            Guid transactionGuid = Guid.Parse(transactionGUID);
            Transaction transactions = _context.Transactions.Where(t => t.Guid == transactionGuid).FirstOrDefault();
            Terminal terminal = _context.Terminals.Where(t => t.Guid == transactions.TerminalGuid).FirstOrDefault();
            Station stations = _context.Stations.Where(s => s.Guid == terminal.StationGuid).FirstOrDefault();
            Mandator mandators = _context.Mandators.Where(m => m.Guid == stations.MandatorGuid).FirstOrDefault();


            if (transactions.Status != "SUCCEEDED" && transactions.Status != "ABORTED")
            {
                responseModel.StationName = stations.Name;
                responseModel.Town = stations.Town;
                responseModel.MerchantLogo = mandators.MerchantLogo;
                responseModel.Status = transactions.Status;
            }
            else
            {
                Product Products = new Product();

                if (transactions.PumpNumber == -1)
                {
                    var pumps = _context.Pumps.Where(p => p.TerminalGuid == terminal.Guid);
                    foreach (Pump pmp in pumps)
                    {
                        var ProductPumpLinks = _context.ProductPumpLinks.Where(l => l.PumpGuid == pmp.Guid);
                        foreach (ProductPumpLink prod in ProductPumpLinks)
                        {
                            var product1 = _context.Products.AsQueryable().Where(p => p.Guid == prod.ProductGuid).FirstOrDefault();
                            if (product1.ProductCode == transactions.ProductCode)
                            {
                                Products = product1;
                                break;
                            }
                        }

                        if (Products.AdditionalProductInfo != null)
                            break;
                    }
                }
                else
                {
                    var pump = _context.Pumps.Where(p => p.TerminalGuid == terminal.Guid && p.PumpNumber == transactions.PumpNumber).FirstOrDefault();
                    if (pump != null)
                    {
                        var ProductPumpLinks = _context.ProductPumpLinks.Where(l => l.PumpGuid == pump.Guid);
                        foreach (ProductPumpLink prod in ProductPumpLinks)
                        {
                            var product1 = _context.Products.AsQueryable().Where(p => p.Guid == prod.ProductGuid).FirstOrDefault();
                            if (product1.ProductCode == transactions.ProductCode)
                            {
                                Products = product1;
                                break;
                            }
                        }
                    }
                }



                responseModel.StationName = stations.Name;
                responseModel.PumpNumber = transactions.PumpNumber;
                responseModel.Town = stations.Town;
                responseModel.ProductCode = transactions.ProductCode;
                responseModel.AdditionalProductText = (Products != null) ? Products.AdditionalProductInfo : null;
                responseModel.Quantity = (!transactions.TotalAmount.HasValue || !transactions.ProductUnitPrice.HasValue || transactions.ProductUnitPrice.Value == 0) ? 0 : Math.Round(transactions.TotalAmount.Value / transactions.ProductUnitPrice.Value, 2);
                responseModel.Amount = transactions.TotalAmount;
                responseModel.UnitPrice = transactions.ProductUnitPrice;
                responseModel.UnitMeasure = transactions.ProductUnitMeasure;
                responseModel.Currency = transactions.Currency;
                responseModel.MerchantLogo = mandators.MerchantLogo;
                responseModel.Status = transactions.Status;
                if (transactions.StartDateTime.HasValue)
                {
                    DateTime start = DateTime.SpecifyKind(transactions.StartDateTime.Value, DateTimeKind.Utc);
                    DateTime StartLocalTime = start.ToLocalTime();
                    responseModel.StartDate = StartLocalTime;
                }
                if (transactions.EndDateTime.HasValue)
                {
                    DateTime end = DateTime.SpecifyKind(transactions.EndDateTime.Value, DateTimeKind.Utc);
                    DateTime EndLocalTime = end.ToLocalTime();
                    responseModel.EndDate = EndLocalTime;
                }

            }
            return responseModel;
        }

        public TWINTActiveTransactionStatusModel GetActiveTransactionStatusTWINT(string transactionGUID, string sessionId)
        {
            MPPAEntities _context = new MPPAEntities();

            TWINTActiveTransactionStatusModel responseModel = new TWINTActiveTransactionStatusModel();
            Guid transactionGuid = Guid.Parse(transactionGUID);
            TransactionActiveStatu transactionActiveStatus = _context.TransactionActiveStatus.Where(t => t.TransactionGuid == transactionGuid).FirstOrDefault();
            TWINTSession twintsessions = _context.TWINTSessions.Where(s => s.WebShopSessionID == sessionId).FirstOrDefault();
            if (transactionActiveStatus != null)
            {
                responseModel.Status = transactionActiveStatus.Status;
                responseModel.StartOrderStatus = transactionActiveStatus.TWINTStartOrderStatus;
            }
            else
            {
                Transaction transactions = _context.Transactions.Where(t => t.Guid == transactionGuid).FirstOrDefault();
                responseModel.Status = transactions.Status;
            }
            if (twintsessions != null)
            {
                responseModel.ReceiptSessionId = twintsessions.ReceiptSessionID;
            }
            return responseModel;
        }

    }

   
}
