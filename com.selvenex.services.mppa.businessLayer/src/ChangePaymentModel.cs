/*
 * Pairs a payment type string with a bool Success flag.
 */
namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class ChangePaymentModel
    {
        public string PaymentType { get; set; }
        public bool Success { get; set; }
    }
}
