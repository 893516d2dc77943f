/*
 * Holds an optional latitude and longitude pair as nullable decimals.
 */
namespace com.selvenex.services.mppa.businessLayer.Models.Models
{
    public class GPSModel
    {
        public decimal? GPSLat { get; set; }
        public decimal? GPSLong { get; set; }
    }
}
