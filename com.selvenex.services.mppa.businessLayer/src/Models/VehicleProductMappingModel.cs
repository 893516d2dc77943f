/*
 * Three shapes for mappings between vehicles and products: an editable mapping, a view for mobile
 * clients, and a video entry that applies across a mandator's stations.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace com.selvenex.services.mppa.businessLayer.Models.Models
{
    public class VehicleProductMappingModel
    {
        public bool ApplyToAll { get; set; }
        public string VehicleType { get; set; }
        public string ProductCode { get; set; }
        public string AdditionalProductText { get; set; }
        public string LogoVehicle { get; set; }
        public Guid StationGuid { get; set; }
        public string VideoPath { get; set; }
        /// <summary>
        /// A second plain path string beside VideoPath; neither property has any validation.
        /// </summary>
        public string DeletedVideoPath { get; set; }
        public Guid MandatorGuid { get; set; }
    }
    /// <summary>
    /// Leaves out the mandator and ApplyToAll fields and carries VideoPath as a list, so one
    /// mapping can expose several videos.
    /// </summary>
    public class VehicleProducMappingForMobileModel
    {
        public string VehicleType { get; set; }
        public string ProductCode { get; set; }
        public string AdditionalProductText { get; set; }
        public string LogoVehicle { get; set; }
        public Guid StationGuid { get; set; }
        public List<string> VideoPath { get; set; }
    }
    /// <summary>
    /// Has no StationGuid and pairs a video path with only a mandator and a vehicle type.
    /// </summary>
    public class VehicleVideosForAllStationsModel
    {
        public Guid MandatorGuid { get; set; }
        public string VehicleType { get; set; }
        public string VideoPath { get; set; }
    }
}
