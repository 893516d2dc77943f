/*
 * Row shape for a mixed transaction listing. It holds the customer, environment, station name,
 * product, pump, quantity, amount, currency, status, start time and an error description. Almost
 * every value is nullable or a string, so any of them may be absent on a row.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.datamodel
{
    public partial class MixedTransactionsView
    {
        public string Customer { get; set; }
        public string Environment { get; set; }
        public string ErrorDescription { get; set; }
        public Guid Guid { get; set; }
        public bool? IsPSP { get; set; }
        public string Name { get; set; }
        public string ProductCode { get; set; }
        public int? PumpNumber { get; set; }
        public decimal? Quantity { get; set; }
        public DateTime? StartDateTime { get; set; }
        public string Status { get; set; }
        public Guid? TerminalGuid { get; set; }
        public decimal? TotalAmount { get; set; }
        public string TransactionType { get; set; }
        /// <summary>
        /// UserMandator is a nullable guid, while TransactionView carries a separate MandatorGuid
        /// as well.
        /// </summary>
        public Guid? UserMandator { get; set; }
        public string Currency { get; set; }
    }
}
