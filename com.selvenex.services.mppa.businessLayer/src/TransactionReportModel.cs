/*
 * Detailed transaction report keyed by Guid, grouping summary, pricing and card fields. Amounts
 * and prices are strings, while Quantity is a decimal.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class TransactionReportModel
    {
        [Key]
        public Guid Guid { get; set; }
        // Transaction Summary
        public string TotalAmount { get; set; }

        // Transaction Prices
        public string Article { get; set; }
        public decimal Quantity { get; set; }
        public string Unit { get; set; }
        /// <summary>
        /// UnitPrice and TotalAmount are strings, so they carry whatever formatting the producer
        /// applied.
        /// </summary>
        public string UnitPrice { get; set; }

        // Card Data
        public string CardNumber { get; set; }
        /// <summary>
        /// The card fields are plain strings with no attributes, so nothing here limits their
        /// length or content.
        /// </summary>
        public string PAN { get; set; }
        public string CardSystem { get; set; }
        public string GroupCode { get; set; }
        public string CardInformation { get; set; }
        public string EncryptedPIN { get; set; }
        public string Odometer { get; set; }
        public string CardId { get; set; }
        public string TransactionMatchCode { get; set; }
        public string CorrelationId { get; set; }
        public string CeWTransactionID { get; set; }
    }
}
