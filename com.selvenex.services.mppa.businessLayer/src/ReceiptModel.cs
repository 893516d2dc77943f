/*
 * One formatted receipt line tied to a transaction by TransactionGuid. Text, alignment and style
 * are capped at 40, 20 and 30 characters and reject angle-bracket pairs.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class ReceiptModel
    {
        /// <summary>
        /// Nullable, so a line may arrive without an order number.
        /// </summary>
        public int? OrderNumber { get; set; }

        [MaxLength(40, ErrorMessage = "Receipt Text Line is too long.")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string TextLine { get; set; }

        [MaxLength(20, ErrorMessage = "Receipt Alignment is too long.")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Alignment { get; set; }

        [MaxLength(30, ErrorMessage = "Receipt Char Style is too long.")]
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string CharStyle { get; set; }

        public Guid TransactionGuid { get; set; }
    }
}
