/*
 * Amount-and-date pair in which the date is a string, so sorting by it compares text, not time.
 */
using System.ComponentModel.DataAnnotations;

namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class TransactionForActiveUsers
    {
        public decimal TotalAmount { get; set; }
        public string StartDate { get; set; }
    }
}
