/*
 * Asks for details of several stations, each one given as a GUID and a type string.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace com.selvenex.services.mppa.businessLayer.Models.Models
{
    public class StationGuidAndTypeModel
    {
        public Guid Guid { get; set; }
        public string Type { get; set; }
    }

    public class StationDetailRequestModel
    {
        public List<StationGuidAndTypeModel> stations { get; set; }
    }
}
