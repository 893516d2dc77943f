/*
 * Wraps one transaction match code string, with no validation applied.
 */
namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class TransactionMatchCodeModel
    {
        public string TransactionMatchCode { get; set; }
    }
}
