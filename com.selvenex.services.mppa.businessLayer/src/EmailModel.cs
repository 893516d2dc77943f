/*
 * Wraps one email address, checked for length and format.
 */
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class EmailModel
    {
        [MaxLength(100, ErrorMessage = "User Email is too long.")]
        [RegularExpression(@"^[a-zA-Z0-9.!#$%&’*+/=?^_`{|}~-]+@[a-zA-Z0-9-]+(?:\.[a-zA-Z0-9-]{2,})*$"
        , ErrorMessage = "The email must be correct.")]
        public string Email { get; set; }
    }
}
