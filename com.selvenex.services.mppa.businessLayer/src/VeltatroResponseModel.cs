/*
 * Response with a Status and a Code, both rejecting '<...>' text, plus a TransactionGuid that
 * stays null when no transaction is set.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class VeltatroResponseModel
    {
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Status { get; set; }
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Code { get; set; }
        public Guid? TransactionGuid { get; set; }
    }
}
