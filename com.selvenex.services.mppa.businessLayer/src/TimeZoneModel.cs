/*
 * Two time-zone shapes: a bare integer zone, and a GMT offset paired with a text value.
 */
using System;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class TimeZoneModel
    {
        public int TimeZone { get; set; }
    }

    public class TimeZoneModelForThirdParty
    {
        public int GMTOffset { get; set; }
        public string Value { get; set; }
    }
}
