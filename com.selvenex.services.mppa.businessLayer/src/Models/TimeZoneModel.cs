/*
 * Holds one whole-number time zone value, with no range check here.
 */
using System;

namespace com.selvenex.services.mppa.businessLayer.Models.Models
{
    public class TimeZoneModel
    {
        public int TimeZone { get; set; }
    }
}
