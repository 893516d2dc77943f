/*
 * Names one service at a station, linked by StationGuid. Station.ServiceStationMappings collects
 * these rows.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.datamodel
{
    public partial class ServiceStationMapping
    {
        public Guid Guid { get; set; }
        public string ServiceName { get; set; }
        public Guid StationGuid { get; set; }
    }
}
