/*
 * Protocol choices; NONE (2) follows IFSF (0) and VELTATRO (1).
 */
namespace com.selvenex.services.mppa.businessLayer.Models
{
    public enum ProtocolTypeEnum
    {
        IFSF,
        VELTATRO,
        NONE
    }
}
