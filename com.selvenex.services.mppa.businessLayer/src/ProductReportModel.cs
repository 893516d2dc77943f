/*
 * Pairs a product code with its name, and ModelForTransactionChart lists these as product filters.
 */
namespace com.selvenex.services.mppa.businessLayer.Models
{
    public class ProductReportModel
    {
        public string ProductCode { get; set; }
        public string Name { get; set; }
    }
}
