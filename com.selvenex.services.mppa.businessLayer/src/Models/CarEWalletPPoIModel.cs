/*
 * Holds a decimal latitude and longitude for a point-of-interest lookup, and a short pair made of
 * a point-of-interest id and a provider id.
 */
namespace com.selvenex.services.mppa.businessLayer.Models.Models
{
    public class CarEWalletPPoIModel
    {
        public decimal lat { get; set; }
        public decimal lon { get; set; }
    }

    public class CarEWalletShortModelStationDetail
    {
        public string pPOIId { get; set; }
        public string providerId { get; set; }
    }
}
