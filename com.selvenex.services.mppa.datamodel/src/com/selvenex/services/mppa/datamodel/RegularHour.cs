/*
 * Hours for one charging point, identified by ChargingPointGuid. They are either a 24-hour flag or
 * a begin and end period, plus weekday availability and a provider name, all kept as text.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.datamodel
{
    public partial class RegularHour
    {
        public Guid Guid { get; set; }
        public Guid ChargingPointGuid { get; set; }
        public bool Is24Hours { get; set; }
        public string ProviderName { get; set; }
        public string WeekDaysAvailability { get; set; }
        public string periodBegin { get; set; }
        public string periodEnd { get; set; }
    }
}
