/*
 * Holds the request shapes for external login, password change, registration, login removal and
 * password setting. Each string property is checked only against one shared no-markup pattern,
 * with no required or length rules, so a null or empty value passes.
 */
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class AddExternalLoginBindingModel
    {
        /// <summary>
        /// The pattern rejects any value in which a '&lt;' is later followed by a '&gt;'. For
        /// example, "a&lt;b&gt;c" and "1 &lt; 2 &gt; 0" fail, while "a&lt;b" passes. Because '.'
        /// does not match a line break, any value that contains a newline also fails.
        /// </summary>
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string ExternalAccessToken { get; set; }
    }

    public class ChangePasswordBindingModel
    {
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string OldPassword { get; set; }

        /// <summary>
        /// No attribute ties NewPassword to OldPassword or ConfirmPassword, so each field is
        /// checked on its own.
        /// </summary>
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string NewPassword { get; set; }

        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string ConfirmPassword { get; set; }
    }

    public class RegisterBindingModel
    {
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string UserName { get; set; }

        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Password { get; set; }

        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string ConfirmPassword { get; set; }
    }

    public class RegisterExternalBindingModel
    {
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string UserName { get; set; }
    }

    public class RemoveLoginBindingModel
    {
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string LoginProvider { get; set; }

        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string ProviderKey { get; set; }
    }

    public class SetPasswordBindingModel
    {
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string NewPassword { get; set; }

        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string ConfirmPassword { get; set; }
    }
}
