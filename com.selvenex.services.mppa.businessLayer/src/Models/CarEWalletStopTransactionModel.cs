/*
 * Names, by its string id, the business transaction that a stop request ends.
 */
namespace com.selvenex.services.mppa.businessLayer.Models.Models
{
    public class CarEWalletStopTransactionModel
    {
        public string business_transaction_id { get; set; }
    }
}
