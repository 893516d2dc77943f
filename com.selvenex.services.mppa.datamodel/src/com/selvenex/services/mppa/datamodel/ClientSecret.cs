/*
 * Holds a single Guid, which is also its key.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.datamodel
{
    public partial class ClientSecret
    {
        public Guid Guid { get; set; }
    }
}
