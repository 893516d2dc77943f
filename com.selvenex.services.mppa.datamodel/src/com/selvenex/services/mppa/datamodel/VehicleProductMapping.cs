/*
 * Gives one Product, by ProductGuid, a vehicle type with a logo and a video path.
 * Product.VehicleProductMappings collects these rows.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.datamodel
{
    public partial class VehicleProductMapping
    {
        public Guid Guid { get; set; }
        public string LogoVehicle { get; set; }
        public Guid ProductGuid { get; set; }
        public string VehicleType { get; set; }
        public string VideoPath { get; set; }
    }
}
