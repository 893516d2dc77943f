/*
 * Holds a reservation status and code with a mileage request flag, an optional redirect URL and
 * token, and an IgnorePin flag.
 */
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class StatusReservePumpModel
    {
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Status { get; set; }
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Code { get; set; }

        [Required(ErrorMessage = "Request Mileage is required")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public bool RequestMileage { get; set; }
        /// <summary>
        /// RedirectUrl and Token have no attributes, so null or any length is accepted.
        /// </summary>
        public string RedirectUrl { get; set; }
        public string Token { get; set; }

        public bool IgnorePin { get; set; }
    }
}
