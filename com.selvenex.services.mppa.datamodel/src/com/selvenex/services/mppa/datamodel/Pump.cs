/*
 * A pump with a number and identifier at an optional terminal. It holds a TWINT QR code and the
 * ProductPumpLink rows tied to it.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.datamodel
{
    public partial class Pump
    {
        public Pump()
        {
            // ProductPumpLinks starts empty rather than null.
            this.ProductPumpLinks = new HashSet<ProductPumpLink>();
        }

        public Guid Guid { get; set; }
        public string PumpIdentifier { get; set; }
        public int PumpNumber { get; set; }
        public Guid? TerminalGuid { get; set; }
        public string TwintPumpQRCode { get; set; }

        public virtual ICollection<ProductPumpLink> ProductPumpLinks { get; set; }
        public virtual Terminal Terminal { get; set; }
    }
}
