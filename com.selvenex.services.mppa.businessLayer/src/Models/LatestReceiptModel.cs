using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models.Models {
    //To model Latest Receipt
    public class LatestReceiptModel {
        /// <summary>
        /// Dates are carried as text, and only the markup pattern applies. Any date format passes
        /// validation here.
        /// </summary>
        string startDate;
        string endDate;
        string statusFlag;
        /// <summary>
        /// This is non-nullable, so an absent transaction reads as Guid.Empty. AuthorizeCardModel
        /// instead uses null.
        /// </summary>
        Guid transactionGuid;
        /// <summary>
        /// This is null unless set. The sequence is stored as assigned, so a lazy query runs again
        /// on every enumeration.
        /// </summary>
        IEnumerable<ReceiptModel> rows;
        
        /// <summary>
        /// Start Date of the Latest Receipt
        /// </summary>
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string StartDate {
            get { return startDate; }
            set { startDate = value; }
        }
        
        /// <summary>
        /// End Date of the Latest Receipt
        /// </summary>
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string EndDate {
            get { return endDate; }
            set { endDate = value; }
        }
        
        /// <summary>
        /// Flag of the transaction
        /// </summary>
        [RegularExpression(@"^((?!<.*>).)*$", ErrorMessage = "No HTML allowed!")]
        public string StatusFlag {
            get { return statusFlag; }
            set { statusFlag = value; }
        }
        
        /// <summary>
        /// Guid of transaction
        /// </summary>
        public Guid TransactionGuid {
            get { return transactionGuid; }
            set { transactionGuid = value; }
        }
        
        /// <summary>
        /// Receipt List
        /// </summary>
        public IEnumerable<ReceiptModel> Rows {
            get { return rows; }
            set { rows = value; }
        }
    }
}
