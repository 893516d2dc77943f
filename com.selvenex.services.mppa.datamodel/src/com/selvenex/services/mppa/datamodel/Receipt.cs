/*
 * Holds only a key and the TransactionGuid it belongs to. Transaction.Receipts collects such rows.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.datamodel
{
    public partial class Receipt
    {
        public Guid Guid { get; set; }
        public Guid TransactionGuid { get; set; }
    }
}
