/*
 * Names a mandator and a vehicle type, with the mandator GUID kept as text.
 */
namespace com.selvenex.services.mppa.businessLayer.Models.Models
{
  public  class UploadVehicleVideosModel
    {
        public string MandatorGuid { get; set; }
        public string VehicleType { get; set; }
    }
}
