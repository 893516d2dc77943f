/*
 * Record for OCHPCdr data: where the charge point stands (address, house number, zip code, city),
 * its EVSE id, type, connector and socket power, the contract, the duration and end time, and an
 * Uploaded flag.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.datamodel
{
    public partial class OCHPCdrInfo
    {
        public string Address { get; set; }
        public string ChargePointType { get; set; }
        public string City { get; set; }
        public string ConnectorFormat { get; set; }
        public string ConnectorStandard { get; set; }
        public string ContractId { get; set; }
        /// <summary>
        /// Duration and MaxSocketPower are kept as text, not as numeric or TimeSpan values.
        /// </summary>
        public string Duration { get; set; }
        public DateTime EndDateTime { get; set; }
        public string EvseId { get; set; }
        public Guid Guid { get; set; }
        public string HouseNumber { get; set; }
        public string MaxSocketPower { get; set; }
        /// <summary>
        /// Uploaded is a plain bool, so a new row starts as false.
        /// </summary>
        public bool Uploaded { get; set; }
        public string ZipCode { get; set; }
    }
}
