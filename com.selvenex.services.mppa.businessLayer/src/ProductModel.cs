/*
 * ProductModel holds a product with validated code, unit and text fields, plus price, tax,
 * currency and a list of vehicle mappings from the nested Models namespace. ProductForReportModel
 * is a slim row of code, name and station price.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using com.selvenex.services.mppa.businessLayer.Models.Models;


namespace com.selvenex.services.mppa.businessLayer.Models
{

    public class ProductModel
    {

        public string Guid { get; set; }

        /// <summary>
        /// Required together with MaxLength 3 means the code must be one to three characters, not
        /// whitespace only, and free of '&lt;...&gt;' markup.
        /// </summary>
        [Required(ErrorMessage = "Product Code is required")]
        [MaxLength(3, ErrorMessage = "Product Code is too long.")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string ProductCode { get; set; }

        [MaxLength(10, ErrorMessage = "Unit Measure is too long.")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string UnitMeasure { get; set; }

        /// <summary>
        /// UnitPrice is a string here, so only the markup pattern applies and nothing checks that
        /// it parses as a number.
        /// </summary>
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string UnitPrice { get; set; }
        public long? AdditionalProductCode { get; set; }

        [MaxLength(120, ErrorMessage = "Additional Product Text is too long.")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string AdditionalProductText { get; set; }
        public int? Sequence { get; set; }
        public string Correlation_ID { get; set; }
        public string Currency { get; set; }
        public decimal? TaxPercentage { get; set; }
        public List<VehicleProducMappingForMobileModel> VehicleProductMappings { get; set; }
    }

    public class ProductForReportModel {
        public string ProductCode { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Non-nullable decimal, so an unset station price reads zero.
        /// </summary>
        public decimal StationPrice { get; set; }
    }
}
