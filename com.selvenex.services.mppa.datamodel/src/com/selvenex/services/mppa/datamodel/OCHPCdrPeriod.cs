/*
 * One optional billing value with its currency, tied to a Cdr row by CdrGuid without a navigation
 * property.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.datamodel
{
    public partial class OCHPCdrPeriod
    {
        public Guid Guid { get; set; }
        public double? BillingValueField { get; set; }
        public Guid CdrGuid { get; set; }
        public string Currency { get; set; }
    }
}
