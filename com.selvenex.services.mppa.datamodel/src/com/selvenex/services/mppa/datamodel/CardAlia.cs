/*
 * Holds one stored payment alias per row, keyed by Guid and tied to a user only through the UserId
 * string, since no relationship is configured for it in the model.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.datamodel
{
    public partial class CardAlia
    {
        public string AliasId { get; set; }
        public string CountryCode { get; set; }
        public string DisplayText { get; set; }
        /// <summary>
        /// Expiry is kept as separate month and year integers, with no range check on either.
        /// </summary>
        public int ExpMonth { get; set; }
        public int ExpYear { get; set; }
        public Guid Guid { get; set; }
        public string HolderName { get; set; }
        public bool IsDefault { get; set; }
        public int Lifetime { get; set; }
        public string MaskedNumber { get; set; }
        public string Name { get; set; }
        public string PaymentMethod { get; set; }
        public string UserId { get; set; }
    }
}
