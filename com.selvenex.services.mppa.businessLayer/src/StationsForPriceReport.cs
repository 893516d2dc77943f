/*
 * Shapes for a price report across stations. StationsGuidModel selects stations under a mandator.
 * PricesForAllStationsModel holds Series, with one PricesPerStation and its ProductDetails per
 * station, alongside Categories listing product codes and names. StationsForPriceReport is a flat
 * row per station, machine, pump and product, and ModelForStationList pairs an AllStations flag
 * with one Guid.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.businessLayer.Models
{
   public class StationsGuidModel
    {
        public List<Guid> StationsGuid { get; set; }
        public Guid MandatorGuid { get; set; }
    }
    public class PricesForAllStationsModel
    {
        public List<PricesPerStation> Series{ get; set; }
        public List<ProductDetailsModel> Categories { get; set; }
    }

    public class PricesPerStation
    {
        public string StationName { get; set; }
        public List<ProductDetails> ProductDetails { get; set; }
    }

    public class ProductDetails
    {
        /// <summary>
        /// Because Price is nullable, null tells an absent price apart from a price of zero.
        /// </summary>
        public decimal? Price { get; set; }
        public string ProductName { get; set; }
        public string ProductCode { get; set; }
    }
    public class ProductDetailsModel
    {
        public string ProductCode { get; set; }
        public string ProductName { get; set; }
    }
    public class StationsForPriceReport
    {
        public string StationName { get; set; }
        public string MachineNumber { get; set; }
        public string PumpName { get; set; }
        public string ProductName { get; set; }
        /// <summary>
        /// This price is nullable for the same reason, so a row can exist without a price.
        /// </summary>
        public decimal? Price { get; set; }
    }

    public class ModelForStationList
    {
        public bool AllStations { get; set; }

        public Guid ModelGuid { get; set; }
    }
}
