/*
 * Data-annotation models for a card layout and its settings. A CardLayoutModel holds a list of
 * CardLayoutSettingsModel entries in CardSettingsList, and each setting carries a CardLayoutsGuid
 * and its own Order. Validation caps string lengths and applies one pattern that rejects text
 * containing a '<' followed later by a '>'.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class CardLayoutModel
    {
        public Guid CardTypeGuid { get; set; }

        /// <summary>
        /// The pattern matches only if no position starts a '&lt;' with a '&gt;' later on the same
        /// line. For example, "&lt;b&gt;" fails, while "a &lt; b" and "x &gt; y &lt; z" pass. A
        /// line break inside the value also fails, because '.' does not match a newline. Null and
        /// empty values pass both this check and MaxLength.
        /// </summary>
        [MaxLength(20, ErrorMessage = "Card Type Description is too long.")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string CardTypeDescription { get; set; }
        public Guid CardLayoutGuid { get; set; }

        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public int Number { get; set; }

        /// <summary>
        /// Required rejects null, empty and whitespace-only text, so this is the only mandatory
        /// string in CardLayoutModel.
        /// </summary>
        [Required(ErrorMessage = "Card Layout Description is required")]
        [MaxLength(50, ErrorMessage = "Card Layout Description is too long.")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string CardLayoutDescription { get; set; }

        [MaxLength(20, ErrorMessage = "Group Code is too long.")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string GroupCode { get; set; }

        [MaxLength(40, ErrorMessage = "Card Issuer is too long.")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string CardIssuer { get; set; }

        [MaxLength(40, ErrorMessage = "Card Customer is too long.")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string CardCustomer { get; set; }

        [MaxLength(40, ErrorMessage = "Card Number is too long.")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string CardNumber { get; set; }
        public int Order { get; set; }
        /// <summary>
        /// Each entry is validated on its own attributes; the list itself has no count limit.
        /// </summary>
        public List<CardLayoutSettingsModel> CardSettingsList { get; set; }
        public Guid? HostGuid { get; set; }
        public decimal? PreAuthAmount { get; set; }
        public string CurrencyValue { get; set; }
        public string CurrencyCode { get; set; }
    }

    public class CardLayoutSettingsModel
    {
        public Guid Guid { get; set; }
        public Guid CardLayoutsGuid { get; set; }

        [Required(ErrorMessage = "Card Layout Settings is required")]
        [MaxLength(60, ErrorMessage = "Card Layout Settings Descriprtion is too long.")]
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Description { get; set; }
        /// <summary>
        /// Position and Length are nullable bytes, so each holds 0 to 255 or no value at all.
        /// </summary>
        public byte? Position { get; set; }
        public byte? Length { get; set; }
        public int Order { get; set; }
    }
}
