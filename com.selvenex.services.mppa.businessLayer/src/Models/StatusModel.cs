/*
 * Carries a status and code pair whose values the data-annotation validator checks against a
 * pattern that rejects any text with a "<" followed later by ">".
 */
using com.selvenex.services.mppa.datamodel;
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models.Models
{
    public class StatusModel
    {
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Status { get; set; }
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Code { get; set; }
    }
}
