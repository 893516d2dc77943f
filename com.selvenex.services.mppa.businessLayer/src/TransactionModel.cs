/*
 * Transaction guid with a start date, an end date and a status flag, where all three are kept as
 * strings rather than typed values.
 */
using System;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class TransactionModel
    {
        public Guid TransactionGuid { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string StatusFlag { get; set; }
    }
}
