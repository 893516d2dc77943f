/*
 * Release and expiry for one UniquePrice, each split into an optional date and an optional time of
 * day.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.datamodel
{
    public partial class ValidityDatePrice
    {
        public DateTime? ExpiryDate { get; set; }
        public TimeSpan? ExpiryTime { get; set; }
        public Guid Guid { get; set; }
        public DateTime? ReleaseDate { get; set; }
        public TimeSpan? ReleaseTime { get; set; }
        public Guid UniquePriceGuid { get; set; }
    }
}
