/*
 * Join row between one Product and one Pump. Both keys are required, and Sequence is an optional
 * number carried with the link.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.datamodel
{
    public partial class ProductPumpLink
    {
        public Guid Guid { get; set; }
        public Guid ProductGuid { get; set; }
        public Guid PumpGuid { get; set; }
        public int? Sequence { get; set; }

        public virtual Product Product { get; set; }
        public virtual Pump Pump { get; set; }
    }
}
