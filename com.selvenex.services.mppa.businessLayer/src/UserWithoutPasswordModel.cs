/*
 * Validates user edits through data annotations: Email is required, at most 100 characters long
 * and must match a local@domain pattern, while the phone and name fields are length-capped and
 * reject text shaped like an HTML tag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    /// <summary>
    /// A user edited without touching the password, validated as UserModel is.
    /// </summary>
    public class UserWithoutPasswordModel
    {
        /// <summary>
        /// The domain's dot-separated labels are optional, so a@localhost passes; a dot may only
        /// sit between characters of the local part, as in a.b@host.
        /// </summary>
        [Required(ErrorMessage = "User Email is required")]
        [MaxLength(100, ErrorMessage = "User Email is too long.")]
        [RegularExpression("^[a-zA-Z0-9!#$%&'*+/=?^_`{|}~-]+((\\.)[a-zA-Z0-9!#$%&'*+/=?^_`{|}~-]+)*@[a-zA-Z0-9-]+(?:\\.[a-zA-Z0-9-]+)*$", ErrorMessage = "The email must be correct.")]
        public string Email { get; set; }

        /// <summary>
        /// The negative lookahead fails the value if any &lt; is later followed by &gt;, so
        /// "a&lt;b&gt;c" is rejected while "a&lt;b" passes; null or empty values pass because the
        /// field is not Required.
        /// </summary>
        [MaxLength(20, ErrorMessage = "User Phone Number is too long.")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string PhoneNumber { get; set; }

        [Required(ErrorMessage = "User Name is required")]
        [MaxLength(100, ErrorMessage = "User Name is too long.")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string UserName { get; set; }

        /// <summary>
        /// Names are capped at 20 characters, against 100 for UserName and Email.
        /// </summary>
        [MaxLength(20, ErrorMessage = "User First Name is too long.")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string FirstName { get; set; }

        [MaxLength(20, ErrorMessage = "User Last Name is too long.")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string LastName { get; set; }

        /// <summary>
        /// These carry no annotations, so validation accepts any value.
        /// </summary>
        public Guid MandatorGuid { get; set; }
        public bool IsActive { get; set; }
        public string RoleGuid { get; set; }
        public bool HasMobileAccess { get; set; }
    }
}
