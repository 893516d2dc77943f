/*
 * Pairs a charging point with a charging facility; the two Guids together form the key.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.datamodel
{
    public partial class ChargingPointChargingFacility
    {
        public Guid ChargingFacilitiesGuid { get; set; }
        public Guid ChargingPointGuid { get; set; }
    }
}
