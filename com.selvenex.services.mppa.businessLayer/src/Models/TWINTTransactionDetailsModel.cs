/*
 * Request and response for a transaction details lookup. The request carries only a required
 * transaction GUID, as a string. The response describes the station, pump, product, amounts and
 * time span.
 */
using System;

namespace com.selvenex.services.mppa.businessLayer.Models.Models
{
    public class TWINTTransactionDetailsModel
    {
        /// <summary>
        /// Validation only checks that the value is present, not that it parses as a GUID.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required(ErrorMessage = "TransactionGuid is required")]
        public string TransactionGuid { get; set; }
    }

    public class TWINTTransactionDetailsResponseModel
    {
        public string StationName { get; set; }
        public int? PumpNumber { get; set; }
        public string Town { get; set; }
        public string ProductCode { get; set; }
        public string AdditionalProductText { get; set; }
        /// <summary>
        /// Unlike Amount and UnitPrice, Quantity cannot be null and reads as 0 when unset.
        /// </summary>
        public decimal Quantity { get; set; }
        public decimal? Amount { get; set; }
        public decimal? UnitPrice { get; set; }
        public string UnitMeasure { get; set; }
        public string Currency { get; set; }
        /// <summary>
        /// StartDate and EndDate are non-nullable and read as DateTime.MinValue when unset.
        /// </summary>
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string Status { get; set; }
        public string MerchantLogo { get; set; }
    }
}
