/*
 * Describes a host by HostCode, HostGuid and a description, under its own Guid key.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.datamodel
{
    public partial class ProductsHost
    {
        public string Description { get; set; }
        public Guid Guid { get; set; }
        public string HostCode { get; set; }
        public Guid HostGuid { get; set; }
    }
}
