/*
 * Holds contact-form fields with validation attributes that cap lengths, block angle-bracket
 * markup and check email shape; null values pass these checks.
 */
using System.ComponentModel.DataAnnotations;


namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class ContactModel
    {
        /// <summary>
        /// The pattern fails only when a '&lt;' is later followed by '&gt;', so "a&lt;b&gt;c" fails
        /// and "a &lt; b" passes.
        /// </summary>
        [MaxLength(20, ErrorMessage = "User First Name is too long.")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string FirstName { get; set; }

        [MaxLength(20, ErrorMessage = "User Last Name is too long.")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string LastName { get; set; }

        [MaxLength(100, ErrorMessage = "User Email is too long.")]
        [RegularExpression(@"^[a-zA-Z0-9.!#$%&’*+/=?^_`{|}~-]+@[a-zA-Z0-9-]+(?:\.[a-zA-Z0-9-]{2,})*$"
        ,ErrorMessage ="The email must be correct.")]
        public string Email { get; set; }

        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Message { get; set; }

        /// <summary>
        /// This property has no attribute, so any value passes validation.
        /// </summary>
        public string MobileApplicationId { get; set; }
    }
}
