/*
 * Reply to a start request. Every field is plain text, the execution time included, so nothing
 * here parses a timestamp.
 */
namespace com.selvenex.services.mppa.businessLayer.Models.Models
{
    public class CarEWalletStartTransactionResponse
    {
        public string correlation_id { get; set; }
        public string status { get; set; }
        public string value { get; set; }
        public string value_type { get; set; }
        public string execution_time { get; set; }
    }
}
