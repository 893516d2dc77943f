using System;

namespace com.selvenex.services.mppa.businessLayer.Models.Models
{
    //To model TransactionGuid
    public class TransactionGuidModel
    {
        //Guid of Transaction
        Guid transactionGUID;

        //Guid of Transaction
        public Guid TransactionGuid { get { return this.transactionGUID; } set { this.transactionGUID = value; } }
    }
}
