using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models.Models
{
    //To model IncompleteReceiptsStartDateRequest
    public class IncompleteReceiptsStartDateModel
    {
        //The oldest date of the Promotion Foreign Key table
        string startDate;

        //TransactionGuids from the start date until the server’s current date and time
        IEnumerable<TransactionGuidModel> transactionGuidList;

        //The oldest date of the Promotion Foreign Key table
        public string StartDate { get { return this.startDate; } set { this.startDate = value; } }

        //TransactionGuids from the start date until the server’s current date and time
        public IEnumerable<TransactionGuidModel> TransactionGuidList { get { return this.transactionGuidList; } set { this.transactionGuidList = value; } }
    }
}
