/*
 * Pairs a station's Guid with its name, with no validation.
 */
using System;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class StationNameModel
    {
        public Guid StationGuid { get; set; }
        public string StationName { get; set; }
    }
}
