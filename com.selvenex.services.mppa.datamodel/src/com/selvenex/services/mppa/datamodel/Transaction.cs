/*
 * One transaction at a terminal, with a pump number or a charging point and consumed energy. It
 * records the product code, name, unit, unit price and VAT, the total, currency, odometer, start
 * and end times, and status. It also carries the card, payment token and user, plus ids that tie
 * it to outside sessions such as Hubject, TWINT, CeW and WEAT.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.datamodel
{
    public partial class Transaction
    {
        public Transaction()
        {
            // Receipts starts as an empty HashSet, so receipts can be added to a new Transaction
            // directly.
            this.Receipts = new HashSet<Receipt>();
        }

        public Guid? CardGuid { get; set; }
        public string CardId { get; set; }
        public string CeWTransactionID { get; set; }
        public Guid? ChargingPointGuid { get; set; }
        public decimal? ConsumedEnergy { get; set; }
        public string Correlation_ID { get; set; }
        public string EncryptedPIN { get; set; }
        public DateTime? EndDateTime { get; set; }
        public string ExternalCustomer { get; set; }
        public string GroupCode { get; set; }
        public Guid Guid { get; set; }
        public string HubjectSessionId { get; set; }
        public string Information { get; set; }
        public string Odometer { get; set; }
        public string PaymentToken { get; set; }
        public string ProductCode { get; set; }
        public string ProductName { get; set; }
        public string ProductUnitMeasure { get; set; }
        public decimal? ProductUnitPrice { get; set; }
        /// <summary>
        /// ProductVATAmount is text, while the unit price and total are decimals.
        /// </summary>
        public string ProductVATAmount { get; set; }
        public int? PumpNumber { get; set; }
        /// <summary>
        /// Receipt is a string field, separate from the Receipts collection of Receipt rows.
        /// </summary>
        public string Receipt { get; set; }
        public DateTime? StartDateTime { get; set; }
        public string Status { get; set; }
        public string TWINTPairingId { get; set; }
        public Guid? TerminalGuid { get; set; }
        public decimal? TotalAmount { get; set; }
        public string TransactionMatchCode { get; set; }
        public string UserId { get; set; }
        public string WEATSessionID { get; set; }
        public string Currency { get; set; }

        public virtual Card Card { get; set; }
        public virtual ICollection<Receipt> Receipts { get; set; }
    }
}
