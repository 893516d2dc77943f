/*
 * Status and code pair, both checked against angle-bracket pairs. IndoorStatusModel repeats them
 * and adds a RequestMileage flag.
 */
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class StatusModel
    {
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Status { get; set; }
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Code { get; set; }
    }

    public class IndoorStatusModel
    {
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Status { get; set; }
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Code { get; set; }
        /// <summary>
        /// Non-nullable, so it is false when the field is omitted.
        /// </summary>
        public bool RequestMileage { get; set; }
    }
}
