/*
 * Pairs a transaction count with the DateObject it belongs to.
 */
namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class TransactionForChartModel
    {
        public int CountTransactions { get; set; }
        public DateObject TransactionDate { get; set; }
    }
}
