/*
 * Records one card import run per Guid: mandator, date, status, file name and counts. The counts
 * are strings validated like text, so "12" passes, and null passes too except on
 * NumberOfCardsImported, which is Required.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class CardImportHistoryModel
    {

        [Key]
        public Guid Guid { get; set; }

        public Guid MandatorGuid { get; set; }

        /// <summary>
        /// StringLength and MaxLength both cap at 50 here. A null MandatorName passes, since
        /// neither these attributes nor the regex reject null.
        /// </summary>
        [StringLength(50, ErrorMessage = "Mandator Name is too long.")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public String MandatorName { get; set; }

        [Required(ErrorMessage = "Card Import History Date is required")]
        public DateTime Date { get; set; }

        /// <summary>
        /// Status must be non-empty, at most 50 characters, and free of any '&lt;' followed later
        /// by '&gt;', so "Done &lt;ok&gt;" fails while "a &lt; b" passes.
        /// </summary>
        [Required(ErrorMessage = "Card Import History Status is required")]
        [MaxLength(50, ErrorMessage = "Card Import History Status is too long.")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public String Status { get; set; }

        [Required(ErrorMessage = "Number of imported cards is required")]
        [MaxLength(50, ErrorMessage = "Number of Cards Imported is too long.")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string NumberOfCardsImported { get; set; }

        [MaxLength(50, ErrorMessage = "Number of Cards Updated is too long.")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string NumbersOfCardsUpdated { get; set; }

        [MaxLength(50, ErrorMessage = "Number of Cards Updated is too long.")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string NumberOfExistingCards { get; set; }

        [MaxLength(50, ErrorMessage = "Card Import History File Name is too long.")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public String FileName { get; set; }
    }
}
