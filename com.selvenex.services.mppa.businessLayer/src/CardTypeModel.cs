/*
 * Card type with a Guid key and a required Description of at most 20 characters, which may not
 * contain a '<' followed later by a '>'.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class CardTypeModel
    {
        public Guid Guid { get; set; }

        [Required(ErrorMessage = "Card Layout Description is required")]
        [MaxLength(20, ErrorMessage = "Card Layout Description is too long.")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Description { get; set; }
    }
}
