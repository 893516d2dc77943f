/*
 * Turns the newline-separated receipt text stored on a Transaction into ordered ReceiptModel rows,
 * and composes that text for OCHP charging sessions. Each read method finds transactions through
 * the UnitOfWork built from the injected context, then hands the Receipt string and Guid to
 * ConvertReceiptTransactionToReceiptModelList, which numbers the lines from 0 so callers can sort
 * by OrderNumber. GetLatestReceiptsFromTransactionByUserId and
 * GetUpdatedReceiptsFromTransactionByUserId split a user's history around one cut-off, startDate
 * plus one minute. CreateOCHPReceipt goes the other way, building the text from charge data and
 * saving it on the Transaction.
 */
using com.selvenex.services.mppa.datamodel;
using com.selvenex.services.mppa.datamodel.UnitOfWork;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;

namespace com.selvenex.services.mppa.businessLayer.Models.BusinessLogic
{
    public class ReceiptClass
    {
        /// <summary>
        /// Shared by every method, so all reads and the write in CreateOCHPReceipt go through this
        /// one context.
        /// </summary>
        private UnitOfWork _unitOfWork;
        public ReceiptClass(MPPAEntities _context)
        {
            _unitOfWork = new UnitOfWork(_context);
        }

        /*
         * Get last receipt by user id
         */
        public IQueryable<ReceiptModel> GetLastReceiptFromTransaction(string userId)
        {
            // Picks the user's transaction with the newest StartDateTime; FirstOrDefault gives
            // null when the user has none.
            var transaction =  _unitOfWork.TransactionRepository.GetAll()
                              .Where(t => t.UserId.Equals(userId))
                              .OrderByDescending(t => t.StartDateTime)
                              .FirstOrDefault();

            if (transaction == null)
            {
                return new List<ReceiptModel>().AsQueryable();
            }

            var receiptList = ConvertReceiptTransactionToReceiptModelList(transaction.Receipt, transaction.Guid);
            // Reading the last receipt also clears that transaction's active status, through a
            // separate ActiveTransactionStatusClass on a new MPPAEntities context rather than
            // _unitOfWork; the rows are already built, so the deletion does not change what is
            // returned.
            ActiveTransactionStatusClass activeTransactionStatusClass = new ActiveTransactionStatusClass(new MPPAEntities());
            activeTransactionStatusClass.DeleteStatus(transaction.Guid);


            return receiptList.OrderBy(r => r.OrderNumber);
        }

        /*
         * Get receipt by Transaction GUID
         */
        public IQueryable<ReceiptModel> GetReceiptFromTransaction(string userId, Guid transactionGuid)
        {
            // Both UserId and Guid must match, so a Guid owned by another user yields an empty
            // result.
            var transaction = _unitOfWork.TransactionRepository.GetAll()
                              .Where(t => t.UserId.Equals(userId) && t.Guid == transactionGuid)
                              .FirstOrDefault();

            if (transaction != null)
            {
                var receiptList = ConvertReceiptTransactionToReceiptModelList(transaction.Receipt, transaction.Guid);
                return receiptList.OrderBy(r => r.OrderNumber);
            }

            return new List<ReceiptModel>().AsQueryable();

        }


        public IQueryable<ReceiptModel> GetOCHPReceiptFromTransaction(string userId, Guid transactionGuid)
        {
            // Same lookup as GetReceiptFromTransaction: user and Guid must both match, and no
            // active status is deleted.
            var transaction = _unitOfWork.TransactionRepository.GetAll()
                              .Where(t => t.UserId.Equals(userId) && t.Guid == transactionGuid)
                              .FirstOrDefault();

            if (transaction != null)
            {
                var receiptList = ConvertReceiptTransactionToReceiptModelList(transaction.Receipt, transaction.Guid);
                return receiptList.OrderBy(r => r.OrderNumber);
            }

            return new List<ReceiptModel>().AsQueryable();

        }
        /*
         * Get receipt by Transaction GUID
         */
        public IQueryable<ReceiptModel> GetWebReceiptFromTransaction(Guid transactionGuid)
        {
            // Filters on Guid alone, so any caller holding a transaction Guid gets its receipt
            // without a user check.
            var transaction = _unitOfWork.TransactionRepository.GetAll()
                              .Where(t => t.Guid == transactionGuid)
                              .FirstOrDefault();

            if (transaction != null)
            {
                var receiptList = ConvertReceiptTransactionToReceiptModelList(transaction.Receipt, transaction.Guid);
                return receiptList.OrderBy(r => r.OrderNumber);
            }

            return new List<ReceiptModel>().AsQueryable();

        }

        /*
         * Get receipts after startDate ordered by start date time from transactions by user_id
         * with also incomplete transactions for pending statuses
         */
        public IQueryable<LatestReceiptModel> GetLatestReceiptsFromTransactionByUserId(String userId, DateTime startDate)
        {
            // LatestReceiptModel has StartDate field as String so string conversion is necessary
            startDate = startDate.AddMinutes(1);

            // Keeps transactions starting strictly after startDate plus one minute, newest first;
            // with startDate 10:00 only sessions starting after 10:01 are returned.
            var transactionList =  _unitOfWork.TransactionRepository.GetAll()
                                   .Where(t => t.UserId.Equals(userId) && DateTime.Compare(startDate, t.StartDateTime.Value) < 0)
                                   .OrderByDescending(t => t.StartDateTime)
                                   .Include(r => r.Receipts)
                                   .ToList();

            var latestReceiptModelList = new List<LatestReceiptModel>();
            LatestReceiptModel latestReceiptModel;
            foreach (Transaction transaction in transactionList)
            {
                latestReceiptModel = new LatestReceiptModel();

                // Any status other than SUCCEEDED or ABORTED counts as Incomplete, so these
                // entries may still change on a later call.
                if (transaction.Status != "SUCCEEDED" && transaction.Status != "ABORTED")
                {
                    latestReceiptModel.StatusFlag = "Incomplete";
                }
                else if (transaction.Status == "ABORTED")
                {
                    latestReceiptModel.StatusFlag = "Aborted";
                }
                else
                {
                    // A SUCCEEDED transaction without stored receipt text is flagged NoReceipt; an
                    // empty StatusFlag marks a completed transaction with a receipt.
                    if(string.IsNullOrEmpty(transaction.Receipt))
                    {
                        latestReceiptModel.StatusFlag = "NoReceipt";
                    }
                    else
                    {
                        latestReceiptModel.StatusFlag = string.Empty;
                    }                    
                }
                latestReceiptModel.TransactionGuid = transaction.Guid;
                // Formatted as day.month.year, four spaces, then 24-hour time; a missing
                // StartDateTime or EndDateTime becomes null.
                latestReceiptModel.StartDate = transaction.StartDateTime.HasValue ? transaction.StartDateTime.Value.ToString("dd.MM.yyyy    HH:mm") : null;
                
              
                latestReceiptModel.EndDate = transaction.EndDateTime.HasValue ? transaction.EndDateTime.Value.ToString("dd.MM.yyyy    HH:mm") : null;                                                            
                // Rows is filled whatever the flag, and is empty whenever Receipt is null or
                // empty.
                latestReceiptModel.Rows = ConvertReceiptTransactionToReceiptModelList(transaction.Receipt, transaction.Guid);
                latestReceiptModelList.Add(latestReceiptModel);
            }

            // The list is already materialised, so further LINQ on the returned IQueryable runs in
            // memory, not in the database.
            IQueryable<LatestReceiptModel> latestReceiptModelIQueryable = latestReceiptModelList.AsQueryable();
            return latestReceiptModelIQueryable;
        }

        public IQueryable<LatestReceiptModel> GetUpdatedReceiptsFromTransactionByUserId(String userId, DateTime startDate, IEnumerable<TransactionGuidModel> transactionGuidList)
        {
            // LatestReceiptModel has StartDate field as String so string conversion is necessary

            List<Guid> guidList = new List<Guid>();
            // Copies the Guids into a plain List so the query below can test membership with
            // Contains.
            foreach (TransactionGuidModel transactionGuid in transactionGuidList)
            {
                guidList.Add(transactionGuid.TransactionGuid);
            }
            startDate = startDate.AddMinutes(1); //should be conluded in the next iteration (within 1 minute)
            // Takes the other side of the window used by GetLatestReceiptsFromTransactionByUserId:
            // transactions starting at or before startDate plus one minute, limited to the given
            // Guids. With startDate 10:00, a listed session started at 10:01 is included here and
            // excluded there.
            var transactionList =  _unitOfWork.TransactionRepository.GetAll()
                                   .Where(t => t.UserId.Equals(userId) && DateTime.Compare(startDate, t.StartDateTime.Value) >= 0 && guidList.Contains(t.Guid))
                                   .OrderByDescending(t => t.StartDateTime)
                                   .Include(r => r.Receipts)
                                   .ToList();

            var latestReceiptModelList = new List<LatestReceiptModel>();
            LatestReceiptModel latestReceiptModel;
            foreach (Transaction transaction in transactionList)
            {
                latestReceiptModel = new LatestReceiptModel();
                // Only SUCCEEDED transactions with receipt text are returned; pending, aborted or
                // receipt-less ones are dropped, so every returned entry has an empty StatusFlag.
                if (transaction.Status == "SUCCEEDED" && !string.IsNullOrEmpty(transaction.Receipt))
                {
                    latestReceiptModel.StatusFlag = string.Empty;
                    latestReceiptModel.TransactionGuid = transaction.Guid;
                    latestReceiptModel.StartDate = transaction.StartDateTime.HasValue ? transaction.StartDateTime.Value.ToString("dd.MM.yyyy    HH:mm") : null;
                    latestReceiptModel.EndDate = transaction.EndDateTime.HasValue ? transaction.EndDateTime.Value.ToString("dd.MM.yyyy    HH:mm") : null;
                    latestReceiptModel.Rows = ConvertReceiptTransactionToReceiptModelList(transaction.Receipt, transaction.Guid);
                    latestReceiptModelList.Add(latestReceiptModel);
                }
            }

            IQueryable<LatestReceiptModel> latestReceiptModelIQueryable = latestReceiptModelList.AsQueryable();
            return latestReceiptModelIQueryable;
        }

        /// <summary>
        /// Splits on '\n' and numbers the pieces from 0 in order; a null or empty receipt gives no
        /// rows. A trailing newline leaves an empty last row, so "A\nB\n" gives "A" (0), "B" (1)
        /// and "" (2).
        /// </summary>
        private IQueryable<ReceiptModel> ConvertReceiptTransactionToReceiptModelList(string receipt, Guid transactionGuid)
        {
            var receiptModelList = new List<ReceiptModel>();
            var receiptsInList = new List<string>();
            if (!string.IsNullOrEmpty(receipt))
            {
                receiptsInList = receipt.Split(new char[] { '\n' }).ToList();
                for (int i = 0; i < receiptsInList.Count; i++)
                {
                    var receiptModel = new ReceiptModel();
                    receiptModel.TransactionGuid = transactionGuid;
                    receiptModel.OrderNumber = i;
                    // The split acts only on real '\n' characters, so any literal &#x0A; text
                    // still inside a line is removed here.
                    receiptModel.TextLine = receiptsInList[i].ToString().Replace("&#x0A;", "");
                    receiptModelList.Add(receiptModel);
                }
            }
            return receiptModelList.AsQueryable();
        }

        /*
         * Get receipt by Transaction GUID
         */
        public IQueryable<ReceiptModel> GetReceiptForThirdParty(string MobileapplicationId, Guid transactionGuid)
        {
            var transaction = _unitOfWork.TransactionRepository.GetAll()
                              .Where(t => t.Guid == transactionGuid)
                              .FirstOrDefault();

            if (transaction != null)
            {
                var receiptList = ConvertReceiptTransactionToReceiptModelList(transaction.Receipt, transaction.Guid);
                // As in GetLastReceiptFromTransaction, a found transaction has its active status
                // cleared through a separate context; nothing is deleted when the Guid matches no
                // transaction.
                ActiveTransactionStatusClass activeTransactionStatusClass = new ActiveTransactionStatusClass(new MPPAEntities());
                activeTransactionStatusClass.DeleteStatus(transactionGuid);
                return receiptList.OrderBy(r => r.OrderNumber);
            }

            return new List<ReceiptModel>().AsQueryable();

        }

        /*
         *  Generate Ochp receipt
         */
        public void CreateOCHPReceipt(string activeTransactionGuid, OCHPCdrInfo cdrInfo, List<OCHPCdrPeriod> cdrPeriods)
        {
            // Guid.Parse throws on a null or malformed string, before any lookup happens.
            Guid activeTransactionGuidParsed = Guid.Parse(activeTransactionGuid);
            // The argument identifies a TransactionActiveStatus row; its TransactionGuid links to
            // the Transaction whose Receipt is written below.
            var activeTransaction = _unitOfWork.TransactionActiveStatusRepository.GetAll().Where(t => t.Guid == activeTransactionGuidParsed).FirstOrDefault();
            var Transaction = _unitOfWork.TransactionRepository.GetAll().Where(t => t.Guid == activeTransaction.TransactionGuid).FirstOrDefault();
            
            DateTime dateTimeUtcFromDatabase = DateTime.SpecifyKind(Transaction.StartDateTime.Value, DateTimeKind.Utc);
            DateTime actualTime = dateTimeUtcFromDatabase.ToLocalTime();

            string receipt = null;
            // Lines are joined with '\n' because ConvertReceiptTransactionToReceiptModelList
            // splits on that character, and each doubled "\n" adds an empty spacer row; receipt
            // starts null, which string concatenation treats as empty.
            string stationName = "         " + "Example Station";
            receipt += stationName + "\n";
            string address = "         " + cdrInfo.HouseNumber + " " + cdrInfo.Address;
            receipt += address + "\n" + "\n";
            string cityAddress = "         " + cdrInfo.ZipCode + " " + cdrInfo.City;
            receipt += cityAddress + "\n" + "\n";
            string deliveryNote = "    - - - Lieferschein - - -";
            receipt += deliveryNote + "\n" + "\n";
            string date = "Datum " +cdrInfo.EndDateTime;
            receipt += date + "\n";
            string evseId = "Evse ID.:" + cdrInfo.EvseId;
            receipt += evseId + "\n";
            string receiptNo = "Beleg Nr.:                      1";
            receipt += receiptNo + "\n";
            string contractId = "ContractId";
            receipt += contractId + "\n";
            string contractIdValue = cdrInfo.ContractId;
            receipt += contractIdValue + "\n";
            string charging = "       -- Charging --        "; //      standard charging purposus we get this from OCHP receipt but we don't use it, that's why its hardcoded
            receipt += charging + "\n";
            string maxpower = "MaximumPower: " + cdrInfo.MaxSocketPower + "kW";
            receipt += maxpower + "\n";
            string chargePointType = "Charge Point Type          " + cdrInfo.ChargePointType;
            receipt += chargePointType + "\n";
            string connectorFormat = "Connector Format          " + cdrInfo.ConnectorFormat;
            receipt += connectorFormat + "\n";
            string connectorStandard = "Connector Standard          " + cdrInfo.ConnectorStandard;
            receipt += connectorStandard + "\n";
            string duration = "Duration          " + cdrInfo.Duration;
            receipt += duration + "\n";
            // Usage comes from the first period and Energy from the second, so cdrPeriods needs at
            // least two entries with billing values; each is rounded to three decimals, so 3.14159
            // becomes 3.142.
            double Usage = Math.Round(cdrPeriods[0].BillingValueField.Value, 3, MidpointRounding.AwayFromZero);
            string usageVal = "Usage          " + Usage;
            receipt += usageVal + "\n";
            double Energy = Math.Round(cdrPeriods[1].BillingValueField.Value, 3, MidpointRounding.AwayFromZero);
            string energyVal = "Energy          " + Energy;
            receipt += energyVal + "\n";
            // The total adds the two rounded values, not the raw ones.
            double amount = (Usage + Energy);
            // Pads so the amount ends 15 characters after the currency: 12.5 prints as 4
            // characters, giving 11 spaces. An amount text longer than 15 characters makes the
            // count negative, and new string then throws ArgumentOutOfRangeException.
            string amountVal = "Betrag" + new string(' ', 10) + cdrPeriods[0].Currency + new string(' ', 15 - amount.ToString().Length) + amount;
            receipt += amountVal + "\n" + "\n";
            string message = "Wir wünschen eine gute Fahrt";
            receipt += message+ "\n" + "\n";

            // Overwrites any earlier receipt text on the Transaction; Save persists it, after
            // which the read methods return these lines.
            Transaction.Receipt = receipt;
            _unitOfWork.Save();
        }
    }
}
