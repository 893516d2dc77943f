/*
 * Flat transaction shape holding the guid, pump, product code and text, quantity, amount, unit
 * price, currency, and start and end times.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class TransactionModelExternal
    {
        // Transaction fields.        
        public Guid TransactionGuid { get; set; }
        public int? PumpNumber { get; set; }
        public string ProductCode { get; set; }
        public string AdditionalProductText { get; set; }
        /// <summary>
        /// Quantity is the only non-nullable amount here, so it reads zero when unset.
        /// </summary>
        public decimal Quantity { get; set; }
        public decimal? TotalAmount { get; set; }
        public decimal? UnitPrice { get; set; }
        public string Currency { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }       
    }
}
