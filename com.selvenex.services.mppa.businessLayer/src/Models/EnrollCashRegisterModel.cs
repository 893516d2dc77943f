/*
 * Enrollment needs both ids. Under Required, null, empty and whitespace-only strings all fail
 * validation, because empty strings are not allowed by default.
 */
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace com.selvenex.services.mppa.businessLayer.Models.Models
{
    public class EnrollCashRegisterModel
    {
        [Required(ErrorMessage = "MerchantId is required")]
        public string MerchantId { get; set; }
        [Required(ErrorMessage = "CardAcceptorId is required")]
        public string CardAcceptorId { get; set; }


    }
}
