/*
 * Pairs two LatestReceiptModel queries. As IQueryable, each runs only when enumerated.
 */
using System.Linq;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class ReceiptListsModel
    {
        public IQueryable<LatestReceiptModel> LatestReceipts { get; set; }
        public IQueryable<LatestReceiptModel> UpdatedReceipts { get; set; }
    }
}
