/*
 * Holds one IMEIID string, keyed by Guid.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.datamodel
{
    public partial class IMEI
    {
        public Guid Guid { get; set; }
        public string IMEIID { get; set; }
    }
}
