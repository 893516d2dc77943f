/*
 * Carries a single non-nullable transaction guid, with no validation.
 */
using System;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class ExportTransactionForTWINTModel
    {
        public Guid TransactionGuid { get; set; }
    }
}
