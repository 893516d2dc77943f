/*
 * Two pairs of transaction types: Outdoor/Indoor (0, 1) and Real/Test (2, 3).
 */
namespace com.selvenex.services.mppa.businessLayer.Models
{
    public enum TransactionTypeEnum
    {
        Outdoor,
        Indoor,
        Real,
        Test
    }
}
