/*
 * A lookup row keyed by Guid that every card layout must reference.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.datamodel
{
    public partial class CardType
    {
        public string Description { get; set; }
        public Guid Guid { get; set; }
    }
}
