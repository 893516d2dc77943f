/*
 * Describes a connector keyed by Guid, which every charging point link must reference.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.datamodel
{
    public partial class Connector
    {
        public string ConnectorFormat { get; set; }
        public string ConnectorStandard { get; set; }
        public Guid Guid { get; set; }
        public string ProviderName { get; set; }
    }
}
