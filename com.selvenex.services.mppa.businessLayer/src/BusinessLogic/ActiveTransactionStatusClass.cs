/*
 * Reads and removes rows that track in-progress transactions per user, through a unit of work
 * built on the Entity Framework context given to the constructor. Lookups filter the active-status
 * repository by user, by pump and card acceptor, by transaction GUID, by match code or by
 * third-party tag. None of them orders the rows, so they return the first match, or an empty
 * string, null or a coded status model when nothing matches. Two status methods fall back to the
 * not-finalized-status repository and tag that result with a different code. The delete methods
 * and the one update find a single row and then call Save on the same unit of work.
 */
using System;
using System.Linq;
using com.selvenex.services.mppa.businessLayer.Models.Models;
using com.selvenex.services.mppa.datamodel;
using com.selvenex.services.mppa.datamodel.UnitOfWork;
using System.Data.Entity;
using com.selvenex.services.mppa.logger;

namespace com.selvenex.services.mppa.businessLayer.Models.BusinessLogic
{
    /// <summary>
    /// Every method goes through the one unit of work created in the constructor, so all reads and
    /// saves use that context.
    /// </summary>
    public class ActiveTransactionStatusClass
    {
        // UnitOfWork Instanz
        private UnitOfWork _unitOfWork;

        /// <summary>
        /// The caller supplies the context and keeps it; nothing in this class disposes it.
        /// </summary>
        public ActiveTransactionStatusClass(MPPAEntities _context)
        {
            this._unitOfWork = new UnitOfWork(_context);
        }

        /// <summary>
        /// Returns the Status of the user's first active row, or an empty string when there is
        /// none; no ordering is applied, so if the user has several rows, which one is read depends
        /// on the source.
        /// </summary>
        public string GetStatus(string userId)
        {
            var status = _unitOfWork.ActiveTransactionStatusRepository.GetAll()
                                                                        .Where(s => s.UserId.Equals(userId));

            if (status.Any())
            {
                return status.FirstOrDefault().Status;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Finds the user with an open transaction on a pump at one card acceptor; rows whose
        /// status is RECEIPT_RECEIVED are excluded, so a pump whose only row has reached that
        /// status yields an empty string.
        /// </summary>
        public string GetActiveTransactionUserByPump(int pumpNumber, string cardAcceptorId)
        {
            var activeUserByPump = _unitOfWork.ActiveTransactionStatusRepository.GetAll()
                                                                        .Where(s => s.PumpNumber == pumpNumber &&
                                                                        s.CardAcceptorID.Equals(cardAcceptorId) && s.Status != "RECEIPT_RECEIVED");

            if (activeUserByPump.Any())
            {
                return activeUserByPump.FirstOrDefault().UserId;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Checks the active table first and the not-finalized table second. An active row with
        /// Status "X" gives Code "0" and Status "X". A row found only in the not-finalized table
        /// gives Code "1023" with that row's status. With no row in either table, the model is
        /// returned exactly as constructed.
        /// </summary>
        public StatusModel GetStatusByTransactionGuid(Guid transactionGuid)
        {
            StatusModel model = new StatusModel();
            var activeTransaction = _unitOfWork.ActiveTransactionStatusRepository.GetAll().Where(s => s.TransactionGuid == transactionGuid);
            var notFinalizedStatuses = _unitOfWork.TransactionNotFinalizedStatusRepository.GetAll().Where(z => z.TransactionGuid == transactionGuid);

            if (activeTransaction.Any())
            {
                model.Code = "0";
                model.Status = activeTransaction.FirstOrDefault().Status;
            }
            else if (notFinalizedStatuses.Any())
            {
                model.Code = "1023";
                model.Status = notFinalizedStatuses.FirstOrDefault().Status;
            }

            return model;
        }

        /// <summary>
        /// Looks up the active row by match code and joins in the user's card to report whether
        /// mileage must be requested. Code is the row's ActionCode, or "0" when that is null:
        /// ActionCode null with Status "S" gives Code "0", Status "S". With no row, the method
        /// returns Status "failure" and Code "1039".
        /// </summary>
        public IndoorStatusModel GetStatusByTransactionMatchCode(string transactionMatchCode)
        {
            IndoorStatusModel model = new IndoorStatusModel();

            try
            {
                var activeTransaction = _unitOfWork.ActiveTransactionStatusRepository.GetAll().Where(s => s.TransactionMatchCode == transactionMatchCode);

                if (activeTransaction.Any())
                {
                    // The card lookup runs on a new MPPAEntities context, not on the one behind
                    // _unitOfWork.
                    CardClass cardClass = new CardClass(new MPPAEntities());
                    CardModel card = cardClass.GetCardByUserId(activeTransaction.FirstOrDefault().UserId);

                    bool requestMileage = card.RequestMileage;

                    model.Code = activeTransaction.FirstOrDefault().ActionCode == null ? "0" : activeTransaction.FirstOrDefault().ActionCode;
                    model.Status = activeTransaction.FirstOrDefault().Status;
                    model.RequestMileage = requestMileage;
                }
                else
                {
                    model.Status = "failure";
                    model.Code = "1039";

                    model.RequestMileage = false;
                }
            }
            catch (Exception Exception)
            {
                // Any exception from the query or the card lookup ends here and becomes a "1036"
                // model whose Status is the exception message, so the caller never receives the
                // exception.
                var indoorStatusModel = new IndoorStatusModel
                {
                    Code = "1036",
                    RequestMileage = false,
                    Status = Exception.Message
                };
                return indoorStatusModel;
            }

            return model;
        }

        /// <summary>
        /// Removes the first row with the match code and does nothing when there is none. Any
        /// exception is logged to the socket logger and swallowed; the other delete methods let
        /// exceptions propagate.
        /// </summary>
        public void DeleteTransactionByMatchCode(string transactionMatchCode)
        {
            try
            {
                var activeTransaction = _unitOfWork.ActiveTransactionStatusRepository.GetAll().Where(s => s.TransactionMatchCode == transactionMatchCode).FirstOrDefault();

                if (activeTransaction != null)
                {
                    _unitOfWork.ActiveTransactionStatusRepository.Delete(activeTransaction);
                    _unitOfWork.Save();
                }
            }
            catch (Exception Exception)
            {
                Log.Socket.Error("An error occurred: " + Exception.Message.ToString());
            }
        }

        /// <summary>
        /// Returns the user's first active row as the entity itself, or null when none exists.
        /// </summary>
        public TransactionActiveStatu GetActiveTransaction(string userId)
        {
            var status = _unitOfWork.ActiveTransactionStatusRepository.GetAll().Where(s => s.UserId.Equals(userId)).FirstOrDefault();
            return status;
        }

        /// <summary>
        /// Deletes by transaction GUID; when no row matches, nothing is deleted and Save is not
        /// called.
        /// </summary>
        public void DeleteStatus(Guid transactionGuid)
        {
            var activeTransaction = _unitOfWork.ActiveTransactionStatusRepository.GetAll().Where(s => s.TransactionGuid == transactionGuid).FirstOrDefault();
            if (activeTransaction != null)
            {
                _unitOfWork.ActiveTransactionStatusRepository.Delete(activeTransaction);
                _unitOfWork.Save();
            }
        }

        /// <summary>
        /// Follows the same pattern keyed by user id; only the first matching row is removed, so
        /// any further rows for that user stay.
        /// </summary>
        public void DeleteActiveTransaction(string UserId)
        {
            var activeTransaction = _unitOfWork.ActiveTransactionStatusRepository.GetAll().Where(s => s.UserId == UserId).FirstOrDefault();
            if (activeTransaction != null)
            {
                _unitOfWork.ActiveTransactionStatusRepository.Delete(activeTransaction);
                _unitOfWork.Save();
            }
        }

        /// <summary>
        /// Works on the transaction repository, not the active-status one: it sets the matching
        /// transaction's UserId to null and saves. If no row has the GUID, nothing changes.
        /// </summary>
        public void UpdateTransaction(Guid? TransactionGuid)
        {
            var transaction = _unitOfWork.TransactionRepository.GetAll().Where(t => t.Guid == TransactionGuid).FirstOrDefault();
            if (transaction != null)
            {
                transaction.UserId = null;
                _unitOfWork.Save();
            }
        }

        /// <summary>
        /// Matches on the card acceptor id, the third-party application id and the pump, and
        /// returns null when no row matches.
        /// </summary>
        public TransactionActiveStatu GetActiveTransactionForThirdParty(string SiteId, string MobileApplicationId, int? PumpNo)
        {
            var status = _unitOfWork.ActiveTransactionStatusRepository.GetAll()
                     .Where(s => s.CardAcceptorID.Equals(SiteId) && s.ThirdParty.Equals(MobileApplicationId)
                                                                                                        && s.PumpNumber == PumpNo).FirstOrDefault();
            return status;
        }

        /// <summary>
        /// Adds a transaction GUID to the previous filter, so it returns a row only when that exact
        /// transaction is active on that pump at that site.
        /// </summary>
        public TransactionActiveStatu GetActiveTransactionByTransactionGuid(string SiteId, string MobileApplicationId, int? PumpNo, Guid TransactionGuid)
        {
            var status = _unitOfWork.ActiveTransactionStatusRepository.GetAll()
                     .Where(s => s.CardAcceptorID.Equals(SiteId) && s.ThirdParty.Equals(MobileApplicationId)
                                                                                                        && s.PumpNumber == PumpNo && s.TransactionGuid == TransactionGuid).FirstOrDefault();
            return status;
        }

        /// <summary>
        /// Works like GetStatusByTransactionGuid, but both lookups also require the card acceptor
        /// to equal SiteId. A miss in both tables sets Code "1008" and leaves Status as
        /// constructed.
        /// </summary>
        public StatusModel GetStatusByTransactionForThirdParty(Guid transactionGuid, string MobileApplicationId, string SiteId)
        {
            StatusModel model = new StatusModel();
            var activeTransaction = _unitOfWork.ActiveTransactionStatusRepository.GetAll().Where(s => s.TransactionGuid == transactionGuid && s.CardAcceptorID == SiteId);
            var notFinalizedStatuses = _unitOfWork.TransactionNotFinalizedStatusRepository.GetAll().Where(z => z.TransactionGuid == transactionGuid && z.CardAcceptorID == SiteId);

            if (activeTransaction.Any())
            {
                model.Code = "0";
                model.Status = activeTransaction.FirstOrDefault().Status;
            }
            else if (notFinalizedStatuses.Any())
            {
                model.Code = "1023";
                model.Status = notFinalizedStatuses.FirstOrDefault().Status;
            }
            else
            {
                model.Code = "1008";
            }

            return model;
        }

        /// <summary>
        /// Has the same effect as DeleteStatus: it deletes the first active row with the GUID and
        /// saves only when a row was found.
        /// </summary>
        public void DeleteActiveTransactionForThirdParty(Guid TransactionGuid)
        {
            var activeTransaction = _unitOfWork.ActiveTransactionStatusRepository.GetAll().Where(s => s.TransactionGuid == TransactionGuid).FirstOrDefault();
            if (activeTransaction != null)
            {
                _unitOfWork.ActiveTransactionStatusRepository.Delete(activeTransaction);
                _unitOfWork.Save();
            }
        }
        /// <summary>
        /// Finds the active row for a pump at a card acceptor whose ThirdParty equals the fixed
        /// literal in the filter, and returns null when none matches.
        /// </summary>
        public TransactionActiveStatu GetActiveTransactionForTWINT(string CardAcceptorId, string WorkstationId, int PumpNo)
        {
            var status = _unitOfWork.ActiveTransactionStatusRepository.GetAll()
                     .Where(s => s.CardAcceptorID.Equals(CardAcceptorId)
                     && s.ThirdParty.Equals("TWINT") && s.PumpNumber == PumpNo).FirstOrDefault();
            return status;
        }

    }
}
