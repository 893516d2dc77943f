/*
 * Request and response for a transaction status query, in which only TransactionGuid is required.
 */
namespace com.selvenex.services.mppa.businessLayer.Models.Models
{
    public class TransactionStatusModel
    {
        public string MobileApplicationId { get; set; }
        public string SiteId { get; set; }
        /// <summary>
        /// Non-nullable, so a pump number that is never set reads as 0.
        /// </summary>
        public int PumpNumber { get; set; }

        [System.ComponentModel.DataAnnotations.Required(ErrorMessage = "TransactionGuid is required")]
        public string TransactionGuid { get; set; }
    }

    public class TransactionStatusResponseModel
    {
        public string Status { get; set; }
        public string Code { get; set; }
        public string TransactionStatus { get; set; }
    }
}
