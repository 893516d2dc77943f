/*
 * Links one mandator, by MandatorGuid, to one Function by FunctionId, with Function as the
 * navigation to that row.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.datamodel
{
    public partial class MandatorFunction
    {
        public int FunctionId { get; set; }
        public Guid MandatorGuid { get; set; }

        public virtual Function Function { get; set; }
    }
}
