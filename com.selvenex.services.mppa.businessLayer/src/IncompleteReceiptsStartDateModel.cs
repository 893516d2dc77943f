/*
 * Pairs a start date, stored as a string, with a sequence of TransactionGuidModel keys.
 */
using System.Collections.Generic;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class IncompleteReceiptsStartDateModel
    {
        public string StartDate { get; set; }
       
        public IEnumerable<TransactionGuidModel> TransactionGuidList { get; set; }
    }
}
