/*
 * Describes one charging point with its status fields, optional station link and opening times as
 * plain properties without validation.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class ChargingPointModel
    {
        public Guid Guid { get; set; }
        public string EvseId { get; set; }
        public string MajorStatus { get; set; }
        public string MinorStatus { get; set; }
        public DateTime? TTL { get; set; }
        public Guid? StationGuid { get; set; }
        public string Status { get; set; }
        public bool? Is24Hours { get; set; }
        public List<string> OpeningTimes { get; set; }
        public string ProviderName { get; set; }
        /// <summary>
        /// Held as one string here, while ChargingPointShortModel keeps authentication modes and
        /// payment options as lists.
        /// </summary>
        public string AuthenticationModes { get; set; }
        public string PaymentOptions { get; set; }
    }
}
