/*
 * Maps a group code to a payment method for a ThirdParty value, keyed by Guid, with a Status flag.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.datamodel
{
    public partial class GroupCodeMapping
    {
        public string ThirdParty { get; set; }
        public string Description { get; set; }
        public string GroupCode { get; set; }
        public Guid Guid { get; set; }
        public string PaymentMethod { get; set; }
        public bool Status { get; set; }
    }
}
