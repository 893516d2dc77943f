/*
 * Describes a charging point that must belong to a station through StationGuid and owns a set of
 * connector links keyed by its own Guid.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.datamodel
{
    public partial class ChargingPoint
    {
        /// <summary>
        /// Starts with an empty connector set so links can be added before the point is saved or
        /// loaded.
        /// </summary>
        public ChargingPoint()
        {
            this.ChargePointConnectors = new HashSet<ChargePointConnector>();
        }

        public string AuthenticationModes { get; set; }
        public string EvseId { get; set; }
        public Guid Guid { get; set; }
        public string MajorStatus { get; set; }
        public string MinorStatus { get; set; }
        public Guid? OpeningTimesGuid { get; set; }
        public string PaymentOptions { get; set; }
        public string ProviderName { get; set; }
        public Guid StationGuid { get; set; }
        public string Status { get; set; }
        public DateTime? TTL { get; set; }
        /// <summary>
        /// The lower-case names map to columns spelled exactly the same way, since no column
        /// mapping renames them.
        /// </summary>
        public double? maximumPower { get; set; }
        public int? nominalVoltage { get; set; }

        public virtual ICollection<ChargePointConnector> ChargePointConnectors { get; set; }
    }
}
