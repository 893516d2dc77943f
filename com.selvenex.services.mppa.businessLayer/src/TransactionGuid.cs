/*
 * Holds a transaction guid as a string, together with a transaction type string.
 */
using System;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class TransactionGuid
    {
        public string Guid { get; set; }
        public string TransactionType { get; set; }
    }
}
