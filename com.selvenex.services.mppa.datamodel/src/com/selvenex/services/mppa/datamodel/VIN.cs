/*
 * Holds one VinNumber string under its own Guid key.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.datamodel
{
    public partial class VIN
    {
        public Guid Guid { get; set; }
        public string VinNumber { get; set; }
    }
}
