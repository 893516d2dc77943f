/*
 * Flat row for a transaction report: receipt number, station, pump, customer, article, quantity,
 * pricing and card details, keyed by a GUID.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models.Models
{
    public class TransactionReportModel
    {
        /// <summary>
        /// Key marks this GUID as the row's identity.
        /// </summary>
        [Key]
        public System.Guid Guid { get; set; }
        /// <summary>
        /// Date and pump number may be null; total amount and unit price are preformatted strings,
        /// while quantity stays a decimal.
        /// </summary>
        public Nullable<System.DateTime> Date { get; set; }
        public string Number { get; set; }
        public string Station { get; set; }
        public string TotalAmount { get; set; }
        public Nullable<int> PumpNumber { get; set; }
        public string Customer { get; set; }
        public string Article { get; set; }
        public decimal Quantity { get; set; }
        public string Unit { get; set; }
        public string UnitPrice { get; set; }
        public string CardNumber { get; set; }
        public string PAN { get; set; }
        public string CardSystem { get; set; }
        public string GroupCode { get; set; }
        public string CardInformation { get; set; }
    }
}
