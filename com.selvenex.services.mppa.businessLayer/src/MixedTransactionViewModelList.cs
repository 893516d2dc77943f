/*
 * One row of a transaction list, keyed by Guid. It combines the start time, name, amount, pump,
 * customer, product, quantity, environment, type, status and error text, and most of these values
 * are nullable, so a row may lack any of them.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class MixedTransactionViewModelList
    {
        [Key]
        public Guid Guid { get; set; }
        public DateTime? StartDateTime { get; set; }
        public string Name { get; set; }
        public decimal? TotalAmount { get; set; }
        public string Currency { get; set; }
        public int? PumpNumber { get; set; }
        public string Customer { get; set; }
        public bool? IsPSP { get; set; }
        public string ProductName { get; set; }
        public decimal? Quantity { get; set; }
        public string Environment { get; set; }
        public string ErrorDescription { get; set; }
        public string TransactionType { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// Removable is a plain bool, so a row that never sets it reads false.
        /// </summary>
        public bool Removable { get; set; }
        public Guid? UserMandator { get; set; }
    }
}
