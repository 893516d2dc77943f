using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models.Models {
    //To model Abort Transaction
    public class StatusAbortTransactionModel {
        /// <summary>
        /// Only markup is checked on Status and Code, so any length passes. The attributes act only
        /// when the model is validated.
        /// </summary>
        string status;
        string code;
        
        /// <summary>
        /// Status of the aborted transaction
        /// </summary>
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Status {
            get { return status; }
            set { status = value; }
        }
        
        /// <summary>
        /// Error code of the aborted transaction
        /// </summary>
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string Code {
            get { return code; }
            set { code = value; }
        }
    }
}
