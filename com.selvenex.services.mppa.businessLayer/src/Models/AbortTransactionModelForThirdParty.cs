/*
 * Holds what a third-party app sends to abort a pump transaction: app, site and transaction
 * identifiers plus the pump number.
 */
namespace com.selvenex.services.mppa.businessLayer.Models.Models
{
    public class AbortTransactionModelForThirdParty
    {
        public string MobileApplicationId { get; set; }
        public string SiteId { get; set; }
        public int PumpNumber { get; set; }
        public string TransactionGuid { get; set; }
    }
}
