namespace com.selvenex.services.mppa.businessLayer.Models.Models
{
    /// <summary>
    /// Same names as the parent namespace's enum without NONE; IFSF 0 and VELTATRO 1 match.
    /// </summary>
    public enum ProtocolTypeEnum
    {
        IFSF,
        VELTATRO
    }
}
