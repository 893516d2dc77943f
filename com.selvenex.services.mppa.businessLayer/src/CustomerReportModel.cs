/*
 * Pairs a user id with a customer label, and ModelForTransactionChart carries lists of these.
 */
namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class CustomerReportModel
    {
        public string UserId { get; set; }
        public string Customer { get; set; }
    }
}
