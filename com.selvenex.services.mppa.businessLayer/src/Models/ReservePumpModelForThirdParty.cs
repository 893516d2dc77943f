/*
 * Request to reserve a pump for a third-party app, and the reply with a status, a code, a match
 * code and the transaction GUID as text.
 */
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models.Models
{
    public class ReservePumpModelForThirdParty
    {
        [Required(ErrorMessage = "MobileapplicationId is required")]
        public string MobileapplicationId { get; set; }
        [Required(ErrorMessage = "SiteId is required")]
        public string SiteId { get; set; }
        /// <summary>
        /// As with any int, Required passes here even when the value is 0.
        /// </summary>
        [Required(ErrorMessage = "PumpNumber is required")]
        public int PumpNumber { get; set; }
        
       
    }

    public class StatusReservePumpModelForThirdParty
    {
        public string Status { get; set; }
        public string Code { get; set; }
        public string TransactionMatchCode { get; set; }
        public string TransactionGuid { get; set; }
    }
}
