/*
 * Three function names, numbered 0 to 2 in declaration order.
 */
namespace com.selvenex.services.mppa.businessLayer.Models
{
    public enum FunctionsEnum
    {
        CarEWallet,
        RYD,
        WEAT
    }
}
