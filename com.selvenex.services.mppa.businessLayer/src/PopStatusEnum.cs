/*
 * Status values, AVAILABLE (0) through UNKNOWN (4), in declaration order.
 */
namespace com.selvenex.services.mppa.businessLayer.Models
{
    public enum PopStatusEnum
    {
        AVAILABLE,
        UNAVAILABLE,
        READY,
        NOT_READY,
        UNKNOWN
    }
}
