/*
 * Holds nothing but its Guid key, and no other data is stored.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.datamodel
{
    public partial class RefreshAuthorization
    {
        public Guid Guid { get; set; }
    }
}
