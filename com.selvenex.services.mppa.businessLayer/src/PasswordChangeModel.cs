/*
 * Carries three password-change requests: one with the old and new password, the same plus a user
 * id, and an admin form with no old password. Each password field is Required and 8 to 255
 * characters long, and all but OldPassword also carry the complexity pattern. DataType.Password is
 * a display hint and adds no check.
 */
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class PasswordChangeModel
    {
        /// <summary>
        /// Checked for presence and length only. The single StringLength message is reported for
        /// both the 8 minimum and the 255 maximum.
        /// </summary>
        [DataType(DataType.Password)]
        [Required(ErrorMessage = "Password is required")]
        [StringLength(255, ErrorMessage = "Password must be at least 8 characters.", MinimumLength = 8)]
        public string OldPassword { get; set; }

        /// <summary>
        /// Each lookahead tests the whole value. It needs at least 8 characters and none of | &lt;
        /// &gt; / : ; ' " [ ] { } ( ) ~. It also needs a letter, a digit, and one of ! @ # $ % ^
        /// &amp; + = ? or a character from * to . (that is * + , - .). 'abcdef1!' passes.
        /// 'abcdefg1' fails for lack of a symbol, and 'abc(def1!' fails on '('.
        /// </summary>
        [DataType(DataType.Password)]
        [Required(ErrorMessage = "Password is required")]
        [StringLength(255, ErrorMessage = "Password must be at least 8 characters.", MinimumLength = 8)]
        [RegularExpression("^(?=.{8,})(?!<.*>)(?!.*[|<|>|/|:|;|'|\"|\\||\\|\\[\\]|\\{|\\}|\\(|\\)|~])(?=.*[a-zA-Z])(?=.*[0-9])(?=.*[!@#$%^&+=?*-.,]).*$", ErrorMessage = "The password must be a mixed of letters, numbers and characters and at least 1 special character")]
        public string NewPassword { get; set; }

        /// <summary>
        /// Validated independently with the same rules, so each value must pass on its own.
        /// </summary>
        [DataType(DataType.Password)]
        [Required(ErrorMessage = "Password is required")]
        [StringLength(255, ErrorMessage = "Password must be at least 8 characters.", MinimumLength = 8)]
        [RegularExpression("^(?=.{8,})(?!<.*>)(?!.*[|<|>|/|:|;|'|\"|\\||\\|\\[\\]|\\{|\\}|\\(|\\)|~])(?=.*[a-zA-Z])(?=.*[0-9])(?=.*[!@#$%^&+=?*-.,]).*$", ErrorMessage = "The password must be a mixed of letters, numbers and characters and at least 1 special character")]
        public string ConfirmPassword { get; set; }
    }

    public class FirstPasswordChangeModel
    {
        /// <summary>
        /// User id held as a string and not validated.
        /// </summary>
        public string UserGuid { get; set; }

        [DataType(DataType.Password)]
        [Required(ErrorMessage = "Password is required")]
        [StringLength(255, ErrorMessage = "Password must be at least 8 characters.", MinimumLength = 8)]
        public string OldPassword { get; set; }

        [DataType(DataType.Password)]
        [Required(ErrorMessage = "Password is required")]
        [StringLength(255, ErrorMessage = "Password must be at least 8 characters.", MinimumLength = 8)]
        [RegularExpression("^(?=.{8,})(?!<.*>)(?!.*[|<|>|/|:|;|'|\"|\\||\\|\\[\\]|\\{|\\}|\\(|\\)|~])(?=.*[a-zA-Z])(?=.*[0-9])(?=.*[!@#$%^&+=?*-.,]).*$", ErrorMessage = "The password must be a mixed of letters, numbers and characters and at least 1 special character")]
        public string NewPassword { get; set; }

        [DataType(DataType.Password)]
        [Required(ErrorMessage = "Password is required")]
        [StringLength(255, ErrorMessage = "Password must be at least 8 characters.", MinimumLength = 8)]
        [RegularExpression("^(?=.{8,})(?!<.*>)(?!.*[|<|>|/|:|;|'|\"|\\||\\|\\[\\]|\\{|\\}|\\(|\\)|~])(?=.*[a-zA-Z])(?=.*[0-9])(?=.*[!@#$%^&+=?*-.,]).*$", ErrorMessage = "The password must be a mixed of letters, numbers and characters and at least 1 special character")]
        public string ConfirmPassword { get; set; }
    }

    public class AdminPasswordChangeModel
    {
        /// <summary>
        /// No OldPassword here, so only the new value and its confirmation are checked.
        /// </summary>
        public string UserGuid { get; set; }

        [DataType(DataType.Password)]
        [Required(ErrorMessage = "Password is required")]
        [StringLength(255, ErrorMessage = "Password must be at least 8 characters.", MinimumLength = 8)]
        [RegularExpression("^(?=.{8,})(?!<.*>)(?!.*[|<|>|/|:|;|'|\"|\\||\\|\\[\\]|\\{|\\}|\\(|\\)|~])(?=.*[a-zA-Z])(?=.*[0-9])(?=.*[!@#$%^&+=?*-.,]).*$", ErrorMessage = "The password must be a mixed of letters, numbers and characters and at least 1 special character")]

        public string Password { get; set; }

        [DataType(DataType.Password)]
        [Required(ErrorMessage = "Confirm Password is required")]
        [StringLength(255, ErrorMessage = "Password must be at least 8 characters.", MinimumLength = 8)]
        [RegularExpression("^(?=.{8,})(?!<.*>)(?!.*[|<|>|/|:|;|'|\"|\\||\\|\\[\\]|\\{|\\}|\\(|\\)|~])(?=.*[a-zA-Z])(?=.*[0-9])(?=.*[!@#$%^&+=?*-.,]).*$", ErrorMessage = "The password must be a mixed of letters, numbers and characters and at least 1 special character")]
        public string ConfirmPassword { get; set; }
    }
}
