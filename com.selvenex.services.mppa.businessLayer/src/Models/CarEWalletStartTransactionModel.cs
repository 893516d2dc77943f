/*
 * Request to start a car e-wallet fuelling, naming the provider, point of interest, vehicle, pump
 * and fuel type, all as strings.
 */
using System.Web;

namespace com.selvenex.services.mppa.businessLayer.Models.Models
{
    public class CarEWalletStartTransactionModel
    {
        public string provider_id { get; set; }
        public string ppoi_id { get; set; }
        public string vehicle_id { get; set; }
        public string pump_nr { get; set; }
        public string fuel_type { get; set; }
    }
}
