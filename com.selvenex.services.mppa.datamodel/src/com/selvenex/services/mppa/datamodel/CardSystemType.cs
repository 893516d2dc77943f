/*
 * A lookup row keyed by Guid that cards reference through CardSystemTypesID, with who changed it
 * last and when.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.datamodel
{
    public partial class CardSystemType
    {
        public string Description { get; set; }
        public Guid Guid { get; set; }
        public string LastChangedByUser { get; set; }
        public DateTime LastChangedDateTime { get; set; }
        public string Number { get; set; }
    }
}
