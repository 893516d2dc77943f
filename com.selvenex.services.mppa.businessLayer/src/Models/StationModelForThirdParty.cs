/*
 * Two station shapes for third parties: a detailed one with brand, environment in use, time zone
 * and pumps, and a list entry with site, brand and GPS position.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.businessLayer.Models.Models
{
    public class StationModelForThirdParty
    {
        public string SiteId { get; set; }
        public string BrandName { get; set; }
        public string EnviromentInUse { get; set; }
        public TimeZoneModelForThirdParty TimeZone { get; set; }
        public List<PumpModelForThirdParty> Pumps { get; set; }
    }

    public class StationsModelForThirdParty
    {
        public string SiteId { get; set; }
        public string BrandName { get; set; }
        public GPSModel GPS { get; set; }
    }
}
