/*
 * Records the payment means and masked number a user paid with for one transaction, linked by
 * TransactionGuid without a navigation property.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.datamodel
{
    public partial class PaymentTransaction
    {
        public Guid Guid { get; set; }
        public string UserId { get; set; }
        public string MaskedNumber { get; set; }
        public string PaymentMeans { get; set; }
        public Guid TransactionGuid { get; set; }
    }
}
