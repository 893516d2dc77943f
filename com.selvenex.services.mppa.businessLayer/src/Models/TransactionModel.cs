/*
 * Identifies a transaction by GUID, with start date, end date and status flag kept as unparsed
 * strings.
 */
using System;

namespace com.selvenex.services.mppa.businessLayer.Models.Models
{
   public class TransactionModel
    {
        public Guid TransactionGuid { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string StatusFlag { get; set; }
    }
}
