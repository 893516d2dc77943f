/*
 * StartDate is plain text, and only angle-bracket pairs are rejected, so no date format is
 * enforced.
 */
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class StartDateModel
    {
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string StartDate { get; set; }
    }
}
