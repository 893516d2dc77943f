/*
 * Filter and paging inputs for a car e-wallet transaction query: vehicle, site, service and fuel
 * filters, decimal mileage and fuelling amount, and a page number and page limit.
 */
using System.Web;

namespace com.selvenex.services.mppa.businessLayer.Models.Models
{
    public class CarEWalletGetTransactionsModel
    {
        public string business_transaction_id { get; set; }
        public string vehicle_identifier { get; set; }
        public string site_id { get; set; }
        public string service_type { get; set; }
        public string fuel_type { get; set; }
        public decimal mileage { get; set; }
        public decimal fueling_amount { get; set; }
        /// <summary>
        /// Both paging values are plain ints and become 0 when the request leaves them out.
        /// </summary>
        public int page_number { get; set; }
        public int page_limit { get; set; }
    }
}
