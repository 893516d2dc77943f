/*
 * Gives a shorter view of a charging point with address, status, list-valued options and plugs. It
 * nests ChargingFacilityModel entries that hold each facility's power type and electrical figures.
 */
using System;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class ChargingPointShortModel
    {
        /// <summary>
        /// Named in lower case, unlike Guid in ChargingPointModel, so name-based mapping between
        /// the two needs care.
        /// </summary>
        public Guid guid { get; set; }
        public string Name { get; set; }
        public string EvseID { get; set; }
        public string Street { get; set; }
        public string PostCode { get; set; }
        public string Town { get; set; }
        public string Status { get; set; }
        public string ProviderName { get; set; }
        public System.Collections.Generic.List<string> PaymentOptions { get; set; }
        public System.Collections.Generic.List<string> AuthenticationModes { get; set; }
        public bool? IsOpen24Hour { get; set; }
        public System.Collections.Generic.List<string> OpeningTimes { get; set; }
        public System.Collections.Generic.List<string> Plugs { get; set; }
        public System.Collections.Generic.List<ChargingFacilityModel> ChargingFacilities { get; set; }
    }
    public class ChargingFacilityModel
    {
        public Guid guid { get; set; }
        public string PowerType { get; set; }
        /// <summary>
        /// Voltage, Amperage and Power are each nullable, so any of them can be absent
        /// independently of the others.
        /// </summary>
        public int? Voltage { get; set; }
        public int? Amperage { get; set; }
        public double? Power { get; set; }
        public System.Collections.Generic.List<string> ChargingModes { get; set; }
    }
}
