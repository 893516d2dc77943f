/*
 * Report row with date, station, amount, currency, dispenser number, customer, product, quantity,
 * environment and PSP flag. Every value except Guid is nullable or a reference type.
 */
using System;

namespace com.selvenex.services.mppa.businessLayer.Models
{
   public class TransactionModelForReport
    {
        public Guid Guid { get; set; }
        public DateTime? Date { get; set; }
        public string Station { get; set; }
        public decimal? TotalAmount { get; set; }
        public string Currency { get; set; }
        public int? Dispenser { get; set; }
        public string Customer { get; set; }
        public string ProductName { get; set; }
        public decimal? Quantity { get; set; }
        public string Environment { get; set; }
        public bool? IsPSP { get; set; }
    }
}
