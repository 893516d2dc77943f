/*
 * Validated model for a card system type: a key, a required Description and Number, and audit
 * fields for the last change. Description and Number must be non-blank, at most 60 and 40
 * characters long, and free of '<...>' sequences.
 */
using System;
using System.ComponentModel.DataAnnotations;


namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class CardSystemTypeModel
    {
        [Key]
        public Guid Guid { get; set; }

        [Required(ErrorMessage = "Card System Type Description is required")]
        [MaxLength(60, ErrorMessage = "Card System Type Description is too long.")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Description { get; set; }

        [Required(ErrorMessage = "Card System Type Number is required")]
        [MaxLength(40, ErrorMessage = "Card System Type Number is too long.")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Number { get; set; }
        /// <summary>
        /// LastChangedDateTime is nullable and unchecked. LastChangedByUser is optional but capped
        /// at 60 characters.
        /// </summary>
        public DateTime? LastChangedDateTime { get; set; }

        [MaxLength(60, ErrorMessage = "Last Changed By User is too long.")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string LastChangedByUser { get; set; }
    }
}
