/*
 * Groups a status, a start-order status and a receipt session id as plain strings.
 */
namespace com.selvenex.services.mppa.businessLayer.Models.Models
{
    public class TWINTActiveTransactionStatusModel
    {
        public string Status { get; set; }
        public string StartOrderStatus { get; set; }
        public string ReceiptSessionId { get; set; }
    }
}
