/*
 * Holds two receipt sequences, latest and updated, as queryables of one model, so callers can
 * still add filters before enumerating them.
 */
using System.Linq;
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models.Models
{
    public class ReceiptListsModel
    {
        public System.Linq.IQueryable<LatestReceiptModel> LatestReceipts { get; set; }

        public System.Linq.IQueryable<LatestReceiptModel> UpdatedReceipts { get; set; }

    }
}
