/*
 * Groups string start and end dates, a status flag and a transaction key with a sequence of
 * ReceiptModel rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class LatestReceiptModel
    {
        /// <summary>
        /// The dates are strings, so only the no-HTML pattern checks them, and any date format is
        /// accepted at this layer.
        /// </summary>
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string StartDate { get; set; }
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string EndDate { get; set; }
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string StatusFlag { get; set; }
        public Guid TransactionGuid { get; set; }
        public IEnumerable<ReceiptModel> Rows { get; set; }
    }
}
