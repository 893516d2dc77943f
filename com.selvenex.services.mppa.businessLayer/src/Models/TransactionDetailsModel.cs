/*
 * Request and response for transaction details. The request names the application, the site and
 * the transaction, and all three are required. The response lists the pump, product, amounts, tax
 * and time span.
 */
using System;

namespace com.selvenex.services.mppa.businessLayer.Models.Models
{
    public class TransactionDetailsModel
    {
        [System.ComponentModel.DataAnnotations.Required(ErrorMessage = "MobilApplicationId is required")]
        public string MobileApplicationId { get; set; }

        [System.ComponentModel.DataAnnotations.Required(ErrorMessage = "SiteId is required")]
        public string SiteId { get; set; }

        /// <summary>
        /// Kept as a string, so the annotation only checks that it is present, not that it is a
        /// valid GUID.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required(ErrorMessage = "TransactionGuid is required")]
        public string TransactionGuid { get; set; }
    }

    public class TransactionDetailsResponseModel
    {
        public int? PumpNumber { get; set; }
        public string ProductCode { get; set; }
        public string AdditionalProductCode { get; set; }
        public string AdditionalProductText { get; set; }
        /// <summary>
        /// Quantity, StartDate and EndDate are non-nullable and read as 0 or DateTime.MinValue when
        /// unset, while the other amounts may be null.
        /// </summary>
        public decimal Quantity { get; set; }
        public decimal? Amount { get; set; }
        public decimal? NetAmount { get; set; }
        public decimal? UnitPrice { get; set; }
        public decimal? TaxPercentage { get; set; }
        public string UnitMeasure { get; set; }
        public string Currency { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
    }
}
