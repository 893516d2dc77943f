/*
 * Wraps a single non-nullable transaction guid, with no validation attributes.
 */
using System;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class TransactionGuidModel
    {
        public Guid TransactionGuid { get; set; }
    }
}
