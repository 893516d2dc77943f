/*
 * Describes one charging facility keyed by Guid; every electrical value is nullable, so an absent
 * value stays null rather than zero.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.datamodel
{
    public partial class ChargingFacility
    {
        public int? Amperage { get; set; }
        public string ChargingModes { get; set; }
        public Guid Guid { get; set; }
        public double? Power { get; set; }
        public string PowerType { get; set; }
        public int? Voltage { get; set; }
    }
}
