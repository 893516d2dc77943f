/*
 * A product with its code, an optional unit price and unit measure, and an additional code and
 * info. It also collects the VehicleProductMapping rows that point at it through ProductGuid.
 */
using System;
using System.Collections.Generic;

namespace com.selvenex.services.mppa.datamodel
{
    public partial class Product
    {
        public Product()
        {
            // Starting with an empty HashSet means a new Product never has a null collection.
            this.VehicleProductMappings = new HashSet<VehicleProductMapping>();
        }

        public int? AdditionalProductCode { get; set; }
        public string AdditionalProductInfo { get; set; }
        public Guid Guid { get; set; }
        public string ProductCode { get; set; }
        public string UnitMeasure { get; set; }
        public decimal? UnitPrice { get; set; }

        public virtual ICollection<VehicleProductMapping> VehicleProductMappings { get; set; }
    }
}
