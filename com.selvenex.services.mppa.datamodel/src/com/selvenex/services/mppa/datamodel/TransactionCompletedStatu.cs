/*
 * Holds just a Guid key and a UserId.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.datamodel
{
    public partial class TransactionCompletedStatu
    {
        public Guid Guid { get; set; }
        public string UserId { get; set; }
    }
}
