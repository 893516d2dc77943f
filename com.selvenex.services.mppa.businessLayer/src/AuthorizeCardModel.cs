/*
 * Holds a card authorization outcome. Status and Code reject any '<' followed later by '>', and
 * TransactionGuid may be null.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class AuthorizeCardModel
    {
        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Status { get; set; }

        [RegularExpression("^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Code { get; set; }

        public Guid? TransactionGuid { get; set; }
    }
}
