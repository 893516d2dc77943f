/*
 * Two coordinate holders: GeoLocation is plain, and MandatorGeoLocation adds a
 * MobileApplicationId. Both store unvalidated doubles.
 */
namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class GeoLocation
    {
        
        public double Latitude { get; set; }
      
        public double Longitude { get; set; }
    }

    public class MandatorGeoLocation
    {
        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public string MobileApplicationId { get; set; }
    }
}
