/*
 * Third-party card transaction for one pump: app, site, pump and transaction identifiers, a nested
 * payment object, a decimal amount and a code.
 */
namespace com.selvenex.services.mppa.businessLayer.Models.Models
{
    public class CardTransactionModelForThirdParty
    {
        public string MobileApplicationId { get; set; }
        public string SiteId { get; set; }
        public int PumpNumber { get; set; }
        public string TransactionGuid { get; set; }
        public PaymentModelForThirdParty Payment { get; set; }
        public decimal Amount { get; set; }
        public string Code { get; set; }
    }
}
