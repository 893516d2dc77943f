/*
 * Ties a products host, by ProductHostGuid, to a mandator that is named by code and, when known,
 * by an optional guid.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.datamodel
{
    public partial class MandatorProductLink
    {
        public Guid Guid { get; set; }
        public string MandatorCode { get; set; }
        public Guid? MandatorGuid { get; set; }
        public Guid ProductHostGuid { get; set; }
    }
}
