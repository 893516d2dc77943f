/*
 * Stores only a Guid key and a flag named twentyforseven.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.datamodel
{
    public partial class OperatingTime
    {
        public Guid Guid { get; set; }
        public bool twentyforseven { get; set; }
    }
}
