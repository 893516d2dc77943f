/*
 * Adds a mileage-request flag to the status and code pair, whose strings get the same no-tag
 * pattern check.
 */
using System;
using com.selvenex.services.mppa.datamodel;
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models.Models
{
    public class StatusReservePumpModel
    {
        /// <summary>
        /// Null or empty passes; text spanning lines fails, as the pattern's dot skips newlines.
        /// </summary>
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Status { get; set; }
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Code { get; set; }
        [Required(ErrorMessage = "Request Mileage is required")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public Boolean RequestMileage { get; set; }
    }
}
