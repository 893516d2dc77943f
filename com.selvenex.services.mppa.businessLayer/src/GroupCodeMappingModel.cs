/*
 * Links a PaymentMethod, a GroupCode and a ThirdParty, with an optional Description and a Status
 * flag. The three named fields are required and capped at 50, 20 and 50 characters. None of the
 * fields applies the no-HTML pattern.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class GroupCodeMappingModel
    {
        public Guid Guid { get; set; }
       
        [MaxLength(50, ErrorMessage = "Payment Method is too long.")]
        [Required(ErrorMessage = "PaymentMethod is required")]
        public string PaymentMethod { get; set; }
       
        [MaxLength(20, ErrorMessage = "Group Code is too long.")]
        [Required(ErrorMessage = "GroupCode is required")]
        public string GroupCode { get; set; }

        /// <summary>
        /// Description is optional, but a value longer than 100 characters fails validation.
        /// </summary>
        [MaxLength(100, ErrorMessage = "Description is too long.")]
        public string Description { get; set; }
       
        [MaxLength(50, ErrorMessage = "ThirdParty is too long.")]
        [Required(ErrorMessage = "ThirdParty is required")]
        public string ThirdParty { get; set; }
        public bool Status { get; set; }
       
     }
}
