using System;
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models.Models {
    //To model Authorize Receipt for card
    public class AuthorizeCardModel {
        /// <summary>
        /// The setters store any value, and the markup check only runs during validation.
        /// </summary>
        string status;
        string code;
        /// <summary>
        /// It is nullable, so a result carrying no transaction reads as null and stays distinct
        /// from Guid.Empty.
        /// </summary>
        Guid? transactionGuid;
        
        /// <summary>
        /// Status of the card authorization
        /// </summary>
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Status {
            get { return status; }
            set { status = value; }
        }
        
        /// <summary>
        /// Error code of the card authorization
        /// </summary>
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Code {
            get { return code; }
            set { code = value; }
        }
        
        /// <summary>
        /// Transaction GUID of this card on this time
        /// </summary>
        public Guid? TransactionGuid {
            get { return transactionGuid; }
            set { transactionGuid = value; }
        }
    }
}
