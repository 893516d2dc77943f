/*
 * State of a transaction still in progress: the pump, status, action code, pump reservation
 * request time, TWINT start order status, workstation and third party. It also holds the card, the
 * outside ids, and an optional link to its Transaction.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.datamodel
{
    public partial class TransactionActiveStatu
    {
        public string ThirdParty { get; set; }
        public string ActionCode { get; set; }
        public string CardAcceptorID { get; set; }
        public Guid? CardGuid { get; set; }
        public string CardId { get; set; }
        public string CeWTransactionID { get; set; }
        public string EncryptedPIN { get; set; }
        public Guid Guid { get; set; }
        public string HubjectSessionId { get; set; }
        public string Odometer { get; set; }
        public int? PumpNumber { get; set; }
        public DateTime? ReservePumpRequestTime { get; set; }
        public string Status { get; set; }
        public string TWINTStartOrderStatus { get; set; }
        /// <summary>
        /// TransactionGuid is nullable, so a row can exist with no Transaction tied to it.
        /// </summary>
        public Guid? TransactionGuid { get; set; }
        public string TransactionMatchCode { get; set; }
        public string UserId { get; set; }
        public string WorkstationID { get; set; }

        public virtual Card Card { get; set; }
        public virtual Transaction Transaction { get; set; }
    }
}
