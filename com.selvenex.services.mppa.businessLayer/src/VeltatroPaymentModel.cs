/*
 * Pairs an integer pump number with a TSNumber string, neither of them validated.
 */
namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class VeltatroPaymentModel
    {
        public int PumpNo { get; set; }
        public string TSNumber { get; set; }
    }
}
