/*
 * Keyed transaction list row with the same fields as TransactionModelForReport, plus an optional
 * UserMandator guid.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class TransactionViewModelList
    {
        /// <summary>
        /// Key marks Guid as the row identifier for tools that read DataAnnotations.
        /// </summary>
        [Key]
        public Guid Guid { get; set; }
        public DateTime? Date { get; set; }
        public string Station { get; set; }
        public decimal? TotalAmount { get; set; }
        public string Currency { get; set; }
        public int? Dispenser { get; set; }
        public string Customer { get; set; }
        public bool? IsPSP { get; set; }
        public string ProductName { get; set; }
        public decimal? Quantity { get; set; }
        public string Environment { get; set; }
        public Guid? UserMandator { get; set; }
    }
}
