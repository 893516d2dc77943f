/*
 * Describes one fuelling point of interest for the car e-wallet: its ids, the service types
 * offered, a postal address, a geometry with decimal coordinates, and service metadata listing
 * products, a pump count and availabilities keyed by string. The properties carry no serialization
 * attributes, so any binder matches them by these exact snake_case names.
 */
using System.Collections.Generic;
using System.Web;

namespace com.selvenex.services.mppa.businessLayer.Models.Models
{
    public class CarEWalletPPoI
    {
        public string ppoi_id { get; set; }
        public string provider_id { get; set; }
        public string site_id { get; set; }
        public List<string> service_type { get; set; }
        public CarEWalletPPoIAddress address { get; set; }
        public CarEWalletPPoIGeometry geometry { get; set; }
        public CarEWalletPPoIServiceMetadata service_metadata { get; set; }
    }

    public class CarEWalletPPoIAddress
    {
        public string city { get; set; }
        public string country_code_alpha2 { get; set; }
        public int postal_code { get; set; }
        public string street { get; set; }
    }

    public class CarEWalletPPoIGeometry
    {
        public string type { get; set; }
        /// <summary>
        /// Decimal entries keep the given digits without binary rounding; this class does not fix
        /// how many entries there are or what order they come in.
        /// </summary>
        public List<decimal> coordinates { get; set; }
    }

    public class CarEWalletPPoIServiceMetadata
    {
        public List<string> products { get; set; }
        public int number_of_pumps { get; set; }
        /// <summary>
        /// Each key maps to its own list of integers, so a missing key and a key with an empty list
        /// are different states.
        /// </summary>
        public Dictionary<string, List<int>> availabilities { get; set; }
    }

}
