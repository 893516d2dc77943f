/*
 * Pairs a user name with a short code. UserName is required and capped at 100 characters, while
 * Code is optional and capped at 6. Both reject text with a '<' followed later by a '>'.
 */
using System.ComponentModel.DataAnnotations;


namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class CodeModel
    {
        [Required(ErrorMessage ="User Name is required")]
        [MaxLength(100, ErrorMessage = "User Name is too long.")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string UserName { get; set; }

        [MaxLength(6, ErrorMessage = "Code is too long.")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Code { get; set; }
    }
}
