/*
 * Ties a user, card acceptor and status text to one transaction through a required
 * TransactionGuid, with no navigation property.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.datamodel
{
    public partial class TransactionNotFinalizedStatu
    {
        public Guid Guid { get; set; }
        public string UserId { get; set; }
        public string CardAcceptorID { get; set; }
        public string Status { get; set; }
        public Guid TransactionGuid { get; set; }
    }
}
