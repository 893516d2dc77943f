/*
 * Wraps an optional transaction GUID; null means none was given.
 */
using System;

namespace com.selvenex.services.mppa.businessLayer.Models.Models
{
    public class GetTransactionGuidModel
    {
        public Guid? TransactionId { get; set; }
    }
}
